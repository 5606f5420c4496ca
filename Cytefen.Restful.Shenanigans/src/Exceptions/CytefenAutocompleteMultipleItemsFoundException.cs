/*
 * Message-only exception: the caller supplies all of the text, and no inner exception can be
 * attached.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class CytefenAutocompleteMultipleItemsFoundException : Exception
    {
        public CytefenAutocompleteMultipleItemsFoundException(string message) : base(message)
        {
        }
    }
}
