/*
 * Reduces the result of an upload followed by a metadata update to one batch error code. It judges
 * the upload first and checks the metadata step only after a successful upload.
 */
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.File.Objects;

namespace Cytefen.Restful.Shenanigans.Information.File.Batch.Objects;
//
// Summary:
//     Maps the UploadFileToLibraryAndSetMetadataResult to a FileBatchUploadErrorCode.
//
internal class UploadExceptionCodeMapper
{
    //
    // Summary:
    //     Maps the UploadFileToLibraryAndSetMetadataResult to a FileBatchUploadErrorCode.
    public static FileBatchUploadErrorCode Map(UploadFileToLibraryAndSetMetadataResult result)
    {
        // The result and its upload result must be non-null. When the upload failed, the metadata
        // outcome is never looked at.
        if (!result.UploadFileToLibraryResult.Success)
        {
            // Each is test also matches derived exception types, and the first match in this order
            // wins.
            if (result.UploadFileToLibraryResult.Exception is FileAlreadyExistsException)
            {
                return FileBatchUploadErrorCode.FileNameConflict;
            }
            if (result.UploadFileToLibraryResult.Exception is FileTooLargeException)
            {
                return FileBatchUploadErrorCode.FileToLarge;
            }
            if (result.UploadFileToLibraryResult.Exception is FolderPathTooLongException)
            {
                return FileBatchUploadErrorCode.FolderPathToLong;
            }
            if (result.UploadFileToLibraryResult.Exception is FolderNotFoundException)
            {
                return FileBatchUploadErrorCode.FolderNotFound;
            }
            if (result.UploadFileToLibraryResult.Exception is FileLockException)
            {
                return FileBatchUploadErrorCode.FileLocked;
            }
            // Any other exception, or none at all, on a failed upload falls through to
            // UploadError.
            return FileBatchUploadErrorCode.UploadError;
        }
        if (!result.SetMetadataResults.Success)
        {
            return FileBatchUploadErrorCode.MetadataError;
        }
        // None is returned only when both the upload and the metadata update succeeded.
        return FileBatchUploadErrorCode.None;
    }
}
