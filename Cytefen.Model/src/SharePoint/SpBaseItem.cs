/*
 * Base for the XML-serialized item definitions, mapping ID, Name, Title, ResourceFileName and the
 * resource keys to attributes of the same names. Localised titles and descriptions live in
 * per-culture dictionaries. The constructor creates them empty, and XmlIgnore keeps them out of
 * the XML.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Cytefen.Model.Tools;

namespace Cytefen.Model.SharePoint
{
    public class SpBaseItem
    {
        public const string DefaultResourceFileName = "SPSolution";
        private string _title = string.Empty;
        private string _resourceFileName = DefaultResourceFileName;

        public SpBaseItem()
        {
            TitleResources = new Dictionary<CultureInfo, string>();
            DescriptionResources = new Dictionary<CultureInfo, string>();
        }


        [XmlAttribute("ID")]
        public string Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Title")]
        public string Title
        {
            // The getter unescapes the stored text on every read, so "A &amp; B" comes back as "A
            // & B". The setter stores values as given. An unset title reads as an empty string,
            // while a title set to null reads as null.
            get => XmlTools.XmlUnescape(_title);
            set => _title = value;
        }

        [XmlAttribute("ResourceFileName")]
        public string ResourceFileName
        {
            get
            {
                return _resourceFileName;
            }

            // Null, empty or whitespace values are ignored. Setting "" keeps "SPSolution" or the
            // last non-blank value, so the getter never returns a blank name.
            set
            {
                if (string.IsNullOrWhiteSpace(value)) return;
                _resourceFileName = value;
            }
        }

        [XmlAttribute("TitleResourceKey")]
        public string TitleResourceKey { get; set; }

        [XmlAttribute("DescriptionResourceKey")]
        public string DescriptionResourceKey { get; set; }

        [XmlIgnore]
        public Dictionary<CultureInfo, string> TitleResources { get; set; }

        [XmlIgnore]
        public Dictionary<CultureInfo, string> DescriptionResources { get; set; }

        [XmlAttribute("SuppressWarning")]
        public bool SuppressWarning { get; set; }
    }
}
