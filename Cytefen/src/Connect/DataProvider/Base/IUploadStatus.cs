/*
 * Describes the result of an upload or a location lookup. It holds an outcome in Status with text
 * in Error, the item's URLs and identifiers, library and content-type details, field lists and
 * dictionaries for required metadata, and author, time and size values. Attachments nests statuses
 * of the same type, so the structure can be walked recursively. Locations holds the head of a
 * web-to-folder chain, such as the one SpLocationParser builds, followed step by step through
 * SubLocation.
 */
using System;
using System.Collections.Generic;
using Cytefen.Location;
using Cytefen.LocationData.Abstraction.Location;


namespace Cytefen.Connect.DataProvider.Base
{
    public interface IUploadStatus
    {
        string EntryId { get; set; }

        int CheckoutType { get; set; }
        Dictionary<string, string> RequiredFields { get; set; }

        List<IField> EmptyRequiredFields { get; set; }

        List<IField> Fields { get; set; }

        string FileName { get; set; }

        string ServerRelativeUrl { get; set; }

        BaseTypes.UploadStatus Status { get; set; }

        string FullUrlToFile { get; set; }
        string WebUrl { get; set; }
        string FolderUrl { get; set; }
        string FileItemGuid { get; set; }
        Dictionary<string, string> RequiredFieldDataType { get; set; }
        Dictionary<string, List<string>> ChoiceFieldValues { get; set; }
        string LibrayItemType { get; set; }
        string LibrayName { get; set; }
        string ContentTypeId { get; set; }
        string ItemId { get; set; }
        string Error { get; set; }
        LocationObject Locations { get; set; }
        string CreatedTime { get; set; }
        DateTime CreatedDateTime { get; set; }
        string Author { get; set; }
        int FileSize { get; set; }
        string FilePath { get; set; }
        List<IUploadStatus> Attachments { get; set; }

        Dictionary<string, string> AttachmentItems { get; set; }
        Dictionary<string, string> AttachmentDisplayNames { get; set; }
        Dictionary<string, string> MailFrom { get; set; }
        Dictionary<string, string> MailTime { get; set; }
        IContainerLocationItem UploadItem { get; set; }
    }
}
