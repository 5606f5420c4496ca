/*
 * Three values: Root is 0 and the default, and SimpleLink is 2.
 */
namespace Cytefen.Model.Enums
{
    public enum NavigationLinkType
    {
        Root,
        FriendlyUrl,
        SimpleLink
    }
}
