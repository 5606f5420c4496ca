/*
 * Message-only exception with no inner exception or extra data; the caller writes the whole text.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class CytefenAutocompleteParseException : Exception
    {
        public CytefenAutocompleteParseException(string message) : base(message)
        {

        }
    }
}
