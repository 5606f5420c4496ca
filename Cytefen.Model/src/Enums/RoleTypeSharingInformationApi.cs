/*
 * Four values numbered 0 to 3, in the order None, View, Edit, Owner.
 */
namespace Cytefen.Model.Enums
{
    public enum RoleTypeSharingInformationApi
    {
        None,
        View,
        Edit,
        Owner,
    }
}
