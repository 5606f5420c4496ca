/*
 * Explicit batch upload error codes from None 0 to UnknownError 11, where None means no error.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.File.Batch.Objects;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum FileBatchUploadErrorCode
{
    /// <summary>
    /// None is 0, so a default-initialised code reads as no error.
    /// </summary>
    None = 0,
    FolderNotFound = 1,
    FolderEnsureError = 2,
    UploadError = 3,
    FileNameConflict = 4,
    FileLocked = 5,
    FileToLarge = 6,
    FolderPathToLong = 7,
    MetadataError = 8,
    DockLinkError = 9,
    ReadFileStreamFailed = 10,
    UnknownError = 11
}
