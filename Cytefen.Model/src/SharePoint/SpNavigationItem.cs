/*
 * Models one navigation node that nests further nodes recursively through repeated
 * SPNavigationItem children, plus optional title/value properties.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Cytefen.Model.Enums;

namespace Cytefen.Model.SharePoint
{
  public class SpNavigationItem : SpBaseItem
  {
    [XmlAttribute("Url")]
    public string Url { get; set; }

    [XmlAttribute("Order")]
    public int Order { get; set; }

    [XmlAttribute("IsExternal")]
    public bool IsExternal { get; set; }

    /// <summary>
    /// Append is true unless the XML explicitly sets it to false.
    /// </summary>
    private bool _append = true;
    [XmlAttribute("Append")]
    public bool Append
    {
      get => _append;
      set => _append = value;
    }

    [XmlAttribute("HeaderNodeBaseType")]
    public HEADERNODEBASETYPE HeaderNodeBaseType { get; set; }

    /// <summary>
    /// Starts as an empty list so children can be added without a null check; XmlElement places the
    /// child nodes directly under this node, with no wrapper element.
    /// </summary>
    private List<SpNavigationItem> _sPnavigationItems = new List<SpNavigationItem>();
    [XmlElement("SPNavigationItem")]
    public List<SpNavigationItem> SPNavigationItems
    {
      get => _sPnavigationItems;
      set => _sPnavigationItems = value;
    }

    /// <summary>
    /// Stays null when no Properties wrapper element is present.
    /// </summary>
    [XmlArray("Properties")]
    [XmlArrayItem("Property", typeof(SpNavigationItemProperty))]
    public List<SpNavigationItemProperty> Properties { get; set; }
  }

  public class SpNavigationItemProperty
  {
    [XmlAttribute("Title")]
    public string Title { get; set; }

    [XmlAttribute("Value")]
    public string Value { get; set; }
  }
}
