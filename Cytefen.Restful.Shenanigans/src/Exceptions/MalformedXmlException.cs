using System;
using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    /// <summary>
    /// This exception should be thrown when an XML document didn't get parsed as it was expected.
    /// </summary>
    public class MalformedXmlException : Exception
    {
        public XElement XElement { get; }

        /// <summary>
        /// The element that failed to parse is kept for diagnostics.
        /// </summary>
        public MalformedXmlException(string message, XElement element) : base(message)
        {
            XElement = element;
        }
    }
}
