/*
 * Node in a tree of securable items. Each PermissionItem carries its role assignments, its sharing
 * links and a Children list of sub-items. The constructor creates Children empty so sub-items can
 * be added at once, while RoleAssignments and SharingLinks start null.
 */
using System;
using System.Collections.Generic;
using Cytefen.Model.Enums;

namespace Cytefen.Model.SharePoint
{
    public class PermissionItem
    {
        private string _title;
        private bool _roleAssignmentsLoaded = false;

        public PermissionItem()
        {
            Children = new List<PermissionItem>();
        }

        /// <summary>
        /// When no non-blank title is set, the getter falls back to ItemId if it is above zero,
        /// else to SecurableItemUrl. For example, ItemId 42 with no title gives "42", and ItemId 0
        /// gives the URL, which may be null.
        /// </summary>
        public string Title
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_title)) return _title;

                var result = SecurableItemUrl;
                if (ItemId > 0)
                {
                    result = $"{ItemId}";
                }

                return result;
            }
            set => _title = value;
        }

        public SecurableItemType ItemType { get; set; }
        public int ItemId { get; set; }
        public Guid ListId { get; set; }
        public string NavigateUrl { get; set; }
        public string SecurableItemUrl { get; set; }
        public string ContextUrl { get; set; }
        public string CacheKey { get; set; }
        public bool HasUniqueRoleAssignments { get; set; }
        public List<RoleAssignmentItem> RoleAssignments { get; set; }
        public List<SharingLinkItem> SharingLinks { get; set; }
        public List<PermissionItem> Children { get; set; }
    }
}
