/*
 * Converts an error response body into a numeric code and a readable message. The extension method
 * takes the body carried by HttpRequestExceptionWithCode and passes it to the string overload.
 * That overload parses the body as XML and defers to the XElement overload. The XElement overload
 * reads the code and message children in the metadata namespace and splits the code text at
 * commas. The first part becomes Code, and the second part is put in front of the message.
 */
using System;
using Cytefen.HttpClients.Exceptions;
using Cytefen.MagicMirror;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.Metadata.Parsers;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;
using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.Information.ErrorHandling
{
    public static class ExtensionMethods
    {

        /// <summary>
        /// Throws for a null exception. The body is parsed as XML, so a body that is not XML makes
        /// XElement.Parse throw.
        /// </summary>
        [NotNull]
        public static SharePointResponseCodeAndErrorMessage GetSharePointResponseAndCode ([NotNull] this HttpRequestExceptionWithCode requestException)
        {
            if (requestException == null) {
                throw new ArgumentNullException (nameof (requestException));
            }

            return SharePointResponseCodeAndErrorMessage.ParseFromErrorResponseMessage (requestException.ResponseBody);
        }

    }

    [PublicAPI]
    public class SharePointResponseCodeAndErrorMessage
    {
        /// <summary>
        /// Null in gives null out. Example: code text "-1, System.ArgumentException" with message
        /// "Bad value" gives Code -1 and Message "System.ArgumentException: Bad value". The code
        /// text must contain a comma, and any parts after the second one are ignored.
        /// </summary>
        public static SharePointResponseCodeAndErrorMessage ParseFromErrorResponseMessage (XElement errorResponseElement)
        {
            if (errorResponseElement == null) {
                return null;
            }

            var metaDataNs = ItemInformation.RestXmlFactory.XmlNames.MetadataNameSpace;
            UniversalParser parser = UniversalParser.Instance;
            XElement codeXElement = errorResponseElement.Element (metaDataNs + "code");
            XElement messageXElement = errorResponseElement.Element (metaDataNs + "message");
            string codeText = ValueConverter.ConvertValue<string> (parser.Parse (codeXElement));
            string message = ValueConverter.ConvertValue<string> (parser.Parse (messageXElement));
            var codeAndMessage = codeText.Split (',');
            int code = ValueConverter.ConvertValue<int> (codeAndMessage[0]);
            message = codeAndMessage[1].Trim () + ": " + message;
            return new SharePointResponseCodeAndErrorMessage (code, message);
        }

        public static SharePointResponseCodeAndErrorMessage ParseFromErrorResponseMessage (string errorResponseMessage)
        {
            if (errorResponseMessage == null) {
                return null;
            }

            // Parses the whole string as one XML element; the code and message must be its direct
            // children.
            return ParseFromErrorResponseMessage (XElement.Parse (errorResponseMessage));
        }

        public SharePointResponseCodeAndErrorMessage (int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }
        public string Message { get; }
    }

    internal class SharePointExceptionCodes
    {
        public const int Throttling = -2147024860;
    }
}
