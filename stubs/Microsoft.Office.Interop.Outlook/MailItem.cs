// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// a mail item that keeps what is set on it and writes itself to a file with SaveAs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public interface MailItem
    {
        string EntryID { get; }

        string MessageClass { get; set; }

        string Subject { get; set; }

        string Body { get; set; }

        string HTMLBody { get; set; }

        /// <summary>The display names of the To recipients, "; "-separated, as in Outlook.</summary>
        string To { get; }

        AddressEntry Sender { get; set; }

        string SenderName { get; }

        string SenderEmailAddress { get; }

        DateTime SentOn { get; }

        DateTime ReceivedTime { get; }

        string ConversationID { get; }

        string ConversationTopic { get; }

        string ConversationIndex { get; }

        Attachments Attachments { get; }

        Recipients Recipients { get; }

        UserProperties UserProperties { get; }

        PropertyAccessor PropertyAccessor { get; }

        void Save();

        void SaveAs(string Path, object Type = null);

        dynamic Move(MAPIFolder DestFldr);

        void Delete();
    }

    /// <summary>
    /// A mail item of the stand-in store. The host sets what Outlook would set on delivery
    /// (sender, times, message id and headers through PropertyAccessor.SetProperty) and puts the
    /// item in a folder with Move.
    /// </summary>
    public class MailItemClass : MailItem
    {
        /// <summary>Outlook's value for "no date" (e.g. SentOn of an unsent item).</summary>
        public static readonly DateTime NoDate = new DateTime(4501, 1, 1);

        private static readonly Regex SubjectPrefix = new Regex(@"^\s*((re|fw|fwd|aw|sv|vs|wg)\s*:\s*)+", RegexOptions.IgnoreCase);

        private string _conversationTopic;

        public MailItemClass(NameSpace session)
        {
            Session = session;
            EntryID = NameSpaceClass.NewEntryId();
            MessageClass = "IPM.Note";
            Attachments = new AttachmentsClass();
            Recipients = new RecipientsClass();
            UserProperties = new UserPropertiesClass(session);
            PropertyAccessor = new PropertyAccessorClass(ReadDerivedProperty);
            StartConversation(DateTime.UtcNow, Guid.NewGuid());
        }

        internal MAPIFolder Parent { get; private set; }

        public NameSpace Session { get; }

        public string EntryID { get; }

        public string MessageClass { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string HTMLBody { get; set; }

        public string To => Names(OlMailRecipientType.olTo);

        public AddressEntry Sender { get; set; }

        public string SenderName => Sender?.Name ?? string.Empty;

        public string SenderEmailAddress => Sender?.Address ?? string.Empty;

        public DateTime SentOn { get; set; } = NoDate;

        public DateTime ReceivedTime { get; set; } = NoDate;

        public string ConversationID { get; private set; }

        /// <summary>The subject without reply/forward prefixes, unless the host set another topic.</summary>
        public string ConversationTopic
        {
            get => _conversationTopic ?? SubjectPrefix.Replace(Subject ?? string.Empty, string.Empty);
            set => _conversationTopic = value;
        }

        /// <summary>Hex of Outlook's 22-byte header: reserved byte, 5 bytes of the time, 16 bytes of the conversation GUID.</summary>
        public string ConversationIndex { get; private set; }

        public Attachments Attachments { get; }

        public Recipients Recipients { get; }

        public UserProperties UserProperties { get; }

        public PropertyAccessor PropertyAccessor { get; }

        /// <summary>Makes this mail a reply in <paramref name="original"/>'s conversation (index extended by 5 bytes).</summary>
        public void JoinConversation(MailItem original)
        {
            ConversationIndex = original.ConversationIndex + DateTime.UtcNow.ToFileTimeUtc().ToString("X16").Substring(6, 10);
            ConversationID = original.ConversationID;
            _conversationTopic = original.ConversationTopic;
        }

        /// <summary>An item that is in no folder yet is saved to Drafts, as in Outlook.</summary>
        public void Save()
        {
            if (Parent == null)
            {
                Move(Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts));
            }
        }

        /// <summary>
        /// Writes the mail as an Internet message (MIME) file. The stand-in writes this format for
        /// every save type, the MSG ones included.
        /// </summary>
        public void SaveAs(string Path, object Type = null)
        {
            MimeMessageWriter.Write(this, Attachments.Cast<Attachment>(), Path);
        }

        /// <summary>Moves the item into the folder, which raises the folder's ItemAdd; returns the moved item.</summary>
        public dynamic Move(MAPIFolder DestFldr)
        {
            if (DestFldr == null)
            {
                throw new ArgumentNullException(nameof(DestFldr));
            }

            (Parent?.Items as ItemsClass)?.Remove(this);
            Parent = DestFldr;
            ((ItemsClass)DestFldr.Items).Add(this);
            return this;
        }

        /// <summary>Moves the item to Deleted Items; an item already there is removed for good, as in Outlook.</summary>
        public void Delete()
        {
            var deletedItems = Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            if (ReferenceEquals(Parent, deletedItems))
            {
                ((ItemsClass)Parent.Items).Remove(this);
                Parent = null;
                return;
            }

            Move(deletedItems);
        }

        private void StartConversation(DateTime utcTime, Guid conversation)
        {
            var time = utcTime.ToFileTimeUtc().ToString("X16").Substring(0, 10);
            var guid = string.Concat(conversation.ToByteArray().Select(b => b.ToString("X2")));
            ConversationIndex = "01" + time + guid;
            ConversationID = guid;
        }

        private string Names(OlMailRecipientType type) =>
            string.Join("; ", Recipients.Cast<Recipient>().Where(r => r.Type == (int)type).Select(r => r.Name));

        private bool ReadDerivedProperty(string key, out object value)
        {
            // PR_SENDER_SMTP_ADDRESS
            if (key == PropertyAccessorClass.Key("http://schemas.microsoft.com/mapi/proptag/0x5D02001F") && Sender != null)
            {
                value = AddressEntryClass.SmtpAddressOf(Sender);
                return value != null;
            }

            value = null;
            return false;
        }
    }
}
