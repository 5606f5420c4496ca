/*
 * Exception for a user lookup by email that failed, keeping the email and any inner cause.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Exceptions
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal class UserNotFoundException : Exception
    {
        public string Email { get; }

        /// <summary>
        /// The extra message is appended without a check, so a null or empty one leaves the text
        /// ending in a newline.
        /// </summary>
        public UserNotFoundException(string email, string message = null, Exception innerException = null)
            : base($"Could not find user with email: {email}\n" + message, innerException)
        {
            Email = email;
        }
    }
}
