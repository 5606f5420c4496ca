using System;
using System.Xml;
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.PropertyBag
{
    /// <summary>
    /// The counts SharePoint keeps in a folder's property bag (the inline "Properties" entry of an
    /// SP.Folder, an SP.PropertyValues).
    /// </summary>
    [PublicAPI]
    public class FolderPropertyBagInformation
    {
        /// <summary>
        /// vti_folderitemcount: the items in the folder, subfolders included.
        /// </summary>
        public int? FolderItemCount { get; private set; }

        /// <summary>
        /// vti_foldersubfolderitemcount: the subfolders in the folder.
        /// </summary>
        public int? FolderSubFolderItemCount { get; private set; }

        [NotNull]
        public static FolderPropertyBagInformation Create([NotNull] XElement propertiesEntryElement)
        {
            if (propertiesEntryElement == null) throw new ArgumentNullException(nameof(propertiesEntryElement));

            var properties = propertiesEntryElement.Element(XmlNames.Content)?.Element(XmlNames.Properties);

            return new FolderPropertyBagInformation
            {
                FolderItemCount = properties.GetElementValueAsInt(XmlNames.FolderItemCount),
                FolderSubFolderItemCount = properties.GetElementValueAsInt(XmlNames.FolderSubFolderItemCount)
            };
        }

        internal static class XmlNames
        {
            [NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
            [NotNull] public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
            [NotNull] public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

            [NotNull] public static readonly XName Content = RootNameSpace + "content";
            [NotNull] public static readonly XName Properties = MetadataNameSpace + "properties";

            /// <summary>
            /// Property bag keys are XML-encoded in the element names, so "_" becomes "_x005f_".
            /// </summary>
            [NotNull] public static readonly XName FolderItemCount = PropertyNameSpace + XmlConvert.EncodeLocalName("vti_folderitemcount");
            [NotNull] public static readonly XName FolderSubFolderItemCount = PropertyNameSpace + XmlConvert.EncodeLocalName("vti_foldersubfolderitemcount");
        }
    }
}
