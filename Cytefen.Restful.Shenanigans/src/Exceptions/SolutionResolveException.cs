/*
 * Internal exception pairing a message with the url involved; the url is the second argument.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    class SolutionResolveException : System.Exception
    {
        public string Url { get; }
        public SolutionResolveException(string message, string url) : base(message)
        {
            Url = url;
        }
    }
}
