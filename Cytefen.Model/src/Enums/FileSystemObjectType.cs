/*
 * Invalid is pinned to -1, so File is the default 0, followed by Folder 1 and Web 2.
 */
namespace Cytefen.Model.Enums
{
    public enum FileSystemObjectType
    {
        Invalid = -1,
        File,
        Folder,
        Web,
    }
}
