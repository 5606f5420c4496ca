/*
 * String constants naming search properties, mostly the platform's standard ones plus a final
 * group prefixed with Cytefen. Each member name repeats its value exactly, so a caller asks for a
 * property by writing the constant, not a literal. Because these are const, their values are
 * compiled into every caller, so editing a value only takes effect in code that is rebuilt.
 * Several names match values in BuiltInFieldNames, but the two classes are kept apart and some
 * pairs differ in text.
 */
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Schema;

public static class BuiltInSearchFieldNames
{
    [NotNull] public const string Rank = "Rank";
    [NotNull] public const string DocId = "DocId";
    [NotNull] public const string WorkId = "WorkId";
    [NotNull] public const string Title = "Title";
    /// <summary>
    /// Author and CreatedBy are separate properties here, while BuiltInFieldNames.CreatedBy holds
    /// the text Author, so values from the two classes must not be swapped.
    /// </summary>
    [NotNull] public const string Author = "Author";
    [NotNull] public const string DisplayAuthor = "DisplayAuthor";
    [NotNull] public const string Size = "Size";
    [NotNull] public const string Path = "Path";
    [NotNull] public const string Description = "Description";
    [NotNull] public const string Write = "Write";
    [NotNull] public const string Created = "Created";
    [NotNull] public const string CreatedBy = "CreatedBy";
    /// <summary>
    /// BuiltInFieldNames.ModifiedBy holds the text Editor, while this constant holds ModifiedBy;
    /// the same member name maps to different strings in the two classes.
    /// </summary>
    [NotNull] public const string ModifiedBy = "ModifiedBy";
    [NotNull] public const string LastModifiedTime = "LastModifiedTime";
    [NotNull] public const string CollapsingStatus = "CollapsingStatus";
    [NotNull] public const string HitHighlightedSummary = "HitHighlightedSummary";
    [NotNull] public const string HitHighlightedProperties = "HitHighlightedProperties";
    /// <summary>
    /// The lowercase spelling is kept because the value must match the property name as written,
    /// and the member name follows the value.
    /// </summary>
    [NotNull] public const string contentclass = "contentclass";
    [NotNull] public const string PictureThumbnailURL = "PictureThumbnailURL";
    [NotNull] public const string ServerRedirectedURL = "ServerRedirectedURL";
    [NotNull] public const string ServerRedirectedEmbedURL = "ServerRedirectedEmbedURL";
    [NotNull] public const string ServerRedirectedPreviewURL = "ServerRedirectedPreviewURL";
    [NotNull] public const string FileExtension = "FileExtension";
    /// <summary>
    /// ContentTypeId has the same text here as in BuiltInFieldNames, but it is declared again so
    /// that search code need not depend on the list field names.
    /// </summary>
    [NotNull] public const string ContentTypeId = "ContentTypeId";
    [NotNull] public const string ParentLink = "ParentLink";
    [NotNull] public const string ViewsLifeTime = "ViewsLifeTime";
    [NotNull] public const string ViewsRecent = "ViewsRecent";
    [NotNull] public const string SectionNames = "SectionNames";
    [NotNull] public const string SectionIndexes = "SectionIndexes";
    [NotNull] public const string SiteLogo = "SiteLogo";
    [NotNull] public const string SiteDescription = "SiteDescription";
    [NotNull] public const string deeplinks = "deeplinks";
    [NotNull] public const string importance = "importance";
    /// <summary>
    /// SiteName and SiteName2 are two distinct properties, so neither can stand in for the other.
    /// </summary>
    [NotNull] public const string SiteName = "SiteName";
    [NotNull] public const string IsDocument = "IsDocument";
    [NotNull] public const string FileType = "FileType";
    [NotNull] public const string IsContainer = "IsContainer";
    [NotNull] public const string WebTemplate = "WebTemplate";
    [NotNull] public const string SecondaryFileExtension = "SecondaryFileExtension";
    [NotNull] public const string docaclmeta = "docaclmeta";
    [NotNull] public const string SPWebUrl = "SPWebUrl";
    [NotNull] public const string WebUrl = "WebUrl";
    [NotNull] public const string UniqueId = "UniqueId";
    [NotNull] public const string ProgId = "ProgId";
    [NotNull] public const string LinkingUrl = "LinkingUrl";
    [NotNull] public const string OriginalPath = "OriginalPath";
    [NotNull] public const string ResultTypeIdList = "ResultTypeIdList";
    [NotNull] public const string ResultTypeId = "ResultTypeId";
    [NotNull] public const string RenderTemplateId = "RenderTemplateId";
    [NotNull] public const string PartitionId = "PartitionId";
    [NotNull] public const string UrlZone = "UrlZone";
    [NotNull] public const string Culture = "Culture";
    [NotNull] public const string ListItemID = "ListItemID";
    [NotNull] public const string SitePath = "SitePath";
    [NotNull] public const string SiteLink = "SiteLink";
    [NotNull] public const string SPSiteUrl = "SPSiteUrl";
    [NotNull] public const string ListUrl = "ListUrl";
    [NotNull] public const string PictureURL = "PictureURL";
    [NotNull] public const string DefaultEncodingURL = "DefaultEncodingURL";
    [NotNull] public const string OriginalSourceUrl = "OriginalSourceUrl";
    [NotNull] public const string ContactPerson = "ContactPerson";
    [NotNull] public const string ContactPersonId = "ContactPersonId";
    [NotNull] public const string ContactPersonCompany = "ContactPersonCompany";
    [NotNull] public const string ContactPersonCompanyId = "ContactPersonCompanyId";
    [NotNull] public const string DocumentType = "DocumentType";
    [NotNull] public const string SiteName2 = "SiteName2";
    /// <summary>
    /// From here to the end are the Cytefen-prefixed properties, which are separate from the
    /// platform names above.
    /// </summary>
    [NotNull] public const string CytefenParentFolderElements = "CytefenParentFolderElements";
    [NotNull] public const string CytefenTaskModifiedBy = "CytefenTaskModifiedBy";
    [NotNull] public const string CytefenDocumentTitle = "CytefenDocumentTitle";
    [NotNull] public const string CytefenModifiedBy = "CytefenModifiedBy";
    [NotNull] public const string CytefenTaskTitle = "CytefenTaskTitle";
    [NotNull] public const string CytefenSiteTitle = "CytefenSiteTitle";
    [NotNull] public const string CytefenModified = "CytefenModified";
    [NotNull] public const string CytefenDueDate = "CytefenDueDate";
}
