/*
 * Models a list definition that is read from and written to XML, along with an ItemsInfo holder
 * that carries the list's rows. Most list settings come in pairs: a nullable property for callers,
 * where null means the XML gave no value, and a hidden non-nullable twin bound to the XML
 * attribute. The twin fills the nullable on read and substitutes a default on write. The SPItems,
 * SPFolderItems and SPFromListItems wrappers create the Items holder and its lists on demand, so
 * callers can add to them without null checks, and their contents are serialized under the single
 * SPItems element.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Cytefen.Model.Enums;
using static System.Enum;

// ReSharper disable once CheckNamespace

namespace Cytefen.Model.SharePoint
{
  public class SPListItem : SpBaseItem
  {
    /// <summary>
    /// Defaults to Auto and is excluded from XML; ListExperienceInternal is the attribute-bound
    /// accessor that reads and writes this same value.
    /// </summary>
    [XmlIgnore]
    public ListExperience ListExperience { get; set; } = ListExperience.Auto;

    public SPListItem()
    {
    }

    [XmlAttribute("Description")]
    public string Description { get; set; }

    [XmlAttribute("ListType")]
    public string ListType { get; set; }

    [XmlAttribute("IsTemplate")]
    public bool IsTemplate { get; set; }

    [XmlAttribute("OnQuickLaunch")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool OnQuickLaunchInternal
    {
      // An unset value is written as true (null ?? true), whereas the flags below that use
      // GetValueOrDefault write false when unset, as NoCrawl does.
      get => OnQuickLaunch ?? true;
      set => OnQuickLaunch = value;
    }

    /// <summary>
    /// Null means no OnQuickLaunch attribute was read, because only the hidden setter assigns it
    /// during deserialization; every nullable twin below follows the same rule.
    /// </summary>
    [XmlIgnore]
    public bool? OnQuickLaunch { get; set; }

    [XmlAttribute("NoCrawl")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool NoCrawlInternal
    {
      get => NoCrawl.GetValueOrDefault();
      set => NoCrawl = value;
    }

    [XmlIgnore]
    public bool? NoCrawl { get; set; }

    [XmlAttribute("EnableVersioning")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool EnableVersioningInternal
    {
      get => EnableVersioning.GetValueOrDefault();
      set => EnableVersioning = value;
    }

    [XmlIgnore]
    public bool? EnableVersioning { get; set; }

    [XmlAttribute("LimitMajorVersions")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int LimitMajorVersionsInternal
    {
      // An unset limit is written as -1, and reading that XML back stores -1 rather than null, so
      // after a round trip the value no longer reads as unset.
      get => LimitMajorVersions ?? -1;
      set => LimitMajorVersions = value;
    }

    [XmlIgnore]
    public int? LimitMajorVersions { get; set; }

    [XmlAttribute("EnableMinorVersions")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool EnableMinorVersionsInternal
    {
      get => EnableMinorVersions.GetValueOrDefault();
      set => EnableMinorVersions = value;
    }

    [XmlIgnore]
    public bool? EnableMinorVersions { get; set; }

    [XmlAttribute("LimitMinorVersions")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int LimitMinorVersionsInternal
    {
      get => LimitMinorVersions ?? -1;
      set => LimitMinorVersions = value;
    }

    [XmlIgnore]
    public int? LimitMinorVersions { get; set; }

    [XmlAttribute("EnableAssignToEmail")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool EnableAssignToEmailInternal
    {
      get => EnableAssignToEmail.GetValueOrDefault();
      set => EnableAssignToEmail = value;
    }

    [XmlIgnore]
    public bool? EnableAssignToEmail { get; set; }

    [XmlAttribute("EnableModeration")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool EnableModerationInternal
    {
      get => EnableModeration.GetValueOrDefault();
      set => EnableModeration = value;
    }

    [XmlIgnore]
    public bool? EnableModeration { get; set; }

    [XmlAttribute("DraftVisibility")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public DraftVisibilityType DraftVisibilityInternal
    {
      // GetValueOrDefault gives the enum's zero value when no visibility was set.
      get => DraftVisibility.GetValueOrDefault();
      set => DraftVisibility = value;
    }

    [XmlIgnore]
    public DraftVisibilityType? DraftVisibility { get; set; }

    [XmlAttribute("Hidden")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool HiddenInternal
    {
      get => Hidden.GetValueOrDefault();
      set => Hidden = value;
    }

    [XmlIgnore]
    public bool? Hidden { get; set; }

    [XmlAttribute("NavigateForFormsPages")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool NavigateForFormsPagesInternal
    {
      get => NavigateForFormsPages.GetValueOrDefault();
      set => NavigateForFormsPages = value;
    }

    [XmlIgnore]
    public bool? NavigateForFormsPages { get; set; }

    [XmlAttribute("ForceCheckout")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ForceCheckoutInternal
    {
      get => ForceCheckout.GetValueOrDefault();
      set => ForceCheckout = value;
    }

    [XmlIgnore]
    public bool? ForceCheckout { get; set; }

    /// <summary>
    /// These flags have no nullable twin, so an absent attribute simply reads as false.
    /// </summary>
    [XmlAttribute("ClearFolderContentType")]
    public bool ClearFolderContentType { get; set; }

    [XmlAttribute("ClearContentTypes")]
    public bool ClearContentTypes { get; set; }

    /// <summary>
    /// Stays null when the XML has no SPPermissions child element.
    /// </summary>
    [XmlElement("SPPermissions")]
    public SpPermissionsItem SpPermissions { get; set; }

    #region Content

    /// <summary>
    /// These lists are declared with new, so if the base type has members of the same names, code
    /// working through a base-typed reference reaches those members and not these lists.
    /// </summary>
    [XmlArray("SPContentTypes")]
    [XmlArrayItem("SPContentType", typeof(SpContentTypeItem))]
    public new List<SpContentTypeItem> SPContentTypes { get; set; }

    [XmlArray("SPFields")]
    [XmlArrayItem("SPField", typeof(SpFieldItem))]
    public new List<SpFieldItem> SPFields { get; set; }

    [XmlArray("SPFieldLinks")]
    [XmlArrayItem("SPFieldLink", typeof(SpFieldLinkItem))]
    public new List<SpFieldLinkItem> SPFieldLinks { get; set; }

    [XmlArray("SPViews")]
    [XmlArrayItem("SPView", typeof(SpViewItem))]
    public new List<SpViewItem> SPViews { get; set; }

    /// <summary>
    /// The wrapper element is matched exactly as spelled, SPEventRecievers, while each child
    /// element is SPEventReceiver.
    /// </summary>
    [XmlArray("SPEventRecievers")]
    [XmlArrayItem("SPEventReceiver", typeof(SpEventReceiverItem))]
    public new List<SpEventReceiverItem> SPEventRecievers { get; set; }

    [XmlArray("SPListCustomActions")]
    [XmlArrayItem("SPCustomActionItem", typeof(SpCustomActionItem))]
    public new List<SpCustomActionItem> SPListCustomActions { get; set; }

    /// <summary>
    /// Indexed columns reuse the field model, and each is an SPField child of the IndexedColumns
    /// element.
    /// </summary>
    [XmlArray("IndexedColumns")]
    [XmlArrayItem("SPField", typeof(SpFieldItem))]
    public List<SpFieldItem> IndexedColumns { get; set; }
    #endregion Content

    #region SPListItems

    [XmlIgnore]
    public List<ISPItem> SPItems
    {
      get
      {
        // The holder and list created here are stored in Items, so items added to the returned
        // list persist and are serialized.
        if (Items == null) Items = new ItemsInfo {SPItems = new List<ISPItem>()};
        if (Items.SPItems == null) Items.SPItems = new List<ISPItem>();
        return Items.SPItems;
      }
      set
      {
        // The setter also creates the holder first; assigning null stores null, and the next get
        // replaces it with an empty list.
        if (Items == null) Items = new ItemsInfo {SPItems = new List<ISPItem>()};
        Items.SPItems = value;
      }
    }

    [XmlIgnore]
    public List<ISPItem> SPFolderItems
    {
      get
      {
        // Creating the holder here fills only SPFolderItems; the other two lists stay null until
        // their own getters run.
        if (Items == null) Items = new ItemsInfo {SPFolderItems = new List<ISPItem>()};
        if (Items.SPFolderItems == null)
        {
          Items.SPFolderItems = new List<ISPItem>();
        }

        return Items.SPFolderItems;
      }
    }

    [XmlIgnore]
    public List<ISPItem> SPFromListItems
    {
      get
      {
        // Uses the same on-demand pattern as SPFolderItems and has no setter, so callers fill the
        // returned list in place.
        if (Items == null) Items = new ItemsInfo {SPFromListItems = new List<ISPItem>()};
        if (Items.SPFromListItems == null)
        {
          Items.SPFromListItems = new List<ISPItem>();
        }

        return Items.SPFromListItems;
      }
    }

    /// <summary>
    /// This is the only serialized path for the three item lists; the wrappers above are XmlIgnore
    /// and all read and write through it.
    /// </summary>
    [XmlElement("SPItems", typeof(ItemsInfo))]
    public ItemsInfo Items { get; set; }

    #endregion SPListItems

    [XmlElement("SPMetaDataNavigation", typeof(SpMetaDataNavigationItem))]
    public SpMetaDataNavigationItem MetaDataNavigation { get; set; }

    [XmlAttribute("ListExperience")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ListExperience ListExperienceInternal
    {
      // Bound to the ListExperience attribute and forwards to the XmlIgnore property, so both
      // names share one value.
      get => ListExperience;
      set
      {
        try
        {
          ListExperience = value;
        }
        catch
        {
          ListExperience = ListExperience.Auto;
        }
      }
    }
  }

  /// <summary>
  /// Holds a list's rows split by element name, with SPItem, SPFolderItem and SPFromListItem
  /// children going into separate lists, plus attributes for the update mode and the field used to
  /// match rows.
  /// </summary>
  public class ItemsInfo
  {
    [XmlElement("SPItem", typeof(ISPItem))]
    public List<ISPItem> SPItems { get; set; }

    [XmlElement("SPFolderItem", typeof(ISPFolderItem))]
    public List<ISPItem> SPFolderItems { get; set; }

    [XmlElement("SPFromListItem", typeof(ISPFromListItem))]
    public List<ISPItem> SPFromListItems { get; set; }

    public ListItemUpdateActions ListItemUpdateAction;

    [XmlAttribute("UpdateAction")]
    public string UpdateActionString
    {
      // Written as the name of ListItemUpdateAction, which keeps the enum's zero value when no
      // UpdateAction attribute was read.
      get => ListItemUpdateAction.ToString();
      set
      {
        try
        {
          // Enum.Parse is case-sensitive and also accepts numeric text; null, empty or unknown
          // text throws and is caught, so a value such as "Foo" yields Update.
          ListItemUpdateAction = (ListItemUpdateActions) Parse(typeof(ListItemUpdateActions), value);
        }
        catch (System.Exception)
        {
          ListItemUpdateAction = ListItemUpdateActions.Update;
        }
      }
    }

    private string _keyField;

    [XmlAttribute("KeyField")]
    public string KeyField
    {
      get
      {
        // Null or empty falls back to Title and is stored, so serializing afterwards writes
        // KeyField="Title" instead of leaving the attribute out.
        if (string.IsNullOrEmpty(_keyField)) _keyField = "Title";
        return _keyField;
      }
      set => _keyField = value;
    }

    [XmlIgnore]
    public int InitialItemCount { get; set; } = -1;
  }
}
