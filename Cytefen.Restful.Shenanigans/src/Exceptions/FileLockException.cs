/*
 * Reports a locked file by url, kept in FileUrl; extra message text follows on a new line, or an
 * empty line when null.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class FileLockException : Exception
    {
        public string FileUrl { get; }
        public FileLockException(string fileUrl, string message = null, Exception innerException = null)
            : base($"File locked at: {fileUrl}\n{message}", innerException)
        {
            FileUrl = fileUrl;
        }
    }
}
