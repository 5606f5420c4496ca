/*
 * Carries the metadata of one email and is wrapped by EmailLoggingData. EmailLoggingData reads its
 * recipients, sender and direction to work out target addresses and to check required fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cytefen.ServiceModel.Emails
{
    public class EmailData
    {
        /// <summary>
        /// Fixed lengths named for the header and per-email parts of a conversation index; nothing
        /// in this class applies them.
        /// </summary>
        public const int ConversationIndexHeaderLength = 22;
        public const int ConversationIndexEmailLength = 5;

        [DataMember]
        public string MailId { get; set; }

        [DataMember]
        public string EntryId { get; set; }

        [DataMember]
        public string ConversationTopic { get; set; }

        [DataMember]
        public string ConversationIndex { get; set; }

        [DataMember]
        public string ConversationIndexHeader { get; set; }

        [DataMember]
        public string ConversationIndexMail { get; set; }

        [DataMember]
        public string ConversationId { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public DateTime SentTime { get; set; }

        [DataMember]
        public DateTime ReceivedTime { get; set; }

        /// <summary>
        /// Held as one string, which EmailLoggingData splits on commas and semicolons when it works
        /// out target addresses.
        /// </summary>
        [DataMember]
        public string ToUsers { get; set; }

        [DataMember]
        public string FromUser { get; set; }

        [DataMember]
        public string FromUserCompany { get; set; }

        [DataMember]
        public string CCUsers { get; set; }

        [DataMember]
        public string BCCUsers { get; set; }

        /// <summary>
        /// Unknown makes EmailLoggingData.HasRequiredData fail and leaves its target addresses
        /// null.
        /// </summary>
        [DataMember]
        public EmailDirection EmailDirection { get; set; }

        [DataMember]
        public IReadOnlyList<string> MentionedUsers { get; set; }
    }
}
