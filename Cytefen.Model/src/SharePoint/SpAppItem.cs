/*
 * XML-serializable description of an app to deploy. It adds source, action, scope, overwrite and
 * timeout settings to the shared SpBaseItem attributes.
 */
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class SpAppItem : SpBaseItem
    {
        [XmlAttribute("SourceFileName")]
        public string SourceFileName { get; set; }

        [XmlAttribute("SourceUrl")]
        public string SourceUrl { get; set; }

        [XmlAttribute("Action")]
        public string Action { get; set; }

        [XmlAttribute("SkipFeatureDeployment")]
        public bool SkipFeatureDeployment { get; set; }

        [XmlAttribute("AppScope")]
        public string AppScope { get; set; }

        [XmlAttribute("Overwrite")]
        public bool Overwrite { get; set; }

        /// <summary>
        /// The value 200 applies when the attribute is absent, because deserialization keeps the
        /// initializer's value.
        /// </summary>
        [XmlAttribute("TimeOutSeconds")]
        public int TimeOutSeconds { get; set; } = 200;
    }
}
