/*
 * View scopes with explicit numbers: Default 0, Recursive 1, RecursiveAll 2, FilesOnly 3.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.View.ViewEnums;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "UnusedMember.Global")]
internal enum ViewScopeType
{
    Default = 0,
    Recursive = 1,
    RecursiveAll = 2,
    FilesOnly = 3
}
