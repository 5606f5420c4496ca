/*
 * Creates an AttachmentFileInformation from an existing FileInformation by assigning each listed
 * property of the source onto the new instance, one at a time.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.File;

namespace Cytefen.Restful.Shenanigans.Information.Attachment
{
    public class AttachmentFileInformation : FileInformation
    {
        /// <summary>
        /// Only the properties assigned below carry over. A property added to FileInformation must
        /// also be copied here; otherwise it keeps its default value on the new object.
        /// </summary>
        public AttachmentFileInformation(FileInformation fileInformation)
        {
            // Checked before any assignment, so a null source never yields a half-filled object.
            if (fileInformation == null)
                throw new ArgumentNullException(nameof(fileInformation));

            ObjectRestUrl = fileInformation.ObjectRestUrl;
            CheckInComment = fileInformation.CheckInComment;
            CheckOutType = fileInformation.CheckOutType;
            ContentTag = fileInformation.ContentTag;
            CustomizedPageStatus = fileInformation.CustomizedPageStatus;
            ETag = fileInformation.ETag;
            Exists = fileInformation.Exists;
            IrmEnabled = fileInformation.IrmEnabled;
            Length = fileInformation.Length;
            Level = fileInformation.Level;
            LinkingUri = fileInformation.LinkingUri;
            LinkingUrl = fileInformation.LinkingUrl;
            MajorVersion = fileInformation.MajorVersion;
            MinorVersion = fileInformation.MinorVersion;
            Name = fileInformation.Name;
            ServerRelativeUrl = fileInformation.ServerRelativeUrl;
            TimeCreated = fileInformation.TimeCreated;
            TimeLastModified = fileInformation.TimeLastModified;
            Title = fileInformation.Title;
            UIVersion = fileInformation.UIVersion;
            UIVersionLabel = fileInformation.UIVersionLabel;
            UniqueId = fileInformation.UniqueId;
        }
    }
}
