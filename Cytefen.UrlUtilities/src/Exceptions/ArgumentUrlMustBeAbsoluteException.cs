/*
 * Argument exception that UrlTools.EnsureAbsoluteUrl throws when the URL meant to supply a missing
 * host is itself relative.
 */
using JetBrains.Annotations;
using System;
namespace Cytefen.UrlUtilities.Exceptions
{
    [PublicAPI]
    public class ArgumentUrlMustBeAbsoluteException : ArgumentException
    {
        public ArgumentUrlMustBeAbsoluteException(string paramName) : base(paramName)
        {
        }

        public ArgumentUrlMustBeAbsoluteException(string message, string paramName) : base(message, paramName)
        {
        }
    }
}
