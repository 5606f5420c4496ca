/*
 * Describes a web and its contents as an XML-serializable tree: scalar settings map to attributes,
 * and child collections such as webs, content templates, fields, content types, lists, files,
 * features, custom actions and apps map to wrapped arrays. SPWebs and SPContentTemplates hold
 * further instances of this same type, so a whole hierarchy deserializes in one pass. Several
 * settings keep a raw string or nullable field beside a typed, defaulted or tri-state property.
 * The get-only enum properties among these are skipped by XmlSerializer and only interpret the
 * stored text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Cytefen.Model.Enums;
using System;

namespace Cytefen.Model.SharePoint
{
    using System.Xml.Serialization;

    /// <summary>
    /// Element name used when this type is the document root; nested instances take their names
    /// from the SPWeb and SPContentTemplate array items instead.
    /// </summary>
    [XmlRoot("SPWebTemplate")]
    public class SpWebTemplateItem : SpBaseItem
    {
        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("LogoUrl")]
        public string LogoUrl { get; set; }

        [XmlAttribute("SPWebTemplateID")]
        public string SPWebTemplateID { get; set; }

        /// <summary>
        /// XmlSerializer reads and writes this enum by member name, e.g. Site; a name that matches
        /// no member makes deserialization throw.
        /// </summary>
        [XmlAttribute("TemplateType")]
        public TEMPLATETYPE TemplateType { get; set; }
        /// <summary>
        /// Starts true, so CreateMissingSite stays true unless the XML or a caller sets it to
        /// false.
        /// </summary>
        private bool _createMissingSite = true;

        [XmlAttribute("Url")]
        public string Url { get; set; }

        [XmlAttribute("RefUrl")]
        public string RefUrl { get; set; }

        [XmlAttribute("PortalUrl")]
        public string PortalUrl { get; set; }

        [XmlAttribute("PortalName")]
        public string PortalName { get; set; }

        [XmlAttribute("MasterUrl")]
        public string MasterUrl { get; set; }

        [XmlAttribute("CustomMasterUrl")]
        public string CustomMasterUrl { get; set; }

        /// <summary>
        /// Single nullable store behind both TreeViewEnabledInternal and TreeViewEnabled; null
        /// means the setting was never given.
        /// </summary>
        private bool? _treeViewEnabled;

        /// <summary>
        /// XmlSerializer cannot map a bool? to an attribute, so this plain bool proxy carries the
        /// TreeViewEnabled attribute and is hidden from designers and IntelliSense.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("TreeViewEnabled")]
        public bool TreeViewEnabledInternal
        {
            // Returns false while the stored value is null.
            get { return _treeViewEnabled.GetValueOrDefault(); }
            set { _treeViewEnabled = value; }
        }

        // ReSharper disable once InconsistentNaming
        [XmlIgnore]
        public bool? TreeViewEnabled
        {
            // Exposes the tri-state value, which becomes non-null only when the attribute is
            // present in the XML or a caller sets it explicitly.
            get { return _treeViewEnabled; }
            set { _treeViewEnabled = value; }
        }

        /// <summary>
        /// Uses the same nullable pattern as the tree view setting: QuickLaunchEnabledInternal is
        /// the serialized proxy and QuickLaunchEnabled is the tri-state view.
        /// </summary>
        private bool? _quickLaunchEnabled;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("QuickLaunchEnabled")]
        public bool QuickLaunchEnabledInternal
        {
            get { return _quickLaunchEnabled.GetValueOrDefault(); }
            set { _quickLaunchEnabled = value; }
        }

        // ReSharper disable once InconsistentNaming
        [XmlIgnore]
        public bool? QuickLaunchEnabled
        {
            get { return _quickLaunchEnabled; }
            set { _quickLaunchEnabled = value; }
        }

        /// <summary>
        /// Collection properties in this class have no initializer, so each one stays null when its
        /// wrapper element is missing; null-check before iterating.
        /// </summary>
        [XmlArray("SPGroups")]
        [XmlArrayItem("SPGroup", typeof(SpSiteGroupItem))]
        public List<SpSiteGroupItem> SPSiteGroups { get; set; }

        [XmlArray("SPEventRecievers")]
        [XmlArrayItem("SPEventReceiver", typeof(SpEventReceiverItem))]
        public List<SpEventReceiverItem> SPEventRecievers { get; set; }

        [XmlAttribute("Order")]
        public int Order { get; set; }

        [XmlAttribute("ProvisionLast")]
        public bool ProvisionLast { get; set; }

        [XmlAttribute("Application")]
        public string Application { get; set; }

        [XmlAttribute("Owner1")]
        public string Owner1 { get; set; }

        [XmlAttribute("Owner1Email")]
        public string Owner1Email { get; set; }

        [XmlAttribute("Owner1FullName")]
        public string Owner1FullName { get; set; }

        [XmlAttribute("Owner2")]
        public string Owner2 { get; set; }

        [XmlAttribute("Owner2Email")]
        public string Owner2Email { get; set; }

        [XmlAttribute("Owner2FullName")]
        public string Owner2FullName { get; set; }

        /// <summary>
        /// Databases containing site collections are named like "WSS_Content[_SUFFIX]".
        /// Once a Db has exceeded a certain size a new Db will be created and will be used for any new site collections.
        /// </summary>
        [XmlAttribute("DataBaseServer")]
        public string DataBaseServer { get; set; }

        [XmlAttribute("DataBase")]
        public string DataBase { get; set; }

        /// <summary>
        /// XmlIgnore keeps these runtime-only values out of the template XML in both directions.
        /// </summary>
        [XmlIgnore]
        public bool CreateFromSiteCollectionListEvent { get; set; }

        [XmlIgnore]
        public string PreferredDataBaseName { get; set; }

        [XmlAttribute("DataBaseUser")]
        public string DataBaseUser { get; set; }

        [XmlAttribute("DataBasePass")]
        public string DataBasePass { get; set; }

        [XmlAttribute("DataBaseWarningLimit")]
        public int DataBaseWarningLimit { get; set; }

        [XmlAttribute("DataBaseMaxLimit")]
        public int DataBaseMaxLimit { get; set; }

        [XmlAttribute("StorageMaximumLevel")]
        public int StorageMaximumLevel { get; set; }

        [XmlAttribute("UserCodeMaximumLevel")]
        public int UserCodeMaximumLevel { get; set; }

        [XmlAttribute("TimeZoneId")]
        public int TimeZoneId { get; set; }

        /// <summary>
        /// Has no XML attribute, so XmlSerializer maps it to a CreateMissingSite child element;
        /// when that element is absent the property keeps its true default.
        /// </summary>
        public bool CreateMissingSite
        {
            get { return _createMissingSite; }
            set { _createMissingSite = value; }
        }

        [XmlAttribute("IsExcplicitPrefix")]
        public bool IsExcplicitPrefix { get; set; }

        [XmlAttribute("Template")]
        public string Template { get; set; }

        [XmlAttribute("ContextUrl")]
        public string ContextUrl { get; set; }

        [XmlAttribute("Language")]
        public int Language { get; set; }

        [XmlAttribute("UseSharedNavigation")]
        public bool UseSharedNavigation { get; set; }

        [XmlAttribute("UpdatePerFieldAdd")]
        public bool UpdatePerFieldAdd { get; set; }

        /// <summary>
        /// Raw attribute text, which GlobalNavigationSource parses.
        /// </summary>
        [XmlAttribute("GlobalNavigationSource")]
        public string GlobalNavigationSourceAsString { get; set; }

        /// <summary>
        /// Raw attribute text, which ExternalSharingCapabilities parses.
        /// </summary>
        [XmlAttribute("ExternalSharingCapabilities")]
        public string ExternalSharingCapabilitiesAsString { get; set; }

        /// <summary>
        /// Get-only, so XmlSerializer skips it. Parsing ignores case; a null, empty or unknown name
        /// yields Disabled, e.g. externalusersharingonly gives ExternalUserSharingOnly.
        /// </summary>
        public SharingCapabilities ExternalSharingCapabilities
        {
            get
            {
                SharingCapabilities sharingCapabilities;
                // Enum.TryParse also accepts digits, so 2 gives ExternalUserAndGuestSharing, and
                // an undefined number such as 9 is returned as that raw value rather than
                // Disabled.
                return !Enum.TryParse(ExternalSharingCapabilitiesAsString, true, out sharingCapabilities) ? SharingCapabilities.Disabled : sharingCapabilities;
            }
        }

        /// <summary>
        /// Get-only, so it is not serialized. It falls back to PortalProvider rather than to
        /// Unknown, the enum's zero value: null gives PortalProvider, while inheritfromparentweb
        /// gives InheritFromParentWeb.
        /// </summary>
        public StandardNavigationSource GlobalNavigationSource
        {
            get
            {
                var standardNavigationSource = StandardNavigationSource.PortalProvider;
                StandardNavigationSource parsed;
                if (Enum.TryParse(GlobalNavigationSourceAsString, true, out parsed)) standardNavigationSource = parsed;
                return standardNavigationSource;
            }
        }

        [XmlAttribute("GlobalNavigationTermStoreName")]
        public string GlobalNavigationTermStoreName { get; set; }

        [XmlAttribute("GlobalNavigationTermGroupName")]
        public string GlobalNavigationTermGroupName { get; set; }

        [XmlAttribute("GlobalNavigationTermSetName")]
        public string GlobalNavigationTermSetName { get; set; }

        [XmlAttribute("CurrentIncludeSubSites")]
        public bool CurrentIncludeSubSites { get; set; }

        [XmlAttribute("CurrentIncludePages")]
        public bool CurrentIncludePages { get; set; }

        [XmlAttribute("CurrentDynamicChildLimit")]
        public int CurrentDynamicChildLimit { get; set; }

        [XmlAttribute("AddNewPagesToNavigation")]
        public bool AddNewPagesToNavigation { get; set; }

        [XmlAttribute("CreateFriendlyUrlsForNewPages")]
        public bool CreateFriendlyUrlsForNewPages { get; set; }

        /// <summary>
        /// Backed by _inheritPermission, which starts true, so a missing attribute leaves this
        /// true.
        /// </summary>
        [XmlAttribute("InheritPermission")]
        public bool InheritPermission
        {
            get { return _inheritPermission; }
            set { _inheritPermission = value; }
        }

        [XmlAttribute("DisplayOnTopLinkBar")]
        public bool DisplayOnTopLinkBar { get; set; }

        /// <summary>
        /// Raw attribute text read by IsMultilingual, which accepts both true/false spellings and
        /// 1/0.
        /// </summary>
        [XmlAttribute("IsMultilingual")]
        public string IsMultilingualString { get; set; }

        /// <summary>
        /// Tri-state view of the string. Because it has a setter and no XmlIgnore, XmlSerializer
        /// also treats it as an IsMultilingual child element.
        /// </summary>
        public bool? IsMultilingual
        {
            get
            {
                bool boolValue;
                // bool.TryParse ignores case and surrounding whitespace, so TRUE parses; the 1 and
                // 0 checks are exact matches, so 2 or yes give null.
                if (bool.TryParse(IsMultilingualString, out boolValue)) return boolValue;
                if (IsMultilingualString == "1") return true;
                if (IsMultilingualString == "0") return false;
                return null;
            }
            set
            {
                // Null clears the string; otherwise bool's ToString stores True or False, so a
                // value set from 1 reads back as true but is stored as True.
                if (!value.HasValue) IsMultilingualString = null;
                else IsMultilingualString = value.ToString();
            }
        }

        [XmlElement("SPPermissions")]
        public SpPermissionsItem SpPermissions { get; set; }

        /// <summary>
        /// Holds nested instances of this same type, so webs form a tree of any depth, each with
        /// its own lists, features and child webs.
        /// </summary>
        [XmlArray("SPWebs")]
        [XmlArrayItem("SPWeb", typeof(SpWebTemplateItem))]
        public List<SpWebTemplateItem> SPWebs { get; set; }

        [XmlArray("SPFields")]
        [XmlArrayItem("SPField", typeof(SpFieldItem))]
        public List<SpFieldItem> SPFields { get; set; }

        [XmlArray("SPContentTypes")]
        [XmlArrayItem("SPContentType", typeof(SpContentTypeItem))]
        public List<SpContentTypeItem> SPContentTypes { get; set; }

        /// <summary>
        /// Also holds instances of this type, under SPContentTemplate items and kept apart from
        /// SPWebs.
        /// </summary>
        [XmlArray("SPContentTemplates")]
        [XmlArrayItem("SPContentTemplate", typeof(SpWebTemplateItem))]
        public List<SpWebTemplateItem> SPContentTemplates { get; set; }

        [XmlArray("SPLists")]
        [XmlArrayItem("SPList", typeof(SPListItem))]
        public List<SPListItem> SPLists { get; set; }

        [XmlArray("SPFiles")]
        [XmlArrayItem("SPFile", typeof(SpFileItem))]
        public List<SpFileItem> SPFiles { get; set; }

        [XmlArray("SPSearchConfigurations")]
        [XmlArrayItem("SPSearchConfiguration", typeof(SpSearchConfigurationItem))]
        public List<SpSearchConfigurationItem> SPSearchConfigurations { get; set; }

        [XmlArray("SPWebFeatures")]
        [XmlArrayItem("SPWebFeature", typeof(SpFeatureItem))]
        public List<SpFeatureItem> SPWebFeatures { get; set; }

        [XmlArray("SPSiteFeatures")]
        [XmlArrayItem("SPSiteFeature", typeof(SpFeatureItem))]
        public List<SpFeatureItem> SPSiteFeatures { get; set; }

        /// <summary>
        /// Pre-built empty instance, so SPNavigationItems is non-null after deserialization even
        /// when there is no SPNavigation element, unless a caller assigns null.
        /// </summary>
        private SpNavigationData _spNavigationItems = new SpNavigationData();
        /// <summary>
        /// True default that backs InheritPermission.
        /// </summary>
        private bool _inheritPermission = true;

        [XmlElement("SPNavigation", typeof(SpNavigationData))]
        public SpNavigationData SPNavigationItems
        {
            get { return _spNavigationItems; }
            set { _spNavigationItems = value; }
        }

        [XmlArray("SPProperties")]
        [XmlArrayItem("SPProperty", typeof(SpPropertyBagItem))]
        public List<SpPropertyBagItem> SPProperties { get; set; }

        [XmlElement("SPTaxonomy", typeof(SpTaxonomyItem))]
        public SpTaxonomyItem SPTaxonomy { get; set; }

        /// <summary>
        /// Site and web custom actions share the SPCustomActionItem item name; only their different
        /// wrapper elements tell them apart.
        /// </summary>
        [XmlArray("SPSiteCustomActions")]
        [XmlArrayItem("SPCustomActionItem", typeof(SpCustomActionItem))]
        public List<SpCustomActionItem> SPSiteCustomActions { get; set; }

        [XmlArray("SPWebCustomActions")]
        [XmlArrayItem("SPCustomActionItem", typeof(SpCustomActionItem))]
        public List<SpCustomActionItem> SPWebCustomActions { get; set; }

        [XmlAttribute("EnableSiteCollectionAppCatalog")]
        public bool EnableSiteCollectionAppCatalog { get; set; }

        [XmlArray("SPApps")]
        [XmlArrayItem("SPApp", typeof(SpAppItem))]
        public List<SpAppItem> SPApps { get; set; }
    }
}
