using JetBrains.Annotations;
using System;

namespace Cytefen.Model.Information
{
	/// <summary>
	/// Defines a list on a SharePoint web
	/// </summary>
	[PublicAPI]
	public interface IListInformation
	{

		/// <summary>
		/// Gets a value that specifies whether list item content types can be managed.
		/// </summary>
		bool AllowContentTypes { get; }

		/// <summary>
		/// Gets the list server template identifier from which the list (2) was created.
		/// </summary>
		int BaseTemplate { get; }

		/// <summary>
		/// Gets a value that specifies the base type of the list.
		/// </summary>
		int BaseType { get; }

		/// <summary>
		/// Gets a value that specifies whether the list supports content types.
		/// </summary>
		bool ContentTypesEnabled { get; }

		/// <summary>
		/// Gets a value that specifies whether the search engines are allowed to index the contents of this list and the list items it contains.
		/// </summary>
		bool CrawlNonDefaultViews { get; }

		/// <summary>
		/// Gets the date and time, in Coordinated Universal Time (UTC), that the list was created.
		/// </summary>
		DateTime Created { get; }

		/// <summary>
		/// Gets the current change token for the list.
		/// </summary>
		string CurrentChangeToken { get; }

		/// <summary>
		/// Gets the identifier of the default content approval workflow for files added to the list.
		/// </summary>
		Guid DefaultContentApprovalWorkflowId { get; }

		/// <summary>
		/// Gets a value that specifies whether files in the list open using Form page in the browser.
		/// </summary>
		bool DefaultItemOpenUseListSetting { get; }

		/// <summary>
		/// Gets the description that is displayed on the Create page.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets a value that indicates the reading order of the list's data.
		/// </summary>
		string Direction { get; }

		/// <summary>
		/// Gets a value that specifies whether a spreadsheet view can be used on the list.
		/// </summary>
		bool DisableGridEditing { get; }

		/// <summary>
		/// Gets the relative URL of the form template to use for this list.
		/// </summary>
		string DocumentTemplateUrl { get; }

		/// <summary>
		/// Gets a value that specifies which users can see draft versions.
		/// </summary>
		int DraftVersionVisibility { get; }

		/// <summary>
		/// Gets a value that specifies whether attachments can be added to list items.
		/// </summary>
		bool EnableAttachments { get; }

		/// <summary>
		/// Gets a value that specifies whether the New Folder command appears on the Documents tab of the ribbon.
		/// </summary>
		bool EnableFolderCreation { get; }

		/// <summary>
		/// Gets a value that specifies whether minor file versions are enabled for this list.
		/// </summary>
		bool EnableMinorVersions { get; }

		/// <summary>
		/// Gets a value that specifies whether content approval is enabled.
		/// </summary>
		bool EnableModeration { get; }

		/// <summary>
		/// Gets a value indicating whether sign-off is enabled.
		/// </summary>
		bool EnableRequestSignOff { get; }

		/// <summary>
		/// Gets a value that specifies whether list item versioning is enabled for the list.
		/// </summary>
		bool EnableVersioning { get; }

		/// <summary>
		/// Gets the type name of the list. Built-in lists return "GenericList", and "DocumentLibrary" for document libraries.
		/// </summary>
		string EntityTypeName { get; }

		/// <summary>
		/// Gets a value that specifies whether the list is exempt from the policy to block download of non-viewable file types.
		/// </summary>
		bool ExemptFromBlockDownloadOfNonViewableFiles { get; }

		/// <summary>
		/// Gets a value that specifies whether anti-virus scanning is enabled on this list.
		/// </summary>
		bool FileSavePostProcessingEnabled { get; }

		/// <summary>
		/// Gets a value that specifies whether check out is required for files in the list.
		/// </summary>
		bool ForceCheckout { get; }

		/// <summary>
		/// Gets a value that specifies whether the list uses an external data source.
		/// </summary>
		bool HasExternalDataSource { get; }

		/// <summary>
		/// Gets a value that specifies whether the list is hidden.
		/// </summary>
		bool Hidden { get; }

		/// <summary>
		/// Gets the list identifier.
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// Gets the relative URL and file name of an image that represents this list type. 
		/// It can be used to dynamically generate a different URL to a 16x16 image that represents this list type.
		/// </summary>
		string ImagePath { get; }

		/// <summary>
		/// Gets the absolute URL of an image that represents this list type.
		/// </summary>
		string ImageUrl { get; }

		/// <summary>
		/// Gets a value that indicates whether Information Rights Management (IRM) is enabled.
		/// </summary>
		bool IrmEnabled { get; }

		/// <summary>
		/// Gets a value that indicates whether the IRM archive action has been enabled for the list. Default value is false.
		/// </summary>
		bool IrmExpire { get; }

		/// <summary>
		/// Gets a value that indicates whether the IRM reject action has been enabled for the list.
		/// </summary>
		bool IrmReject { get; }

		/// <summary>
		/// Gets a value that indicates whether the client application considers the list to be an application list.
		/// </summary>
		bool IsApplicationList { get; }

		/// <summary>
		/// Gets a value that specifies whether the list is a catalog.
		/// </summary>
		bool IsCatalog { get; }

		/// <summary>
		/// Gets a value that specifies whether the list is private.
		/// </summary>
		bool IsPrivate { get; }

		/// <summary>
		/// Gets the approximate size of the list.
		/// </summary>
		int ItemCount { get; }

		/// <summary>
		/// Gets a value that specifies the date and time, in Coordinated Universal Time (UTC), that the last item was deleted from the list.
		/// </summary>
		DateTime LastItemDeletedDate { get; }

		/// <summary>
		/// Gets a value that specifies the date and time, in Coordinated Universal Time (UTC), that an item in the list was last modified.
		/// </summary>
		DateTime LastItemModifiedDate { get; }

		/// <summary>
		/// Gets the date and time, in Coordinated Universal Time (UTC), that a user last changed the value of a list item.
		/// </summary>
		DateTime LastItemUserModifiedDate { get; }

		/// <summary>
		/// Gets how the user has chosen to view list items in the list.
		/// </summary>
		int ListExperienceOptions { get; }

		/// <summary>
		/// Gets a value that indicates the entity's full name of the list item.
		/// </summary>
		string ListItemEntityTypeFullName { get; }

		/// <summary>
		/// Gets the number of major versions to keep when versioning is enabled.
		/// </summary>
		int MajorVersionLimit { get; }

		/// <summary>
		/// Gets the maximum number of major versions that are stored.
		/// </summary>
		int MajorWithMinorVersionsLimit { get; }

		/// <summary>
		/// Gets a value that indicates whether this list is DataList list or not.
		/// </summary>
		bool MultipleDataList { get; }

		/// <summary>
		/// Gets a Boolean value that indicates whether the search engines are allowed to index the contents of the list.
		/// </summary>
		bool NoCrawl { get; }

		/// <summary>
		/// Gets the web-relative path to the list parent web.
		/// </summary>
		string ParentWebPath { get; }

		/// <summary>
		/// Gets the URL of the parent Web.
		/// </summary>
		string ParentWebUrl { get; }

		/// <summary>
		/// Gets a Boolean value that indicates whether earlier versions of script parsers are disabled.
		/// </summary>
		bool ParserDisabled { get; }

		/// <summary>
		/// Gets a value that specifies whether a list host type can create folders.
		/// </summary>
		bool ServerTemplateCanCreateFolders { get; }

		/// <summary>
		/// Gets the identifier of the feature that created this list.
		/// </summary>
		Guid TemplateFeatureId { get; }

		/// <summary>
		/// Gets the name displayed in the user interface (UI).
		/// </summary>
		string Title { get; }

		/// <summary>
		/// Gets information for the root folder.
		/// </summary>
		IFolderInformation RootFolder { get; }

	}

}
