/*
 * Reports a user or group identifier that could not be found at a url; both are kept as properties
 * and appear in the message before any extra text.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class UserOrGroupNotFoundException : Exception
    {
        public string UserOrGroupIdentifier { get; }

        public string Url { get; }

        public UserOrGroupNotFoundException(string userOrGroupIdentifier, string url, string message = null, Exception innerException = null)
            : base($"Could not find User or Group with Identifier: {userOrGroupIdentifier} at Url: {url}\n{message}", innerException)
        {
            UserOrGroupIdentifier = userOrGroupIdentifier;
            Url = url;
        }
    }
}
