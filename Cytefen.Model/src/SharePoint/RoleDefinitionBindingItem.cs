/*
 * Plain data holder for one role definition bound to a principal. RoleTypeKind keeps the kind as
 * text and RoleTypeKindAsInt as a number, and each is set separately.
 */
namespace Cytefen.Model.SharePoint
{
    public class RoleDefinitionBindingItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Hidden { get; set; }
        public int Order { get; set; }
        public string RoleTypeKind { get; set; }
        public int RoleTypeKindAsInt { get; set; }
    }
}
