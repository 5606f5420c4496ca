/*
 * Describes a SharePoint list as read-only properties. They cover its template and base type,
 * content type and versioning settings, moderation, attachments and folder creation, rights
 * management flags, the item count and change dates, and its parent web. Files and folders inside
 * the list are reached through RootFolder, which exposes the IFolder members.
 */
using System;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model
{
    [PublicAPI]
    public interface ISharePointList
    {
        bool AllowContentTypes { get; }

        int BaseTemplate { get; }
        /// <summary>
        /// BaseType is a raw int here, while IMinimalListInformation types it with the ListBaseType
        /// enum, where 0 is a generic list and 1 a document library.
        /// </summary>
        int BaseType { get; }

        bool ContentTypesEnabled { get; }

        bool CrawlNonDefaultViews { get; }

        DateTime Created { get; }

        string CurrentChangeToken { get; }

        Guid DefaultContentApprovalWorkflowId { get; }

        bool DefaultItemOpenUseListSetting { get; }

        string Description { get; }
        string Direction { get; }

        bool DisableGridEditing { get; }

        string DocumentTemplateUrl { get; }

        int DraftVersionVisibility { get; }

        bool EnableAttachments { get; }

        bool EnableFolderCreation { get; }

        bool EnableMinorVersions { get; }

        bool EnableModeration { get; }

        bool EnableRequestSignOff { get; }

        bool EnableVersioning { get; }

        string EntityTypeName { get; }

        bool ExemptFromBlockDownloadOfNonViewableFiles { get; }

        bool FileSavePostProcessingEnabled { get; }

        bool ForceCheckout { get; }

        bool HasExternalDataSource { get; }

        bool Hidden { get; }
        Guid Id { get; }

        string ImagePath { get; }

        string ImageUrl { get; }
        bool IrmEnabled { get; }
        bool IrmExpire { get; }
        bool IrmReject { get; }

        bool IsApplicationList { get; }

        bool IsCatalog { get; }
        bool IsPrivate { get; }

        int ItemCount { get; }

        /// <summary>
        /// The three last-change dates are kept apart: one for item deletion, one for any
        /// modification, and one for modification by a user.
        /// </summary>
        DateTime LastItemDeletedDate { get; }

        DateTime LastItemModifiedDate { get; }

        DateTime LastItemUserModifiedDate { get; }

        int ListExperienceOptions { get; }
        string ListItemEntityTypeFullName { get; }
        int MajorVersionLimit { get; }
        int MajorWithMinorVersionsLimit { get; }
        bool MultipleDataList { get; }
        bool NoCrawl { get; }
        string ParentWebPath { get; }
        string ParentWebUrl { get; }
        bool ParserDisabled { get; }

        bool ServerTemplateCanCreateFolders { get; }

        Guid TemplateFeatureId { get; }
        string Title { get; }

        /// <summary>
        /// The root folder comes back as an IFolder, so its item count, welcome page and
        /// server-relative URL are read from there.
        /// </summary>
        IFolder RootFolder { get; }
    }
}
