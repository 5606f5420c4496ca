/*
 * Adds no members and passes everything to FolderPathTooLongException, so callers that catch that
 * base type also catch this one.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class FileOrFolderPathTooLongException : FolderPathTooLongException
    {
        public FileOrFolderPathTooLongException(string fileUrl, string message = null, Exception innerException = null): base(fileUrl, message, innerException) { }
    }
}
