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
    }
}
