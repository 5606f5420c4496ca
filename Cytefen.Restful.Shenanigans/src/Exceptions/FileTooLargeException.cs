/*
 * Builds its message from a file hint, the file size and a limit that defaults to 262144000; none
 * of these values is kept as a property.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class FileTooLargeException : Exception
    {
        public FileTooLargeException(string fileHint, long fileSize, long fileMaxSize = 262144000, string additionalMessage = null, Exception innerException = null)
            : base($"File: {fileHint} is too large: {fileSize}. Max supported File Size is: {fileMaxSize}\n{additionalMessage}", innerException)
        {

        }
    }
}
