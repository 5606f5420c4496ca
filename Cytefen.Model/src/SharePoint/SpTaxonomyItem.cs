/*
 * Models a term store tree read from an SPTaxonomy root: groups hold term sets, term sets hold
 * terms, and terms nest further terms through repeated Term children. Terms and term sets generate
 * a new Id on first read when none was given. Lcid and Tagging are nullable settings whose hidden
 * attribute twins write 1033 and true when unset. Link types stay as raw text and are parsed
 * case-insensitively on each read, with SimpleLink as the fallback.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace

namespace Cytefen.Model.SharePoint
{
  [XmlRoot("SPTaxonomy")]
  public class SpTaxonomyItem : SpBaseItem
  {
    /// <summary>
    /// Groups are repeated Group children directly under SPTaxonomy, with no wrapper element.
    /// </summary>
    [XmlElement("Group", typeof(SpGroup))]
    public List<SpGroup> SPGroups { get; set; }
  }

  //top level only to organize Term Sets
  //Groups can contain other groups but we're only going to support groups containing term sets
  public class SpGroup : SpBaseItem
  {
    [XmlAttribute("Name")]
    public string Name { get; set; }

    [XmlAttribute("Description")]
    public string Description { get; set; }

    [XmlAttribute("IsSiteCollectionGroup")]
    public bool IsSiteCollectionGroup { get; set; }

    [XmlAttribute("IsSystemGroup")]
    public bool IsSystemGroup { get; set; }

    [XmlElement("TermSet", typeof(SpTermSet))]
    public List<SpTermSet> TermSets { get; set; }
  }

  public class SpTermSet : SpBaseItem
  {
    private System.Guid _id;

    [XmlAttribute("Id")]
    public System.Guid Id
    {
      get
      {
        // A missing Id, or one explicitly set to Guid.Empty, is replaced with a fresh Guid and
        // stored, so repeated reads and the serialized output agree.
        if (_id == System.Guid.Empty) _id = System.Guid.NewGuid();
        return _id;
      }
      set => _id = value;
    }

    [XmlAttribute("Name")]
    public string Name { get; set; }

    [XmlAttribute("Lcid")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public int LcidInternal
    {
      // An unset Lcid is written as 1033, and reading that XML back stores 1033 rather than null.
      get => Lcid ?? 1033;
      set => Lcid = value;
    }

    [XmlIgnore]
    public int? Lcid { get; set; }

    [XmlAttribute("Description")]
    public string Description { get; set; }

    [XmlAttribute("IsNavigationTermSet")]
    public bool IsNavigationTermSet { get; set; }

    [XmlAttribute("UseCustomSort")]
    public bool UseCustomSort { get; set; }

    [XmlAttribute("Copy")]
    public string Copy { get; set; }

    [XmlAttribute("TargetUrl")]
    public string TargetUrl { get; set; }

    [XmlAttribute("LinkType")]
    public string LinkTypeAsString { get; set; }
    /// <summary>
    /// Recomputed on every read. TryParse ignores case and also accepts numeric text, so
    /// "simplelink" gives SimpleLink, and null or unknown text also leaves SimpleLink.
    /// </summary>
    [XmlIgnore]
    public Cytefen.Model.Enums.NavigationLinkType LinkType
    {
      get
      {
        Cytefen.Model.Enums.NavigationLinkType ret = Cytefen.Model.Enums.NavigationLinkType.SimpleLink;
        Cytefen.Model.Enums.NavigationLinkType parsed;
        if (System.Enum.TryParse(LinkTypeAsString, true, out parsed)) ret = parsed;
        return ret;
      }
    }

    /// <summary>
    /// Properties reuse the property-bag model, so each one follows the attribute-or-text value
    /// rule and the lenient update-action parsing.
    /// </summary>
    [XmlArray("Properties")]
    [XmlArrayItem("Property", typeof(SpTermProperty))]
    public List<SpTermProperty> Properties { get; set; }

    [XmlElement("Term", typeof(SpTerm))]
    public List<SpTerm> Terms { get; set; }
  }

  public class SpTerm : SpBaseItem
  {
    private System.Guid _id;

    [XmlAttribute("Id")]
    public System.Guid Id
    {
      get
      {
        // Follows the same on-demand Id rule as term sets: the first read of an unset Id fixes a
        // new Guid for this term.
        if (_id == System.Guid.Empty) _id = System.Guid.NewGuid();
        return _id;
      }
      set => _id = value;
    }

    [XmlAttribute("Name")]
    public string Name { get; set; }

    [XmlAttribute("Description")]
    public string Description { get; set; }

    [XmlArray("Labels")]
    [XmlArrayItem("Label", typeof(SpLabel))]
    public List<SpLabel> Labels { get; set; }

    /// <summary>
    /// Child terms repeat as Term elements directly inside this term, which allows nesting to any
    /// depth.
    /// </summary>
    [XmlElement("Term", typeof(SpTerm))]
    public List<SpTerm> Terms { get; set; }

    [XmlArray("Properties")]
    [XmlArrayItem("Property", typeof(SpTermProperty))]
    public List<SpTermProperty> Properties { get; set; }

    [XmlAttribute("Tagging")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool TaggingInternal
    {
      // Tagging defaults to true when the attribute is absent, so the term is written with Tagging
      // true unless it was set otherwise.
      get => Tagging ?? true;
      set => Tagging = value;
    }

    [XmlIgnore]
    public bool? Tagging { get; set; }

    [XmlAttribute("Copy")]
    public string Copy { get; set; }

    [XmlAttribute("TargetUrl")]
    public string TargetUrl { get; set; }
    [XmlAttribute("LinkType")]
    public string LinkTypeAsString { get; set; }

    /// <summary>
    /// Uses the same case-insensitive parse as the term set's LinkType; because it has no setter,
    /// it is not serialized even without XmlIgnore.
    /// </summary>
    public Cytefen.Model.Enums.NavigationLinkType LinkType
    {
      get
      {
        Cytefen.Model.Enums.NavigationLinkType ret = Cytefen.Model.Enums.NavigationLinkType.SimpleLink;
        Cytefen.Model.Enums.NavigationLinkType parsed;
        if (System.Enum.TryParse(LinkTypeAsString, true, out parsed)) ret = parsed;
        return ret;
      }
    }

    [XmlAttribute("Order")]
    public int Order { get; set; }
  }

  public class SpLabel : SpBaseItem
  {
    [XmlAttribute("Lcid")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public int LcidInternal
    {
      // Labels use the same Lcid default of 1033 as term sets.
      get => Lcid ?? 1033;
      set => Lcid = value;
    }

    [XmlIgnore]
    public int? Lcid { get; set; }

    [XmlAttribute("Name")]
    public string Name { get; set; }

    [XmlAttribute("Description")]
    public string Description { get; set; }

    [XmlAttribute("IsDefault")]
    public bool IsDefault { get; set; }
  }

  /// <summary>
  /// Adds a Local flag to a property-bag entry and inherits everything else, including the Value
  /// rule.
  /// </summary>
  public class SpTermProperty : SpPropertyBagItem
  {
    [XmlAttribute("Local")]
    public bool Local { get; set; }
  }
}
