/*
 * Thrown for a file url that already exists; FileUrl holds it, and the message appends any extra
 * text after a newline.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class FileAlreadyExistsException : Exception
    {
        public string FileUrl { get; }
        public FileAlreadyExistsException(string fileUrl, string message = null, Exception innerException = null)
            : base($"File already exists at: {fileUrl}\n{message}", innerException)
        {
            FileUrl = fileUrl;
        }
    }
}
