/*
 * XML-serializable dependent lookup entry. It names the primary field and the looked-up field, and
 * says whether multiple values are allowed.
 */
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class SpFieldDependentLookupItem : SpBaseItem
    {
        public SpFieldDependentLookupItem()
        { }


        [XmlAttribute("PrimaryFieldName")]
        public string PrimaryFieldName { get; set; }

        [XmlAttribute("LookupField")]
        public string LookupField { get; set; }

        [XmlAttribute("AllowMultipleValues")]
        public bool AllowMultipleValues { get; set; }
    }
}
