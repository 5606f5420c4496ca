/*
 * Signals that no SharePoint list exists at a URL, naming the URL in the message and keeping any
 * inner exception.
 */
using System;

namespace Cytefen.SharePoint.Abstractions.Exceptions
{
    public class SharePointListNotFoundException : CytefenSharePointException
    {
        public SharePointListNotFoundException(string targetListUrl, Exception innerException = null)
            : base($"Could not find list at {targetListUrl}", innerException)
        {
        }
    }
}
