/*
 * Describes a file to provision, covering its source, target, check-in and publish flags,
 * permissions, property bag entries and web parts. Web parts are kept in a WebPartsInfo wrapper
 * serialized as SPWebParts, and SpWebParts is an XML-ignored shortcut onto that wrapper's list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class SpFileItem : SpBaseItem
    {
        [XmlAttribute("Overwrite")]
        public bool Overwrite { get; set; }

        [XmlAttribute("SourceUrl")]
        public string SourceUrl { get; set; }

        [XmlAttribute("SourceFileName")]
        public string SourceFileName { get; set; }

        [XmlAttribute("Parameterize")]
        public bool Parameterize { get; set; }

        [XmlAttribute("TargetFolder")]
        public string TargetFolder { get; set; }

        [XmlAttribute("TargetName")]
        public string TargetName { get; set; }

        [XmlAttribute("Url")]
        public string Url { get; set; }

        [XmlAttribute("WelcomePage")]
        public bool WelcomePage { get; set; }

        [XmlAttribute("CheckIn")]
        public bool CheckIn { get; set; }

        [XmlAttribute("Publish")]
        public bool Publish { get; set; }

        [XmlElement("SPPermissions")]
        public SpPermissionsItem SpPermissions { get; set; }

        [XmlArray("Properties")]
        [XmlArrayItem("Property", typeof(SpPropertyBagItem))]
        public List<SpPropertyBagItem> Properties { get; set; }

        [XmlIgnore]
        public List<SpWebPartItem> SpWebParts
        {
            // With no wrapper this returns a new empty list that is not stored, so items added to
            // it are lost. With a wrapper it returns the wrapper's list, which may itself be null.
            get { return WebPartsInfo == null ? new List<SpWebPartItem>() : WebPartsInfo.SpWebParts; }
            set
            {
                // The wrapper is created on demand, so assigning even an empty list makes
                // WebPartsInfo non-null and causes an SPWebParts element to be written.
                if (WebPartsInfo == null)
                    WebPartsInfo = new WebPartsInfo();
                WebPartsInfo.SpWebParts = value;
            }
        }

        [XmlElement("SPWebParts")]
        public WebPartsInfo WebPartsInfo { get; set; }
    }
}
