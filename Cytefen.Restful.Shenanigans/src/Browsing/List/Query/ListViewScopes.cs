/*
 * View scope choices for list queries, numbered 0 to 3, with DefaultValue as 0.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.List.Query
{
    public enum ListViewScopes
    {
        DefaultValue = 0,
        Recursive = 1,
        RecursiveAll = 2,
        FilesOnly = 3,
    }
}
