/*
 * XML-serializable custom action definition. Location, script, URL, sequence and registration
 * settings come from attributes, and CommandUIExtension comes from the element's text.
 * ClientSideComponentId and UpdateAction are stored as raw attribute strings and exposed through
 * typed getters that XmlIgnore keeps out of the XML.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Cytefen.Model.Tools;

namespace Cytefen.Model.SharePoint
{
    public class SpCustomActionItem : SpBaseItem
    {
        /// <summary>
        /// Selected through UpdateActionAsString. AddOrUpdate is the fallback whenever that text is
        /// missing or does not parse.
        /// </summary>
        public enum CustomActionUpdateMethod
        {
            AddOrUpdate,
            Remove,
        }

        public SpCustomActionItem()
        { }


        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("Location")]
        public string Location { get; set; }

        [XmlAttribute("ScriptSrc")]
        public string ScriptSrc { get; set; }

        [XmlAttribute("ScriptBlock")]
        public string ScriptBlock { get; set; }

        [XmlAttribute("Sequence")]
        public int Sequence { get; set; }

        [XmlAttribute("Url")]
        public string Url { get; set; }

        [XmlAttribute("RegistrationType")]
        public string RegistrationType { get; set; }

        [XmlAttribute("RegistrationId")]
        public string RegistrationId { get; set; }

        /// <summary>
        /// Holds the element's inner text rather than an attribute.
        /// </summary>
        [XmlText]
        public string CommandUIExtension { get; set; }

        [XmlAttribute("UpdateAction")]
        public string UpdateActionAsString { get; set; }

        [XmlAttribute("ClientSideComponentId")]
        public string ClientSideComponentIdString { get; set; }

        /// <summary>
        /// Blank or missing text gives Guid.Empty. Any other text goes to the Guid constructor,
        /// which throws FormatException for text that is not a GUID, so reading this property can
        /// throw where UpdateAction falls back to a default.
        /// </summary>
        [XmlIgnore]
        public Guid ClientSideComponentId
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ClientSideComponentIdString)) return Guid.Empty;
                return new Guid(ClientSideComponentIdString);
            }
        }

        [XmlAttribute("ClientSideComponentProperties")]
        public string ClientSideComponentProperties { get; set; }

        [XmlIgnore]
        public CustomActionUpdateMethod UpdateAction
        {
            get
            {
                if (string.IsNullOrEmpty(UpdateActionAsString)) return CustomActionUpdateMethod.AddOrUpdate;
                // Enum.Parse with this overload is case-sensitive and also accepts numeric text.
                // "Remove" gives Remove, "1" gives Remove, and "remove" or whitespace throws and
                // lands in the catch.
                try
                {
                    var resultAsEnum =
                        (CustomActionUpdateMethod)Enum.Parse(typeof(CustomActionUpdateMethod), UpdateActionAsString);

                    return resultAsEnum;
                }
                catch (Exception)
                {
                    return CustomActionUpdateMethod.AddOrUpdate;
                }
            }
        }
    }
}
