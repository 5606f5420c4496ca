/*
 * Five values numbered 0 to 4; ListItem is 0 and the default.
 */
namespace Cytefen.Model.Enums
{
    public enum SecurableItemType
    {
        ListItem,
        File,
        Folder,
        Library,
        Web,
    }
}
