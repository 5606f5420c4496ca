using System.Collections.Generic;

namespace Cytefen.Connect.DataProvider.SharePoint
{
    /// <summary>
    /// Kind of location node. The parser only uses Web, List and Folder.
    /// </summary>
    public enum LocationType
    {
        Web,
        List,
        Library,
        Site,
        Folder,
        File,
        Unknown,
        // The add-in (009) files a library's location under this name.
        DocumentLibrary
    }
}
