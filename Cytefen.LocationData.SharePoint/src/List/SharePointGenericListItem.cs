using Cytefen.LocationData.SharePoint.LocationInfo;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.List
{
    /// <summary>
    /// A list item or a library file: an item that is not a container.
    /// </summary>
    internal class SharePointGenericListItem : SharePointBaseListItem
    {
        public SharePointGenericListItem([NotNull] SharePointBaseListHandler handler, [NotNull] SharePointLocationInformation itemLocationInformation) : base(handler, itemLocationInformation)
        {
        }
    }
}
