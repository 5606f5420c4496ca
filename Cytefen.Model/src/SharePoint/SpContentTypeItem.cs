/*
 * XML-serializable content type definition. It adds a description, a base type, a group, form URLs
 * and field links to SpBaseItem.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class SpContentTypeItem : SpBaseItem
    {
        public SpContentTypeItem()
        { }


        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("ContentTypeBase")]
        public string ContentTypeBase { get; set; }

        [XmlAttribute("Group")]
        public string Group { get; set; }

        [XmlAttribute("DisplayFormUrl")]
        public string DisplayFormUrl { get; set; }

        [XmlAttribute("EditFormUrl")]
        public string EditFormUrl { get; set; }

        [XmlAttribute("NewFormUrl")]
        public string NewFormUrl { get; set; }

        /// <summary>
        /// Maps SPFieldLink elements that sit directly under the content type element, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("SPFieldLink")]
        public List<SpFieldLinkItem> SPFieldLinks { get; set; }

        /// <summary>
        /// Reads SPFieldLink elements from inside an Order wrapper element. This list is filled
        /// separately from SPFieldLinks.
        /// </summary>
        [XmlArray("Order")]
        [XmlArrayItem("SPFieldLink", typeof(SpFieldLinkItem))]
        public List<SpFieldLinkItem> OrderFieldLinks { get; set; }

        [XmlAttribute("UpdatePerFieldAdd")]
        public bool UpdatePerFieldAdd { get; set; }
    }
}
