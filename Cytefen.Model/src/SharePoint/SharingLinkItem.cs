/*
 * Plain data holder for one sharing link: its URL and kind, flags for what it permits, and who it
 * reaches through SharedWithUsers, Invitations and ConnectedGroups. Expiration, Created,
 * LastModified and PasswordLastModified are kept as strings, so no date parsing happens here. All
 * list properties start null.
 */
using System;
using System.Collections.Generic;

namespace Cytefen.Model.SharePoint
{
    public class SharingLinkItem
    {
        public bool IsActive { get; set; }
        public string Url { get; set; }
        public string SharingLinkKind { get; set; }
        /// <summary>
        /// Numeric form of SharingLinkKind. The two are set separately, and nothing here checks
        /// that they agree.
        /// </summary>
        public int SharingLinkKindAsInt { get; set; }
        public List<Member> SharedWithUsers { get; set; }
        public List<Member> Invitations { get; set; }
        /// <summary>
        /// Reuses RoleAssignmentItem, so each connected group carries its principal and its bound
        /// roles.
        /// </summary>
        public List<RoleAssignmentItem> ConnectedGroups { get; set; }
        public Guid ShareId { get; set; }
        public Guid SharingDocId { get; set; }
        public string PasswordLastModified { get; set; }
        public bool RequiresPassword { get; set; }
        public bool IsUnhealthy { get; set; }
        public bool IsSubmitOnlyLink { get; set; }
        public bool IsReviewLink { get; set; }
        public bool IsFormsLink { get; set; }
        public bool IsEditLink { get; set; }
        public bool IsDefault { get; set; }
        public bool HasExternalGuestInvitees { get; set; }
        public string Expiration { get; set; }
        public string Description { get; set; }
        public string Created { get; set; }
        public bool BlocksDownload { get; set; }
        public string ApplicationId { get; set; }
        public bool AllowsAnonymousAccess { get; set; }
        public Guid SharingLinkListId { get; set; }
        public Member LastModifiedBy { get; set; }
        public string LastModified { get; set; }
    }
}
