/*
 * Abstract base exception whose three protected constructors pass an optional message and inner
 * exception straight to System.Exception.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Exceptions
{
    [PublicAPI]
    public abstract class CytefenSharePointException : Exception
    {
        /// <summary>
        /// Only derived types can construct this, so catching this base type catches every
        /// subclass.
        /// </summary>
        protected CytefenSharePointException()
        {
        }

        protected CytefenSharePointException(string message) : base(message)
        {
        }

        protected CytefenSharePointException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
