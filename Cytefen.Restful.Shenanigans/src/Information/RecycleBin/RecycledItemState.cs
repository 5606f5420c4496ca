/*
 * Recycle bin stages with explicit numbers: none 0, first stage 1, second stage 2.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.RecycleBin;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "UnusedMember.Global")]
public enum RecycledItemState
{
    /// <summary>
    /// The zero value stands for no stage, so an uninitialised field reads as none.
    /// </summary>
    RecycledItemStateNone = 0,
    RecycledItemStateFirstStage = 1,
    RecycledItemStateSecondStage = 2
}
