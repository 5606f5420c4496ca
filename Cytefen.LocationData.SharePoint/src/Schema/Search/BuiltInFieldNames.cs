/*
 * Gathers the names of built-in SharePoint search properties as string constants, so code can
 * request or read these properties without scattering literals. Every value is produced by nameof,
 * which makes each string exactly the identifier text, casing included.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Search
{
    /// <summary>
    /// Has no access modifier, so it is internal to this assembly, and it holds only constants;
    /// nothing in it needs an instance.
    /// </summary>
    class BuiltInFieldNames
    {
        #region Constant Fields
        /// <summary>
        /// nameof yields the identifier as written, so Rank equals "Rank"; renaming any constant
        /// here also changes the string it carries.
        /// </summary>
        public const string Rank = nameof(Rank);

        public const string DocId = nameof(DocId);

        public const string WorkId = nameof(WorkId);

        public const string Title = nameof(Title);

        public const string Author = nameof(Author);

        public const string DisplayAuthor = nameof(DisplayAuthor);

        public const string Size = nameof(Size);

        public const string Path = nameof(Path);

        public const string Description = nameof(Description);

        public const string Write = nameof(Write);

        public const string LastModifiedTime = nameof(LastModifiedTime);

        public const string CollapsingStatus = nameof(CollapsingStatus);

        public const string HitHighlightedSummary = nameof(HitHighlightedSummary);

        public const string HitHighlightedProperties = nameof(HitHighlightedProperties);

        /// <summary>
        /// Kept in lower case, and nameof copies that spelling, so the string is "contentclass"; a
        /// PascalCase rename would produce a different value.
        /// </summary>
        public const string contentclass = nameof(contentclass);

        public const string PictureThumbnailURL = nameof(PictureThumbnailURL);

        public const string ServerRedirectedURL = nameof(ServerRedirectedURL);

        public const string ServerRedirectedEmbedURL = nameof(ServerRedirectedEmbedURL);

        public const string ServerRedirectedPreviewURL = nameof(ServerRedirectedPreviewURL);

        public const string FileExtension = nameof(FileExtension);

        public const string ContentTypeId = nameof(ContentTypeId);

        public const string ParentLink = nameof(ParentLink);

        public const string ViewsLifeTime = nameof(ViewsLifeTime);

        public const string ViewsRecent = nameof(ViewsRecent);

        public const string SectionNames = nameof(SectionNames);

        public const string SectionIndexes = nameof(SectionIndexes);

        public const string SiteLogo = nameof(SiteLogo);

        public const string SiteDescription = nameof(SiteDescription);

        /// <summary>
        /// Like contentclass, this constant and importance keep their lower-case spelling in the
        /// resulting string.
        /// </summary>
        public const string deeplinks = nameof(deeplinks);

        public const string importance = nameof(importance);

        public const string SiteName = nameof(SiteName);

        public const string IsDocument = nameof(IsDocument);

        public const string FileType = nameof(FileType);

        public const string IsContainer = nameof(IsContainer);

        public const string WebTemplate = nameof(WebTemplate);

        public const string SecondaryFileExtension = nameof(SecondaryFileExtension);

        /// <summary>
        /// The value is the lower-case text "docaclmeta", taken unchanged from the identifier.
        /// </summary>
        public const string docaclmeta = nameof(docaclmeta);

        /// <summary>
        /// SPWebUrl and WebUrl are two separate strings; the SP prefix is part of the value, not a
        /// namespace.
        /// </summary>
        public const string SPWebUrl = nameof(SPWebUrl);

        public const string WebUrl = nameof(WebUrl);

        public const string UniqueId = nameof(UniqueId);

        public const string ProgId = nameof(ProgId);

        public const string LinkingUrl = nameof(LinkingUrl);

        public const string OriginalPath = nameof(OriginalPath);

        public const string ResultTypeIdList = nameof(ResultTypeIdList);

        public const string ResultTypeId = nameof(ResultTypeId);

        public const string RenderTemplateId = nameof(RenderTemplateId);

        public const string PartitionId = nameof(PartitionId);

        public const string UrlZone = nameof(UrlZone);

        public const string Culture = nameof(Culture);

        /// <summary>
        /// The value ends in upper-case "ID", unlike DocId, WorkId and UniqueId, because it follows
        /// the identifier letter for letter.
        /// </summary>
        public const string ListItemID = nameof(ListItemID);

        public const string SitePath = nameof(SitePath);

        public const string SiteLink = nameof(SiteLink);

        public const string SPSiteUrl = nameof(SPSiteUrl);

        public const string ListUrl = nameof(ListUrl);

        public const string PictureURL = nameof(PictureURL);

        public const string DefaultEncodingURL = nameof(DefaultEncodingURL);

        public const string OriginalSourceUrl = nameof(OriginalSourceUrl);
        #endregion
    }
}
