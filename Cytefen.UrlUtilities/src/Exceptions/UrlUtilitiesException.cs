/*
 * Abstract base for the library's exceptions, never thrown itself; subclasses choose a protected
 * constructor that passes message and inner exception to Exception.
 */
using System;

using JetBrains.Annotations;

namespace Cytefen.UrlUtilities.Exceptions
{
    [PublicAPI]
    public abstract class UrlUtilitiesException : Exception
    {
        protected UrlUtilitiesException()
        {
        }

        protected UrlUtilitiesException(string message)
            : base(message)
        {
        }

        protected UrlUtilitiesException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
