/*
 * An exception for a failed file download that carries the file's name, trimmed. The filename
 * argument must not be null, since it is trimmed in the constructor.
 */
using System;

namespace Cytefen.Connect.Lormenex.Exceptions
{
    public class CytefenConnectFileDownloadException : Exception
    {
        public string Filename { get; private set; }

        public CytefenConnectFileDownloadException(string message, string filename, Exception innerException = null) : base(message, innerException)
        {
            Filename = filename.Trim();
        }
    }
}
