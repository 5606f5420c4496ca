/*
 * Raised when context information for a url can't be obtained; the url is kept in Url, and any
 * extra message follows on a new line.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class ContextInformationNotFoundException : Exception
    {
        public string Url { get; }

        public ContextInformationNotFoundException(string url, string message = null, Exception innerException = null)
            : base($"Could not get ContextInformation for: {url}\n{message}", innerException)
        {
            Url = url;
        }
    }
}
