/*
 * Base for the item models: a free-form property dictionary and a permissions object, both left
 * out of XML, plus a Name that falls back to the "Name" property entry. Writing XML emits no
 * content for the element, and reading throws NotSupportedException.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class ISPItem : SpBaseItem, IXmlSerializable
    {
        private const string NameProp = "Name";

        [XmlIgnore]
        public Dictionary<string, object> Properties { get; set; }

        [XmlIgnore]
        public SpPermissionsItem SpPermissions { get; set; }

        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(base.Name))
                    return base.Name;
                // A null Properties or a missing key gives an empty string, and a non-string value
                // stored under the key gives null.
                return Properties?.ContainsKey(NameProp) == true ? Properties[NameProp] as string : string.Empty;
            }
            set
            {
                base.Name = value;
                // The setter only updates an existing key and never adds one.
                if (Properties?.ContainsKey(NameProp) == true)
                    Properties[NameProp] = value;
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader r)
        {
            throw new System.NotSupportedException();
        }

        public void WriteXml(XmlWriter w)
        {
        }
    }
}
