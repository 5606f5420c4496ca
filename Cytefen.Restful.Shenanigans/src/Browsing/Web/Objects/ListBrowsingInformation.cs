/*
 * Wraps a parsed list record for browsing output. Most list properties are passed through
 * unchanged, while folder counts are added and server-relative image and folder paths are turned
 * into absolute URLs. The constructor captures three things: the list, its root folder when that
 * folder is a FolderInformation, and the scheme-plus-authority prefix of the list's REST URL.
 * Every computed property reads from these fields, and none of them changes afterwards.
 * ListQueryOperation builds one instance per entry returned by the lists endpoint.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Objects
{
    public class ListBrowsingInformation
    {
        /// <summary>
        /// Source for every pass-through property; a null list makes the constructor throw when it
        /// reads RootFolder.
        /// </summary>
        private readonly ListInformation _listInformation;
        private readonly string _rootUrl;
        /// <summary>
        /// Null when the list has no root folder or its root folder is some other IFolder
        /// implementation; ItemCount and FolderCount are then both null.
        /// </summary>
        private readonly FolderInformation _folderInformation;

        public ListBrowsingInformation(ListInformation listInformation)
        {
            _listInformation = listInformation;
            _folderInformation = _listInformation.RootFolder as FolderInformation;
            _rootUrl = new Uri(_listInformation.ObjectRestUrl).GetLeftPart(UriPartial.Authority);
        }

        //adding extra properties to pad out folder information
        public int? ItemCount
        {
            get
            {
                // Null when the folder or its properties are missing. With a folder count of 12
                // and a FolderCount of 3 the result is 9; if either count is null the result is
                // null.
                var totalItemCount = _folderInformation?.Properties?.FolderItemCount;
                var folderCount = FolderCount;

                if (totalItemCount == null) return null;
                if (totalItemCount != null && folderCount != null)
                    return totalItemCount - folderCount;

                return null;
            }
        }

        /// <summary>
        /// Read straight from the root folder's properties and also subtracted inside ItemCount.
        /// </summary>
        public int? FolderCount => _folderInformation?.Properties?.FolderSubFolderItemCount;

        #region SPList Wrapper

        public bool AllowContentTypes => _listInformation.AllowContentTypes;
        public int BaseTemplate => _listInformation.BaseTemplate;
        public int BaseType => _listInformation.BaseType;

        public bool ContentTypesEnabled => _listInformation.ContentTypesEnabled;
        public bool CrawlNonDefaultViews => _listInformation.CrawlNonDefaultViews;

        public DateTime Created => _listInformation.Created;
        public string CurrentChangeToken => _listInformation.CurrentChangeToken;

        public Guid DefaultContentApprovalWorkflowId => _listInformation.DefaultContentApprovalWorkflowId;
        public bool DefaultItemOpenUseListSetting => _listInformation.DefaultItemOpenUseListSetting;

        public string Description => _listInformation.Description;

        public string Direction => _listInformation.Direction;

        public bool DisableGridEditing => _listInformation.DisableGridEditing;

        public string DocumentTemplateUrl => _listInformation.DocumentTemplateUrl;

        public int DraftVersionVisibility => _listInformation.DraftVersionVisibility;

        public bool EnableAttachments => _listInformation.EnableAttachments;

        public bool EnableFolderCreation => _listInformation.EnableFolderCreation;
        public bool EnableMinorVersions => _listInformation.EnableMinorVersions;

        public bool EnableModeration => _listInformation.EnableModeration;

        public bool EnableRequestSignOff => _listInformation.EnableRequestSignOff;
        public bool EnableVersioning => _listInformation.EnableVersioning;

        public string EntityTypeName => _listInformation.EntityTypeName;

        public bool ExemptFromBlockDownloadOfNonViewableFiles => _listInformation.ExemptFromBlockDownloadOfNonViewableFiles;

        public bool FileSavePostProcessingEnabled => _listInformation.FileSavePostProcessingEnabled;

        public bool ForceCheckout => _listInformation.ForceCheckout;
        public bool HasExternalDataSource => _listInformation.HasExternalDataSource;
        public bool Hidden => _listInformation.Hidden;
        public Guid Id => _listInformation.Id;
        public string ImagePath => string.IsNullOrWhiteSpace(_listInformation.ImagePath) ? null : _rootUrl + _listInformation.ImagePath;
        public string ImageUrl => string.IsNullOrWhiteSpace(_listInformation.ImageUrl) ? null : _rootUrl + _listInformation.ImageUrl;
        public bool IrmEnabled => _listInformation.IrmEnabled;
        public bool IrmExpire => _listInformation.IrmExpire;
        public bool IrmReject => _listInformation.IrmReject;
        public bool IsApplicationList => _listInformation.IsApplicationList;
        public bool IsCatalog => _listInformation.IsCatalog;
        public bool IsPrivate => _listInformation.IsPrivate;

        /// <summary>
        /// The list's own item count, kept apart from ItemCount, which is computed from the root
        /// folder minus its subfolders.
        /// </summary>
        public int ListTotalItemCount => _listInformation.ItemCount;

        public DateTime LastItemDeletedDate => _listInformation.LastItemDeletedDate;

        public DateTime LastItemModifiedDate => _listInformation.LastItemModifiedDate;

        public DateTime LastItemUserModifiedDate => _listInformation.LastItemUserModifiedDate;

        public int ListExperienceOptions => _listInformation.ListExperienceOptions;

        public string ListItemEntityTypeFullName => _listInformation.ListItemEntityTypeFullName;

        public int MajorVersionLimit => _listInformation.MajorVersionLimit;

        public int MajorWithMinorVersionsLimit => _listInformation.MajorWithMinorVersionsLimit;

        public bool MultipleDataList => _listInformation.MultipleDataList;

        public bool NoCrawl => _listInformation.NoCrawl;

        public string ParentWebPath => _listInformation.ParentWebPath;

        public string ParentWebUrl => _listInformation.ParentWebUrl;

        public bool ParserDisabled => _listInformation.ParserDisabled;

        public bool ServerTemplateCanCreateFolders => _listInformation.ServerTemplateCanCreateFolders;

        public Guid TemplateFeatureId => _listInformation.TemplateFeatureId;

        public string Title => _listInformation.Title;

        public IFolder RootFolder => _listInformation.RootFolder;

        /// <summary>
        /// Same prefixing as ImagePath, applied to the root folder's server-relative URL; null when
        /// there is no root folder or its URL is blank.
        /// </summary>
        public string Path => string.IsNullOrWhiteSpace(RootFolder?.ServerRelativeUrl) ? null : _rootUrl + RootFolder.ServerRelativeUrl;
#endregion
    }
 }
