/*
 * Builds a read-only snapshot of one list item version from an XML entry element. The nested
 * factory parses the entry's properties into a dictionary. It requires Author, Editor,
 * IsCurrentVersion, VersionId, owshiddenversion, ID, Created and Modified, throwing before any
 * later step when one is missing, and copies them into typed properties. Setters are private, so
 * in the shown code only the factory fills an instance. The whole parsed dictionary is kept on
 * Metadata, which the comparison extensions diff between two versions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;
using Cytefen.Restful.Shenanigans.Information.Metadata;
using Cytefen.Restful.Shenanigans.Information.Metadata.Values;

namespace Cytefen.Restful.Shenanigans.Information.Item.Versions
{
    public class ItemVersionInformation : IItemVersionInformation
    {
        public int ItemId { get; private set; }
        public bool IsCurrentVersion { get; private set; }
        public int VersionId { get; private set; }
        /// <summary>
        /// Filled from the owshiddenversion property, not from VersionId.
        /// </summary>
        public int VersionNumber { get; private set; }
        public DateTime Created { get; private set; }
        public UserValue CreatedBy { get; private set; }
        public DateTime Modified { get; private set; }
        public UserValue ModifiedBy { get; private set; }
        /// <summary>
        /// Holds every parsed property, including those also copied into the typed properties
        /// above.
        /// </summary>
        public IReadOnlyDictionary<string, object> Metadata { get; private set; }
        public string ListUrl { get; private set; }
        /// <summary>
        /// Set to an empty string when the entry has no FileRef property; FileDirRef follows the
        /// same rule.
        /// </summary>
        public string FileRef { get; private set; }
        public string FileDirRef { get; private set; }
        
        public static class RestXmlFactory
        {
            /// <summary>
            /// Both arguments must be non-null. Any failed check raises an exception instead of
            /// returning a partly filled instance.
            /// </summary>
            public static IItemVersionInformation Create([NotNull] XElement entryElement, [NotNull] string listUrl)
            {
                if (entryElement == null) throw new ArgumentNullException(nameof(entryElement));
                if (listUrl == null) throw new ArgumentNullException(nameof(listUrl));
                
                var metadata = MetadataProvider.ParseMetadata(entryElement);
                
                // Author and Editor are checked before the instance is created, so a missing user
                // property fails fastest.
                if(!metadata.ContainsKey("Editor"))
                    throw new MalformedXmlException("Invalid version entry. Missing Editor property", entryElement);                

                if(!metadata.ContainsKey("Author"))
                    throw new MalformedXmlException("Invalid version entry. Missing Author property", entryElement);

                var item = new ItemVersionInformation();

                if (!metadata.ContainsKey(nameof(IsCurrentVersion)))
                    throw new MalformedXmlException($"Invalid version entry. Missing {nameof(IsCurrentVersion)} property", entryElement);
                
                // The unboxing cast needs the parsed value to be exactly a bool. A string "true"
                // or a null would throw InvalidCastException or NullReferenceException rather than
                // MalformedXmlException.
                item.IsCurrentVersion = (bool) metadata[nameof(IsCurrentVersion)];

                if (!metadata.ContainsKey(nameof(VersionId)))
                    throw new MalformedXmlException($"Invalid version entry. Missing {nameof(VersionId)} property", entryElement);
                
                item.VersionId = (int) metadata[nameof(VersionId)];

                if (!metadata.ContainsKey("owshiddenversion"))
                    throw new MalformedXmlException($"Invalid version entry. Missing owshiddenversion property", entryElement);
                
                // The key is looked up by literal name, unlike the nameof-based keys, so renaming
                // the property does not affect it.
                item.VersionNumber = (int) metadata["owshiddenversion"];

                if (!metadata.ContainsKey("ID"))
                    throw new MalformedXmlException("Invalid version entry. Missing ID property", entryElement);
                
                item.ItemId = (int) metadata["ID"];

                if (!metadata.ContainsKey(nameof(Created)))
                    throw new MalformedXmlException("Invalid version entry. Missing Created property", entryElement);
                
                item.Created = (DateTime) metadata[nameof(Created)];
                // The as-cast turns a null or non-UserValue Author into a plain Exception, not a
                // MalformedXmlException.
                item.CreatedBy = metadata["Author"] as UserValue ?? throw new Exception("Invalid modified property. Value is not a UserValue");

                if (!metadata.ContainsKey(nameof(Modified)))
                    throw new MalformedXmlException("Invalid version entry. Missing Modified property", entryElement);
                
                item.Modified = (DateTime) metadata[nameof(Modified)];
                item.ModifiedBy = metadata["Editor"] as UserValue ?? throw new Exception("Invalid modified property. Value is not a UserValue");
                
                item.Metadata = metadata;
                item.ListUrl = listUrl;
                // The explicit cast still passes a stored null through, so only a missing key
                // yields the empty string.
                item.FileRef = metadata.ContainsKey("FileRef") ? (string) metadata["FileRef"] : string.Empty;
                item.FileDirRef = metadata.ContainsKey("FileDirRef") ? (string) metadata["FileDirRef"] : string.Empty;

                return item;
            }
            
            public static class XmlNames
            {
                [NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
                [NotNull] public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
                [NotNull] public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

                /// <summary>
                /// For example, nameof(Entry) gives "Entry", lowered to "entry", so the name
                /// resolves to entry in the Atom namespace.
                /// </summary>
                [NotNull] public static readonly XName Entry = RootNameSpace + nameof(Entry).ToLowerInvariant();
                [NotNull] public static readonly XName RestId = RootNameSpace + "id";
                [NotNull] public static readonly XName Content = RootNameSpace + nameof(Content).ToLowerInvariant();
                [NotNull] public static readonly XName Link = RootNameSpace + nameof(Link).ToLowerInvariant();
                [NotNull] public static readonly XName Inline = MetadataNameSpace + nameof(Inline).ToLowerInvariant();
                [NotNull] public static readonly XName Properties = MetadataNameSpace + nameof(Properties).ToLowerInvariant();
            }
        }
    }
}
