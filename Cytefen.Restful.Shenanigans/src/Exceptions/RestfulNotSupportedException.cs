/*
 * NotSupportedException subtype with an optional inner exception, so existing catches of
 * NotSupportedException still handle it.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class RestfulNotSupportedException : NotSupportedException
    {
        public RestfulNotSupportedException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
