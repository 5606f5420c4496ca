using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class SpViewItem : SpBaseItem
    {
        /// <summary>
        /// Views default to 50 items when the template gives no ItemLimit.
        /// </summary>
        private int _itemLimit = 50;

        [XmlAttribute("ItemLimit")]
        public int ItemLimit
        {
            get { return _itemLimit; }
            // Zero is ignored, so ItemLimit="0" keeps the current value (50 unless set before).
            // Negative values are stored as given.
            set { if (value != 0) _itemLimit = value; }
        }

        [XmlAttribute("OnQuickLaunch")]
        public bool OnQuickLaunch { get; set; }

        [XmlAttribute("DefaultView")]
        public bool DefaultView { get; set; }

        /// <summary>
        /// PagedInternal mirrors the nullable Paged for XmlSerializer, which cannot write a bool?
        /// attribute. An unset Paged reads back as false, so it is written as Paged="false".
        /// Deserializing sets Paged to a non-null value only when the attribute is present.
        /// </summary>
        [XmlAttribute("Paged")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool PagedInternal
        {
            get { return Paged.GetValueOrDefault(); }
            set { Paged = value; }
        }

        [XmlIgnore]
        public bool? Paged { get; set; }

        [XmlAttribute("ViewType")]
        public string ViewType { get; set; }

        [XmlAttribute("ViewScope")]
        public string ViewScope { get; set; }

        /// <summary>
        /// To find available options, navigate to URL: [List URL without hash ('#')]/[List URl without hash ('#')].aspx?contents=1 --> Click on "List settings" in QuickLaunch (Left menu) --> Click on "More experience settings" --> Under "Rendering options" --> Select option for "List view"
        /// </summary>
        [XmlAttribute("JSLink")]
        public string JSLink { get; set; }

        [XmlAttribute("ViewToClone")]
        public string ViewToClone { get; set; }

        [XmlElement("SPQuery")]
        public string SPQuery { get; set; }

        [XmlAttribute("AppendViewFields")]
        public bool AppendViewFields { get; set; }

        [XmlArray("SPViewFields")]
        [XmlArrayItem("SPViewField", typeof(SpViewFieldItem))]
        public List<SpViewFieldItem> SPViewFields { get; set; }

        [XmlAttribute("DefaultViewForContentType")]
        public bool DefaultViewForContentType { get; set; }

        [XmlAttribute("ContentTypeName")]
        public string ContentTypeName { get; set; }
    }
}
