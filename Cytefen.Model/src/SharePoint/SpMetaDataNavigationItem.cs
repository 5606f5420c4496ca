/*
 * Describes metadata navigation for a list as one flag plus two lists of base items, each read
 * from SPField children.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
  public class SpMetaDataNavigationItem
  {
    /// <summary>
    /// Bound to the attribute named ClearContentTypes, not HideFoldersNode.
    /// </summary>
    [XmlAttribute("ClearContentTypes")]
    public bool HideFoldersNode { get; set; }

    [XmlArray("NavigationHierarchies")]
    [XmlArrayItem("SPField", typeof(SpBaseItem))]
    public List<SpBaseItem> NavigationHierarchies { get; set; }

    [XmlArray("KeyFilters")]
    [XmlArrayItem("SPField", typeof(SpBaseItem))]
    public List<SpBaseItem> KeyFilters { get; set; }
  }
}
