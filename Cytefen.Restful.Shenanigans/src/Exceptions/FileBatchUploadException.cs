/*
 * Wraps a batch upload failure with an inner exception and a category code that defaults to
 * UnknownError when the caller names none.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.File.Batch.Objects;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class FileBatchUploadException : Exception
    {
        public readonly FileBatchUploadErrorCode ErrorCode;

        public FileBatchUploadException(string message, Exception innerException, FileBatchUploadErrorCode errorCode = FileBatchUploadErrorCode.UnknownError) : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
