/*
 * Exception recording the web URL; its constructor is internal and it passes no message to the
 * base.
 */
using System;

namespace Cytefen.Model.Exceptions
{
    public class WebNotFoundException : Exception
    {
        public string WebUrl { get; }

        internal WebNotFoundException(string webUrl)
        {
            WebUrl = webUrl;
        }
    }
}
