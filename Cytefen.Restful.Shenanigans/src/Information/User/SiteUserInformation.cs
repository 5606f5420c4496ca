/*
 * Builds a flat user record from a site user search item by copying the item's own fields and the
 * optional EntityData fields into the properties below.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.Search;

namespace Cytefen.Restful.Shenanigans.Information.User
{
    public class SiteUserInformation
    {
        /// <summary>
        /// Fields read through EntityData become null when the item has no EntityData instead of
        /// throwing. Email and UserPrincipalName both take EntityData.Email, and Title and
        /// DisplayText both take DisplayText.
        /// </summary>
        internal static SiteUserInformation CreateFromSiteUserSearchItem(SiteUserSearchItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            return new SiteUserInformation
            {
                LoginName = item.Key,
                Email = item.EntityData?.Email,
                UserPrincipalName = item.EntityData?.Email,
                Title = item.DisplayText,
                DisplayText = item.DisplayText,
                IsResolved = item.IsResolved,
                Description = item.Description,
                EntityType = item.EntityType,
                ObjectId = item.EntityData?.ObjectId,
                MobilePhone = item.EntityData?.MobilePhone,
                OtherMails = item.EntityData?.OtherMails,
                Department = item.EntityData?.Department,
                ProviderName = item.ProviderName,
                ProviderDisplayName = item.ProviderDisplayName
            };
        }

        public string LoginName { get; private set; }

        /// <summary>
        /// CreateFromSiteUserSearchItem does not assign this, and the setter is private, so
        /// instances it builds keep 0.
        /// </summary>
        public int PrincipalType { get; private set; }

        public string Email { get; private set; }

        public string UserPrincipalName { get; private set; }

        public string Title { get; private set; }
        /// <summary>
        /// Unlike the members above, these properties have public setters and can be changed after
        /// creation.
        /// </summary>
        public string DisplayText { get; set; }
        public bool IsResolved { get; set; }
        public string Description { get; set; }
        public string EntityType { get; set; }
        public string ObjectId { get; set; }
        public string MobilePhone { get; set; }
        public string OtherMails { get; set; }
        public string Department { get; set; }
        public string ProviderName { get; set; }
        public string ProviderDisplayName { get; set; }
    }
}
