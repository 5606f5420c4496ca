/*
 * Copies four values from a SiteUserInformation into read-only properties once, at construction; a
 * null source throws ArgumentNullException.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.User;

namespace Cytefen.LocationData.SharePoint.User.Information
{
    /// <summary>
    /// A user as the people search found it.
    /// </summary>
    internal class SharePointSiteUserInformation : ISharePointUserInformation
    {
        public SharePointSiteUserInformation(SiteUserInformation user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));

            LoginName = user.LoginName;
            Title = user.Title;
            Email = user.Email;
            // Description is copied here, while SharePointUserInformation leaves it null.
            Description = user.Description;
        }

        public string LoginName { get; }
        public string Title { get; }
        public string Email { get; }
        public string Description { get; }
    }
}
