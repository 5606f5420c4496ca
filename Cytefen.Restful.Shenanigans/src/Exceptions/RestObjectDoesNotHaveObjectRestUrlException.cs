/*
 * Names the runtime type of an IRestObject that has no ObjectRestUrl; with a null object the type
 * name is simply empty, and the object itself isn't stored.
 */
using System;
using Cytefen.Restful.Shenanigans.Information;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class RestObjectDoesNotHaveObjectRestUrlException: Exception
    {
        public RestObjectDoesNotHaveObjectRestUrlException(IRestObject restObject, string message = null, Exception innerException = null)
            : base(RestfulExceptionTools.TryAppendMessageOnNewLine($"IRestObject of type {restObject?.GetType().Name} does not have ObjectRestUrl", message), innerException)
        {

        }
    }
}
