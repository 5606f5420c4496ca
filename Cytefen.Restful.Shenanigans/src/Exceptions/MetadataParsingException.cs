/*
 * Carries the metadata XElement that failed to parse, plus a message and an optional inner
 * exception, so handlers can inspect the offending markup.
 */
using System;
using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class MetadataParsingException : Exception
    {
        public XElement MetadataElement { get; }

        public MetadataParsingException(XElement metadataElement, string message, Exception innerException = null) : base(message, innerException)
        {
            MetadataElement = metadataElement;
        }
    }
}
