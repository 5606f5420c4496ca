/*
 * Exception recording the web and list URLs; only this assembly constructs it, and it passes no
 * message to the base.
 */
using System;

namespace Cytefen.Model.Exceptions
{
    public class ListNotFoundException : Exception
    {
        public string WebUrl { get; }
        public string ListUrl { get; }

        internal ListNotFoundException(string webUrl, string listUrl)
        {
            WebUrl = webUrl;
            ListUrl = listUrl;
        }
    }
}
