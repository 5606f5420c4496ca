/*
 * Base type for over-long path errors; its text covers both files and folders, and the url kept in
 * FileUrl is inherited by the file-or-folder subclass.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class FolderPathTooLongException : Exception
    {
        public string FileUrl { get; }
        public FolderPathTooLongException(string fileUrl, string message = null, Exception innerException = null)
            : base($"File or folder path url too long at: {fileUrl}\n{message}", innerException)
        {
            FileUrl = fileUrl;
        }
    }
}
