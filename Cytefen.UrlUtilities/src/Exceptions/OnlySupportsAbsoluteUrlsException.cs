/*
 * Thrown by GetHostUrl and GetFullHost for relative URLs; the message quotes the rejected URL.
 */
using System;
namespace Cytefen.UrlUtilities.Exceptions
{
    public class OnlySupportsAbsoluteUrlsException : Exception
    {
        public OnlySupportsAbsoluteUrlsException(string url) :
            base("Method only supports Absolute urls. \"" + url + "\" is not.")
        { }
    }
}
