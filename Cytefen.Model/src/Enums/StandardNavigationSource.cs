/*
 * Four values 0 to 3; Unknown is 0, though template parsing falls back to PortalProvider.
 */
namespace Cytefen.Model.Enums
{
    public enum StandardNavigationSource
    {
        Unknown,
        PortalProvider,
        TaxonomyProvider,
        InheritFromParentWeb,
    }
}
