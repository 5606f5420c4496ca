/*
 * Plain implementation of IUploadStatus with no initializers. Every collection starts null, Status
 * starts as Undefined and CreatedDateTime starts at DateTime.MinValue until a caller sets them.
 * GetLocationsAfterRenameFile, for one, fills only Status, Locations and Error and leaves
 * everything else at these defaults. Readers should therefore check a list or dictionary for null
 * before using it. Attachments holds further statuses through the interface, which lets one status
 * nest the statuses of its attachments.
 */
using System;
using System.Collections.Generic;
using Cytefen.Location;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.Connect.DataProvider.Base
{
    public class UploadStatus : IUploadStatus
    {
        public string EntryId { get; set; }
        public int CheckoutType { get; set; }
        public Dictionary<string, string> RequiredFields { get; set; }
        public List<IField> EmptyRequiredFields { get; set; }
        public List<IField> Fields { get; set; }
        public string FileName { get; set; }
        public string ServerRelativeUrl { get; set; }
        public BaseTypes.UploadStatus Status { get; set; }
        public string FullUrlToFile { get; set; }
        public string WebUrl { get; set; }
        public string FolderUrl { get; set; }
        public string FileItemGuid { get; set; }

        public Dictionary<string, string> AttachmentItems { get; set; }
        public List<IUploadStatus> Attachments { get; set; }
        public Dictionary<string, string> AttachmentDisplayNames { get; set; }
        public Dictionary<string, string> MailFrom { get; set; }
        public Dictionary<string, string> MailTime { get; set; }

        public Dictionary<string, string> RequiredFieldDataType { get; set; }
        public Dictionary<string, List<string>> ChoiceFieldValues { get; set; }
        public string LibrayItemType { get; set; }
        public string LibrayName { get; set; }
        public string ContentTypeId { get; set; }
        public string ItemId { get; set; }
        public string CreatedTime { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string Author { get; set; }
        public int FileSize { get; set; }
        public string Error { get; set; }
        public LocationObject Locations { get; set; }
        public string FilePath { get; set; }
        public IContainerLocationItem UploadItem { get; set; }
    }
}
