using System;
using Cytefen.HttpClients.Exceptions;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    /// <summary>
    /// Internal. It takes only an HTTP error carrying a status code as its cause.
    /// </summary>
    class EnsureFileExistsException : Exception
    {
        #region Constructors
        /// <summary>
        /// Constructs a new Custom Exception
        /// </summary>
        /// <param name="message">Message set for this exception</param>
        public EnsureFileExistsException(string message, HttpRequestExceptionWithCode innerEx) : base(message, innerEx)
        {
        }
        #endregion
    }
}
