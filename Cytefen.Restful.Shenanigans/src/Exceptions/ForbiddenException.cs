/*
 * Keeps in FileUrl the url of a file whose access was refused; the fixed text speaks of uploading,
 * whatever the operation was.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class ForbiddenException : Exception
    {
        public string FileUrl { get; }
        public ForbiddenException(string fileUrl, string message = null, Exception innerException = null) : base($"Forbidden to upload file at: {fileUrl}\n{message}", innerException)
        {
            FileUrl = fileUrl;
        }
    }
}
