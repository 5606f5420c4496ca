/*
 * Defines an exception for a request that ended with no HTTP response; the message and the inner
 * exception are optional and passed to the base.
 */
using System;
using JetBrains.Annotations;
using Cytefen.HttpClients.Exceptions;

namespace Cytefen.HttpClients.Exceptions
{
    [PublicAPI]
    public class HttpRequestDidNotProduceHttpResponseException : Exception
    {
        public HttpRequestDidNotProduceHttpResponseException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
