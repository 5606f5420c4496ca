/*
 * Models a web part for XML: zone, index, size, chrome and type are attributes, named Property
 * elements sit in a wrapped list, and raw markup travels as the element's text. WebpartProperty
 * adds a single Value attribute to the shared base item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class SpWebPartItem : SpBaseItem
    {
        [XmlAttribute("Zone")]
        public string Zone { get; set; }

        [XmlAttribute("Index")]
        public int Index { get; set; }

        [XmlAttribute("Width")]
        public int Width { get; set; }

        [XmlAttribute("Height")]
        public int Height { get; set; }

        [XmlAttribute("ChromeType")]
        public string ChromeType { get; set; }

        [XmlAttribute("WebPartType")]
        public string WebPartType { get; set; }

        [XmlArray("Properties")]
        [XmlArrayItem("Property", typeof(WebpartProperty))]
        public List<WebpartProperty> Properties { get; set; }

        /// <summary>
        /// XmlText fills this from the element's inner text rather than from a child element, so it
        /// sits beside the Properties list inside one element.
        /// </summary>
        [XmlText]
        public string WebPartData { get; set; }
    }

    public class WebpartProperty : SpBaseItem
    {
        [XmlAttribute("Value")]
        public string Value { get; set; }
    }
}
