/*
 * Plain data holder for one principal: identity, type, permission flags and invitation details.
 * Groups and InvitedBy hold further Member instances, so one member can reference other members.
 */
using System.Collections.Generic;

namespace Cytefen.Model.SharePoint
{
    public class Member
    {
        public string Title { get; set; }
        public int Id { get; set; }
        public bool IsHiddenInUi { get; set; }
        /// <summary>
        /// Defaults to true. Every other flag starts false, and Groups starts null because nothing
        /// here creates it.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public string LoginName { get; set; }
        public string Email { get; set; }
        public string PrincipalType { get; set; }
        /// <summary>
        /// Numeric form of PrincipalType. The two are set separately, and nothing here keeps them
        /// in step.
        /// </summary>
        public int PrincipalTypeAsInt { get; set; }
        public string Description { get; set; }
        public string Ref { get; set; }
        public int RefId { get; set; }
        public bool IsSiteAdmin { get; set; }
        public bool IsMemberOfGroup { get; set; }
        public bool IsDomainGroup { get; set; }
        public bool HasViewPermission { get; set; }
        public bool HasEditPermission { get; set; }
        public bool IsExternal { get; set; }
        public List<Member> Groups { get; set; }
        public Member InvitedBy { get; set; }
        public string InvitedOn { get; set; }
    }
}
