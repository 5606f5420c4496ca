/*
 * Models a site group with a description, an owner and permission entries, each entry being an
 * SPPermission element placed directly under the group.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
  public class SpSiteGroupItem : SpBaseItem
  {
    [XmlAttribute("Description")]
    public string Description { get; set; }

    [XmlAttribute("Owner")]
    public string Owner { get; set; }

    [XmlElement("SPPermission", typeof(SpPermission))]
    public List<SpPermission> Permissions { get; set; }
  }
}
