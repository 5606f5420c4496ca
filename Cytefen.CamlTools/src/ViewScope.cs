/*
 * View coverage options; CamlHelper maps each one to a Scope attribute string.
 */
using JetBrains.Annotations;

namespace Cytefen.CamlTools
{
    [PublicAPI]
    public enum ViewScope
    {
        Items,
        ItemsAndFolders,
        ItemsRecursive,
        ItemsAndFoldersRecursive
    }
}
