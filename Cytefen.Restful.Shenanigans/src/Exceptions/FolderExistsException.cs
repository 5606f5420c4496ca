/*
 * Thrown when a folder url already exists, kept in Url; a null message still leaves a trailing
 * newline in the text.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class FolderExistsException: Exception
    {
        public string Url { get; }
        public FolderExistsException(string folderUrl, string message = null, Exception innerException = null)
            : base($"Folder already exists at: {folderUrl}\n{message}", innerException)
        {
            Url = folderUrl;
        }
    }
}
