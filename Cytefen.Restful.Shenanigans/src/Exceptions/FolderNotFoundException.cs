/*
 * Reports a folder url that could not be found; the url is stored in Url and placed in the message
 * ahead of optional extra text.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class FolderNotFoundException : Exception
    {
        public string Url { get; }
        public FolderNotFoundException(string url, string message = null, Exception innerException = null)
            : base($"Could not find Folder at: {url}\n{message}", innerException)
        {
            Url = url;
        }
    }
}
