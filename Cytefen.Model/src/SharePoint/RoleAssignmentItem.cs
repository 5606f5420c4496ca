/*
 * Ties one principal, by Member and PrincipalId, to the role definitions bound to it on a
 * securable item.
 */
using System.Collections.Generic;

namespace Cytefen.Model.SharePoint
{
    public class RoleAssignmentItem
    {
        public Member Member { get; set; }
        public int PrincipalId { get; set; }
        public List<RoleDefinitionBindingItem> RoleDefinitionBindings { get; set; }
    }
}
