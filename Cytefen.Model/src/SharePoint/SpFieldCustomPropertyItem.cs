/*
 * Custom property that carries its value in a Value attribute, in the element's text as XmlValue,
 * or both.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class SpFieldCustomPropertyItem : SpBaseItem
    {
        [XmlAttribute]
        public string Value { get; set; }

        [XmlText]
        public string XmlValue { get; set; }
    }
}
