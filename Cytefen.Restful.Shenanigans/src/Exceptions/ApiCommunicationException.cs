/*
 * Exception pairing an HTTP status code with a message that lives in an overriding Message
 * property, not in the base exception's text.
 */
using System;
using System.Net;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class ApiCommunicationException : Exception
    {
        public override string Message { get; }
        public HttpStatusCode ErrorCode { get; }

        public ApiCommunicationException(string message, HttpStatusCode statusCode)
        {
            Message = message;
            ErrorCode = statusCode;
        }

        public override string ToString()
        {
            // StackTrace is null until the exception is thrown, so an unthrown instance prints an
            // empty trace.
            return $"HttpErrorCode: {ErrorCode} || Message: {Message} || Stacktrace: {StackTrace}";
        }
    }
}
