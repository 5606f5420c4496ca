using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.LocationInfo
{
    [PublicAPI]
    public enum SharePointLocationType
    {
        /// <summary>
        /// Zero is the default, so an uninitialised value reads as Unknown.
        /// </summary>
        Unknown = 0,
        Web = 1,
        List = 2,
        Library = 3,
        Folder = 4,
        File = 5,
        ListItem = 6,
        ListFolderItem = 7,
        // The add-in's open-folder view (009 OpenFolder) names these kinds so: a document is a file,
        // a container a folder, a site a web ...
        Document = File,
        Container = Folder,
        Site = Web,
        // ... and tells these apart, which this part's parsing does not yield.
        GroupByLibrary = 8,
        Drive = 9,
        AppList = 10,
        MetadataContentType = 11,
        ContentTypesTree = 12,
        RemoteLibrary = 13,
        RemoteRoot = 14,
        RemoteList = 15,
        RemoteUnknown = 16,
    }
}
