/*
 * Selects display or edit mode; Display is the enum's default value, 0.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema
{
    [PublicAPI]
    public enum ViewType
    {
        Display,
        Edit
    }
}
