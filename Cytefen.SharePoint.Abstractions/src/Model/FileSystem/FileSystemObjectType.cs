/*
 * Tells files from folders, with fixed values 0 and 1.
 */
namespace Cytefen.SharePoint.Abstractions.Model.FileSystem
{
    public enum FileSystemObjectType
    {
        File = 0,
        Folder = 1
    }
}
