/*
 * Wraps a file's web parts, written as SPWebPart elements directly under the wrapper, together
 * with an update mode carried as the UpdateMode attribute string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Cytefen.Model.Enums;

namespace Cytefen.Model.SharePoint
{
    public class WebPartsInfo
    {
        [XmlElement("SPWebPart", typeof(SpWebPartItem))]
        public List<SpWebPartItem> SpWebParts { get; set; }

        [XmlIgnore]
        public WebPartUpdateMode UpdateMode { get; set; }

        [XmlAttribute("UpdateMode")]
        public string UpdateModeInternal
        {
            get { return UpdateMode.ToString(); }
            set
            {
                try
                {
                    // Matching is case sensitive. Unrecognised or null text throws here and the
                    // exception is swallowed, which leaves UpdateMode unchanged.
                    UpdateMode = (WebPartUpdateMode) Enum.Parse(typeof(WebPartUpdateMode), value);
                }
                catch(Exception)
                {
                }
            }
        }
    }
}
