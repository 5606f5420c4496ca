/*
 * Describes a url that is not a REST API url; the text is built by TryAppendMessageOnNewLine, so a
 * null message adds no trailing newline.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class NotAValidRestApiUrlException: Exception
    {
        public NotAValidRestApiUrlException(string url, string message = null, Exception innerException = null)
            : base(
                RestfulExceptionTools.TryAppendMessageOnNewLine($"{url} is not a valid RestAPI Url. It needs to contain /_api/", message),
                innerException
            )
        {

        }
    }
}
