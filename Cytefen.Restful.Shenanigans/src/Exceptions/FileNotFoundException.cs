/*
 * This namespace's own file-not-found type, distinct from System.IO's; it stores FileUrl and is
 * also the base of the attachment variant.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class FileNotFoundException : Exception
    {
        public string FileUrl { get; }
        public FileNotFoundException(string fileUrl, string message = null, Exception innerException = null) : base($"Could not find File at: {fileUrl}\n{message}", innerException)
        {
            FileUrl = fileUrl;
        }
    }
}
