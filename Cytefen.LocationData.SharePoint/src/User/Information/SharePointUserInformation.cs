/*
 * Copies login name, title and e-mail from a UserInformation into read-only properties at
 * construction; a null source throws ArgumentNullException.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.User;

namespace Cytefen.LocationData.SharePoint.User.Information
{
    /// <summary>
    /// A site user read by id; site users carry no description.
    /// </summary>
    internal class SharePointUserInformation : ISharePointUserInformation
    {
        public SharePointUserInformation(UserInformation user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));

            LoginName = user.LoginName;
            Title = user.Title;
            Email = user.Email;
        }

        public string LoginName { get; }
        public string Title { get; }
        public string Email { get; }
        /// <summary>
        /// Nothing assigns this, so it is always null for users built here.
        /// </summary>
        public string Description { get; }
    }
}
