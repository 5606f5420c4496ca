// Stand-in for Redemption (namespace Redemption), written from this project's callers:
// a message opened from the Outlook stand-in's store. Like an opened MAPI message it has its own
// copy of the attachment list and user properties; Save writes them back to the stored item.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
    public interface IRDOMail
    {
        /// <summary>A MAPI property by its DASL name; null when the message does not have it.</summary>
        dynamic this[object PropTag] { get; }

        string EntryID { get; }

        string Subject { get; }

        string ConversationTopic { get; }

        string ConversationIndex { get; }

        DateTime SentOn { get; }

        DateTime ReceivedTime { get; }

        RDORecipients Recipients { get; }

        RDOAttachments Attachments { get; }

        object UserProperties { get; }

        void Save();

        void SaveAs(string Path, object Type = null);
    }

    public interface RDOMail : IRDOMail
    {
    }

    internal class RDOMailClass : RDOMail
    {
        private readonly MailItemClass _mail;
        private readonly RDOAttachmentsClass _attachments;
        private readonly RDOUserPropertiesClass _userProperties;

        internal RDOMailClass(MailItemClass mail)
        {
            _mail = mail;
            _attachments = new RDOAttachmentsClass(mail.Attachments.Cast<Microsoft.Office.Interop.Outlook.Attachment>());
            _userProperties = new RDOUserPropertiesClass((UserPropertiesClass)mail.UserProperties);
        }

        public dynamic this[object PropTag] =>
            ((PropertyAccessorClass)_mail.PropertyAccessor).TryGet((string)PropTag, out var value) ? value : null;

        public string EntryID => _mail.EntryID;

        public string Subject => _mail.Subject;

        public string ConversationTopic => _mail.ConversationTopic;

        public string ConversationIndex => _mail.ConversationIndex;

        public DateTime SentOn => _mail.SentOn;

        public DateTime ReceivedTime => _mail.ReceivedTime;

        public RDORecipients Recipients => new RDORecipientsClass(_mail.Recipients.Cast<Recipient>().ToList());

        public RDOAttachments Attachments => _attachments;

        public object UserProperties => _userProperties;

        public void Save()
        {
            var stored = (AttachmentsClass)_mail.Attachments;
            stored.Clear();
            stored.AddRange(_attachments.Items);
            _userProperties.WriteBack();
        }

        /// <summary>Writes this opened copy (with its own attachment list) in the Outlook stand-in's file format.</summary>
        public void SaveAs(string Path, object Type = null) => MimeMessageWriter.Write(_mail, _attachments.Items, Path);
    }

    public interface RDORecipients
    {
        int Count { get; }

        /// <summary>1-based.</summary>
        RDORecipient Item(object Index);
    }

    public interface RDORecipient
    {
        string SMTPAddress { get; }

        /// <summary>1 To, 2 CC, 3 BCC.</summary>
        int Type { get; }
    }

    internal class RDORecipientsClass : RDORecipients
    {
        private readonly IList<Recipient> _recipients;

        internal RDORecipientsClass(IList<Recipient> recipients)
        {
            _recipients = recipients;
        }

        public int Count => _recipients.Count;

        public RDORecipient Item(object Index) => new RDORecipientClass(_recipients[Convert.ToInt32(Index) - 1]);
    }

    internal class RDORecipientClass : RDORecipient
    {
        private readonly Recipient _recipient;

        internal RDORecipientClass(Recipient recipient)
        {
            _recipient = recipient;
        }

        public string SMTPAddress => AddressEntryClass.SmtpAddressOf(_recipient.AddressEntry);

        public int Type => _recipient.Type;
    }

    public interface RDOAttachments
    {
        int Count { get; }

        /// <summary>1-based.</summary>
        RDOAttachment Item(object Index);

        void Clear();
    }

    public interface RDOAttachment
    {
        string FileName { get; }

        /// <summary>The attachment's content.</summary>
        Stream AsStream { get; }
    }

    internal class RDOAttachmentsClass : RDOAttachments
    {
        internal RDOAttachmentsClass(IEnumerable<Microsoft.Office.Interop.Outlook.Attachment> attachments)
        {
            Items = attachments.ToList();
        }

        internal List<Microsoft.Office.Interop.Outlook.Attachment> Items { get; }

        public int Count => Items.Count;

        public RDOAttachment Item(object Index) => new RDOAttachmentClass((AttachmentClass)Items[Convert.ToInt32(Index) - 1]);

        public void Clear() => Items.Clear();
    }

    internal class RDOAttachmentClass : RDOAttachment
    {
        private readonly AttachmentClass _attachment;

        internal RDOAttachmentClass(AttachmentClass attachment)
        {
            _attachment = attachment;
        }

        public string FileName => _attachment.FileName;

        public Stream AsStream => new MemoryStream(_attachment.Content, false);
    }
}
