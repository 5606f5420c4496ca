/*
 * Obsolete list-not-found type that derives from the shared SharePointListNotFoundException, so
 * catches of that type also see it; it adds the list url as Url.
 */
using System;
using Cytefen.SharePoint.Abstractions.Exceptions;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [Obsolete]
    public class ListNotFoundException : SharePointListNotFoundException
    {
        public string Url { get; }
        public ListNotFoundException(string url, string message = null, Exception innerException = null)
            : base($"Could not find List at: {url}\n{message}", innerException)
        {
            Url = url;
        }
    }
}
