/*
 * Turns XML site entries returned by a REST endpoint into SiteInformation objects whose properties
 * can only be set inside the class, which the nested RestXmlFactory does through one object
 * initializer per entry. CreateWebInformationCollection walks the Atom entry children of a
 * collection element and hands each one to CreateSiteInformation. That method finds the entry's
 * content/properties element and reads every value by a qualified name held in XmlNames. Names
 * come from three namespaces: Atom for entry, id and content, the data services metadata namespace
 * for properties, and the data services namespace for each individual property. When a typed
 * helper yields null, most values fall back to a type default instead of failing, so callers
 * cannot tell an absent value from a real false, zero, empty Guid or empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Site;

/// <summary>
///     Representation of site information exposed by SharePoint or Microsoft Graph api
/// </summary>
[PublicAPI]
public class SiteInformation
{
    /// <summary>
    /// </summary>
    public string ObjectRestUrl { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public bool AllowCreateDeclarativeWorkflow { get; private set; }

    /// <summary>
    /// </summary>
    public bool AllowDesigner { get; private set; }

    /// <summary>
    /// </summary>
    public bool AllowMasterPageEditing { get; private set; }

    /// <summary>
    /// </summary>
    public bool AllowRevertFromTemplate { get; private set; }

    /// <summary>
    /// </summary>
    public bool AllowSaveDeclarativeWorkflowAsTemplate { get; private set; }

    /// <summary>
    /// </summary>
    public bool AllowSavePublishDeclarativeWorkflow { get; private set; }

    /// <summary>
    /// </summary>
    public bool AllowSelfServiceUpgrade { get; private set; }

    /// <summary>
    /// </summary>
    public bool AllowSelfServiceUpgradeEvaluation { get; private set; }

    /// <summary>
    /// </summary>
    public int AuditLogTrimmingRetention { get; private set; }

    /// <summary>
    /// </summary>
    public Guid ChannelGroupId { get; private set; }

    /// <summary>
    /// </summary>
    public int CompatibilityLevel { get; private set; }

    /// <summary>
    /// </summary>
    public string CurrentChangeToken { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public bool DisableAppViews { get; private set; }

    /// <summary>
    /// </summary>
    public bool DisableCompanyWideSharingLinks { get; private set; }

    /// <summary>
    /// </summary>
    public bool DisableFlows { get; private set; }

    /// <summary>
    /// </summary>
    public bool ExternalSharingTipsEnabled { get; private set; }

    /// <summary>
    /// </summary>
    public string GeoLocation { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public Guid GroupId { get; private set; }

    /// <summary>
    /// </summary>
    public Guid HubSiteId { get; private set; }

    /// <summary>
    /// </summary>
    public Guid Id { get; private set; }

    /// <summary>
    /// </summary>
    public Guid SensitivityLabel { get; private set; }

    /// <summary>
    /// </summary>
    public bool IsHubSite { get; private set; }

    /// <summary>
    /// </summary>
    public string LockIssue { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public int MaxItemsPerThrottledOperation { get; private set; }

    /// <summary>
    /// </summary>
    public bool MediaTranscriptionDisabled { get; private set; }

    /// <summary>
    /// </summary>
    public bool NeedsB2BUpgrade { get; private set; }

    /// <summary>
    /// </summary>
    public string ResourcePath { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public string PrimaryUri { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public bool ReadOnly { get; private set; }

    /// <summary>
    /// </summary>
    public string RequiredDesignerVersion { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public int SandboxedCodeActivationCapability { get; private set; }

    /// <summary>
    /// </summary>
    public string ServerRelativeUrl { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public bool ShareByEmailEnabled { get; private set; }

    /// <summary>
    /// </summary>
    public bool ShareByLinkEnabled { get; private set; }

    /// <summary>
    /// </summary>
    public bool ShowUrlStructure { get; private set; }

    /// <summary>
    /// </summary>
    public bool TrimAuditLog { get; private set; }

    /// <summary>
    /// </summary>
    public bool UIVersionConfigurationEnabled { get; private set; }

    /// <summary>
    /// </summary>
    public DateTime UpgradeReminderDate { get; private set; }

    /// <summary>
    /// </summary>
    public bool UpgradeScheduled { get; private set; }

    /// <summary>
    /// </summary>
    public DateTime UpgradeScheduledDate { get; private set; }

    /// <summary>
    /// </summary>
    public bool Upgrading { get; private set; }

    /// <summary>
    ///     possibly a uri string
    /// </summary>
    public string Url { get; private set; } = null!;

    /// <summary>
    /// </summary>
    public bool WriteLocked { get; private set; }

    /// <summary>
    ///     Factory creator methods for <see cref="SiteInformation" />
    /// </summary>
    [PublicAPI]
    public static class RestXmlFactory
    {
        /// <summary>
        ///     Create a list of <see cref="SiteInformation" /> web collection root xml element.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public static IReadOnlyList<SiteInformation> CreateWebInformationCollection(XElement webCollectionElement)
        {
            // Checked before the LINQ query is built, so a null root is reported as an
            // ArgumentNullException naming this parameter rather than as a NullReferenceException
            // from calling Elements on null.
            if (webCollectionElement == null)
            {
                // The method is not an iterator, so this exception is raised at call time; callers
                // see it here and not later when they enumerate the returned list.
                throw new ArgumentNullException(nameof(webCollectionElement));
            }

            // Only direct children named entry in the Atom namespace are taken, so an entry nested
            // deeper, or one in another namespace, is skipped without error. Each is passed to
            // CreateSiteInformation in document order, and ToList runs the query at once. The
            // first entry lacking content/properties therefore throws MalformedXmlException out of
            // this call, and no partial list is returned. A collection with no entry children
            // gives an empty list, not null. Example: a root holding three entry elements and one
            // link element yields a list of three SiteInformation objects in the entries' order.
            return webCollectionElement
                .Elements(XmlNames.Entry)
                .Select(CreateSiteInformation)
                .ToList();
        }

        /// <summary>
        ///     Create a <see cref="SiteInformation" /> from an xml element.
        /// </summary>
        [NotNull]
        public static SiteInformation CreateSiteInformation(XElement listElement)
        {
            // Expects a single Atom entry element. SiteOperationProvider passes the whole parsed
            // response document here directly, so that response root must itself be an entry with
            // content/properties beneath it.
            if (listElement == null)
            {
                // Raised before any child lookup, so a null argument never reaches the
                // null-conditional chain below, where it would otherwise be indistinguishable from
                // a missing content element.
                throw new ArgumentNullException(nameof(listElement));
            }

            // Both steps use null-conditional access, so a missing content element and a content
            // element without a properties child both end as null here instead of throwing, and
            // the check below handles them together. Element returns only the first matching
            // child, so if an entry held two content elements only the first would be searched.
            // The lookup needs content in the Atom namespace and properties in the metadata
            // namespace; an element with the right local name in another namespace is not matched
            // and counts as missing.
            XElement? properties = listElement.Element(XmlNames.Content)?.Element(XmlNames.Properties);

            // Unlike the individual property values, which fall back to defaults, the properties
            // container is mandatory. The check runs before any value is read, so either a
            // complete SiteInformation is returned or none at all.
            if (properties == null)
            {
                // The message names the expected path, and the entry element itself is passed to
                // the exception as well. When this is reached through
                // CreateWebInformationCollection, it stops the whole collection at the first bad
                // entry.
                throw new MalformedXmlException("SiteInformation.RestXmlFactory: Can't find entry.content.properties",
                    listElement);
            }

            // Each property reads one child of properties by its XmlNames entry. When the typed
            // helper yields null, it falls back to false for bools, 0 for ints, Guid.Empty for
            // Guids, string.Empty for strings and DateTime.MinValue for dates.
            // MaxItemsPerThrottledOperation is the one exception: it defaults to 5000, so an entry
            // without it reports 5000, not 0. ObjectRestUrl is read from the entry's Atom id, not
            // from properties. It and Url have no fallback, so they take whatever
            // GetElementAsStringWithNullCheck returns. CurrentChangeToken and ResourcePath sit one
            // level deeper, in StringValue and DecodedUrl. If the outer element is absent, ?.
            // short-circuits and the empty string is used.
            return new SiteInformation
            {
                ObjectRestUrl = listElement.GetElementAsStringWithNullCheck(XmlNames.RestId),
                AllowCreateDeclarativeWorkflow = properties.GetElementValueAsBool(XmlNames.AllowCreateDeclarativeWorkflow) ?? default,
                AllowDesigner = properties.GetElementValueAsBool(XmlNames.AllowDesigner) ?? default,
                AllowMasterPageEditing = properties.GetElementValueAsBool(XmlNames.AllowMasterPageEditing) ?? default,
                AllowRevertFromTemplate = properties.GetElementValueAsBool(XmlNames.AllowRevertFromTemplate) ?? default,
                AllowSaveDeclarativeWorkflowAsTemplate = properties.GetElementValueAsBool(XmlNames.AllowSaveDeclarativeWorkflowAsTemplate) ?? default,
                AllowSavePublishDeclarativeWorkflow = properties.GetElementValueAsBool(XmlNames.AllowSavePublishDeclarativeWorkflow) ?? default,
                AllowSelfServiceUpgrade = properties.GetElementValueAsBool(XmlNames.AllowSelfServiceUpgrade) ?? default,
                AllowSelfServiceUpgradeEvaluation = properties.GetElementValueAsBool(XmlNames.AllowSelfServiceUpgradeEvaluation) ?? default,
                AuditLogTrimmingRetention = properties.GetElementValueAsInt(XmlNames.AuditLogTrimmingRetention) ?? default,
                ChannelGroupId = properties.GetElementValueAsGuid(XmlNames.ChannelGroupId) ?? Guid.Empty,
                CompatibilityLevel = properties.GetElementValueAsInt(XmlNames.CompatibilityLevel) ?? default,
                CurrentChangeToken = properties.Element(XmlNames.CurrentChangeToken)?.GetElementAsStringWithNullCheck(XmlNames.StringValue) ?? string.Empty,
                DisableAppViews = properties.GetElementValueAsBool(XmlNames.DisableAppViews) ?? default,
                DisableCompanyWideSharingLinks = properties.GetElementValueAsBool(XmlNames.DisableCompanyWideSharingLinks) ?? default,
                DisableFlows = properties.GetElementValueAsBool(XmlNames.DisableFlows) ?? default,
                ExternalSharingTipsEnabled = properties.GetElementValueAsBool(XmlNames.ExternalSharingTipsEnabled) ?? default,
                GeoLocation = properties.GetElementValueAsString(XmlNames.GeoLocation) ?? string.Empty,
                GroupId = properties.GetElementValueAsGuid(XmlNames.GroupId) ?? Guid.Empty,
                HubSiteId = properties.GetElementValueAsGuid(XmlNames.HubSiteId) ?? Guid.Empty,
                Id = properties.GetElementValueAsGuid(XmlNames.Id) ?? Guid.Empty,
                SensitivityLabel = properties.GetElementValueAsGuid(XmlNames.SensitivityLabel) ?? Guid.Empty,
                IsHubSite = properties.GetElementValueAsBool(XmlNames.IsHubSite) ?? default,
                LockIssue = properties.GetElementValueAsString(XmlNames.LockIssue) ?? string.Empty,
                MaxItemsPerThrottledOperation = properties.GetElementValueAsInt(XmlNames.MaxItemsPerThrottledOperation) ?? 5000,
                MediaTranscriptionDisabled = properties.GetElementValueAsBool(XmlNames.MediaTranscriptionDisabled) ?? default,
                NeedsB2BUpgrade = properties.GetElementValueAsBool(XmlNames.NeedsB2BUpgrade) ?? default,
                ResourcePath = properties.Element(XmlNames.ResourcePath)?.GetElementAsStringWithNullCheck(XmlNames.DecodedUrl) ?? string.Empty,
                PrimaryUri = properties.GetElementValueAsString(XmlNames.PrimaryUri) ?? string.Empty,
                ReadOnly = properties.GetElementValueAsBool(XmlNames.ReadOnly) ?? default,
                RequiredDesignerVersion = properties.GetElementValueAsString(XmlNames.RequiredDesignerVersion) ?? string.Empty,
                SandboxedCodeActivationCapability = properties.GetElementValueAsInt(XmlNames.SandboxedCodeActivationCapability) ?? default,
                ServerRelativeUrl = properties.GetElementValueAsString(XmlNames.ServerRelativeUrl) ?? string.Empty,
                ShareByEmailEnabled = properties.GetElementValueAsBool(XmlNames.ShareByEmailEnabled) ?? default,
                ShareByLinkEnabled = properties.GetElementValueAsBool(XmlNames.ShareByLinkEnabled) ?? default,
                ShowUrlStructure = properties.GetElementValueAsBool(XmlNames.ShowUrlStructure) ?? default,
                TrimAuditLog = properties.GetElementValueAsBool(XmlNames.TrimAuditLog) ?? default,
                UIVersionConfigurationEnabled = properties.GetElementValueAsBool(XmlNames.UiVersionConfigurationEnabled) ?? default,
                UpgradeReminderDate = properties.GetElementValueAsDateTime(XmlNames.UpgradeReminderDate) ?? DateTime.MinValue,
                UpgradeScheduled = properties.GetElementValueAsBool(XmlNames.UpgradeScheduled) ?? default,
                UpgradeScheduledDate = properties.GetElementValueAsDateTime(XmlNames.UpgradeScheduledDate) ?? DateTime.MinValue,
                Upgrading = properties.GetElementValueAsBool(XmlNames.Upgrading) ?? default,
                Url = properties.GetElementAsStringWithNullCheck(XmlNames.Url),
                WriteLocked = properties.GetElementValueAsBool(XmlNames.WriteLocked) ?? default,
            };
        }

        /// <summary>
        ///     Represents the names associated with the site xml response.
        /// </summary>
        internal static class XmlNames
        {
            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XNamespace MetadataNameSpace =
                "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

            /// <summary>
            ///     Item element name
            /// </summary>
            [NotNull]
            public static readonly XName Entry = RootNameSpace + "entry";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName Link = RootNameSpace + "link";

            /// <summary>
            ///     Item collection element name
            /// </summary>
            [NotNull]
            public static readonly XName Inline = MetadataNameSpace + "inline";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName RestId = RootNameSpace + "id";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName Content = RootNameSpace + "content";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName Properties = MetadataNameSpace + "properties";

            /// <summary>
            ///     Property namespace
            /// </summary>
            [NotNull]
            public static readonly XNamespace PropertyNameSpace =
                "http://schemas.microsoft.com/ado/2007/08/dataservices";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AllowCreateDeclarativeWorkflow = PropertyNameSpace + "AllowCreateDeclarativeWorkflow";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AllowDesigner = PropertyNameSpace + "AllowDesigner";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AllowMasterPageEditing = PropertyNameSpace + "AllowMasterPageEditing";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AllowRevertFromTemplate = PropertyNameSpace + "AllowRevertFromTemplate";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AllowSaveDeclarativeWorkflowAsTemplate = PropertyNameSpace + "AllowSaveDeclarativeWorkflowAsTemplate";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AllowSavePublishDeclarativeWorkflow = PropertyNameSpace + "AllowSavePublishDeclarativeWorkflow";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AllowSelfServiceUpgrade = PropertyNameSpace + "AllowSelfServiceUpgrade";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AllowSelfServiceUpgradeEvaluation = PropertyNameSpace + "AllowSelfServiceUpgradeEvaluation";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName AuditLogTrimmingRetention = PropertyNameSpace + "AuditLogTrimmingRetention";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName ChannelGroupId = PropertyNameSpace + "ChannelGroupId";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName CompatibilityLevel = PropertyNameSpace + "CompatibilityLevel";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName CurrentChangeToken = PropertyNameSpace + "CurrentChangeToken";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName StringValue = PropertyNameSpace + "StringValue";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName DisableAppViews = PropertyNameSpace + "DisableAppViews";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName DisableCompanyWideSharingLinks = PropertyNameSpace + "DisableCompanyWideSharingLinks";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName DisableFlows = PropertyNameSpace + "DisableFlows";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName ExternalSharingTipsEnabled = PropertyNameSpace + "ExternalSharingTipsEnabled";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName GeoLocation = PropertyNameSpace + "GeoLocation";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName GroupId = PropertyNameSpace + "GroupId";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName HubSiteId = PropertyNameSpace + "HubSiteId";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName Id = PropertyNameSpace + "Id";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName SensitivityLabel = PropertyNameSpace + "SensitivityLabel";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName IsHubSite = PropertyNameSpace + "IsHubSite";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName LockIssue = PropertyNameSpace + "LockIssue";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName MaxItemsPerThrottledOperation = PropertyNameSpace + "MaxItemsPerThrottledOperation";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName MediaTranscriptionDisabled = PropertyNameSpace + "MediaTranscriptionDisabled";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName NeedsB2BUpgrade = PropertyNameSpace + "NeedsB2BUpgrade";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName ResourcePath = PropertyNameSpace + "ResourcePath";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName DecodedUrl = PropertyNameSpace + "DecodedUrl";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName PrimaryUri = PropertyNameSpace + "PrimaryUri";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName ReadOnly = PropertyNameSpace + "ReadOnly";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName RequiredDesignerVersion = PropertyNameSpace + "RequiredDesignerVersion";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName SandboxedCodeActivationCapability = PropertyNameSpace + "SandboxedCodeActivationCapability";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName ServerRelativeUrl = PropertyNameSpace + "ServerRelativeUrl";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName ShareByEmailEnabled = PropertyNameSpace + "ShareByEmailEnabled";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName ShareByLinkEnabled = PropertyNameSpace + "ShareByLinkEnabled";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName ShowUrlStructure = PropertyNameSpace + "ShowUrlStructure";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName TrimAuditLog = PropertyNameSpace + "TrimAuditLog";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName UiVersionConfigurationEnabled = PropertyNameSpace + "UIVersionConfigurationEnabled";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName UpgradeReminderDate = PropertyNameSpace + "UpgradeReminderDate";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName UpgradeScheduled = PropertyNameSpace + "UpgradeScheduled";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName UpgradeScheduledDate = PropertyNameSpace + "UpgradeScheduledDate";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName Upgrading = PropertyNameSpace + "Upgrading";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName Url = PropertyNameSpace + "Url";

            /// <summary>
            /// </summary>
            [NotNull]
            public static readonly XName WriteLocked = PropertyNameSpace + "WriteLocked";
        }
    }
}
