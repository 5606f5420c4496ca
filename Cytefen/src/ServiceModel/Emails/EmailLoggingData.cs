/*
 * Records one logged email: its EmailData plus who logged it, where, when, and which attachments
 * went with it. The direction decides who the other party is. TargetUsersEmail, TargetUsersCompany
 * and LogUserCompany are worked out from the stored strings on every read. HasRequiredData uses
 * them to decide whether the record is complete. GetValues flattens stored and derived values into
 * one name-to-value dictionary.
 */
using Cytefen.Logging.BaseInterfaces;
using Cytefen.Location;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Cytefen.ServiceModel.Emails
{
    [DataContract]
    public class EmailLoggingData : IVerifiable, IDataTransporter
    {
        [DataMember]
        public EmailData EmailData { get; set; } = new EmailData();
        [DataMember]
        public string MailLogId { get; set; }
        [DataMember]
        public DateTime LogTime { get; set; }
        [DataMember]
        public string LogLocation { get; set; }
        [DataMember]
        public string LogUserEmail { get; set; }
        [DataMember]
        public string LogUserName { get; set; }
        [DataMember]
        public string LocationReferences { get; set; }
        [DataMember]
        public string SyncStatus { get; set; }
        [DataMember]
        public LocationObject Location { get; set; }
        [DataMember]
        public List<EmailAttachment> Attachments { get; set; }

        /// <summary>
        /// JSON of Attachments, holding only Name and Url because the other members are JsonIgnore.
        /// A null list gives "null". It has no DataMember, so contract serialization skips it.
        /// </summary>
        public string AttachmentsString
        {
            get
            {
                return JsonConvert.SerializeObject(Attachments);
            }
        }

        [DataMember]
        public string Icon { get; set; }


        /// <summary>
        /// Checks the fields in order and returns false at the first missing value. An Unknown
        /// direction fails before the target checks, which would otherwise see null.
        /// </summary>
        public bool HasRequiredData()
        {
            if (string.IsNullOrWhiteSpace(EmailData.MailId))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(EmailData.ToUsers))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(EmailData.FromUser))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(LogUserEmail))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(LogUserName))
            {
                return false;
            }
            if (EmailData.EmailDirection == EmailDirection.Unknown)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(TargetUsersEmail))
            {
                return false;
            }
            // TargetUsersCompany is never null, so this fails only when no target address has an
            // '@' after its first character, for example a target of "helpdesk".
            if (TargetUsersCompany?.Length == 0)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(LogUserCompany))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Incoming mail targets the sender and outgoing mail targets the To list. CC and BCC never
        /// count, and Unknown yields null.
        /// </summary>
        public string TargetUsersEmail
        {
            get
            {
                string targetEmails = null;
                switch (EmailData.EmailDirection)
                {
                    case EmailDirection.Incoming:
                        targetEmails = EmailData.FromUser;
                        break;
                    case EmailDirection.Outgoing:
                        targetEmails = EmailData.ToUsers;
                        break;
                    case EmailDirection.Unknown:
                        break;
                }

                if (targetEmails == null)
                {
                    return null;
                }

                // Sorting makes the result independent of recipient order, so "b@x; a@y" (as the
                // mail parser lists recipients) and "a@y,b@x" both give "a@y,b@x".
                return targetEmails
                    .Split(new[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(em => em.Trim())
                    .ToList()
                    .OrderBy(em => em)
                    .Aggregate("", (current, agg) => current + agg + ",")
                    .TrimEnd(',');
            }
        }

        public string[] TargetUsersCompany
        {
            get
            {
                var targetEmails = TargetUsersEmail;

                // ForAll runs on several threads, so the set must be concurrent. Sorting at the
                // end keeps the output order fixed no matter which thread added an entry first.
                ConcurrentDictionary<string, string> hosts = new ConcurrentDictionary<string, string>();
                targetEmails?.Split(new[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries).AsParallel().ForAll(add =>
                {
                    var indexOf = add.IndexOf("@", StringComparison.Ordinal);
                    if (indexOf > 0 && indexOf < add.Length)
                    {
                        var host = add.Substring(indexOf + 1);
                        hosts.TryAdd(host, host);
                    }
                });
                return hosts.Select(h => h.Key).OrderBy(h => h).ToArray();
            }
        }

        public string LogUserCompany
        {
            get
            {
                if (string.IsNullOrWhiteSpace(LogUserEmail))
                {
                    return null;
                }

                var indexOf = LogUserEmail.IndexOf("@", StringComparison.Ordinal);
                if (indexOf > 0 && indexOf < LogUserEmail.Length)
                {
                    return LogUserEmail.Substring(indexOf + 1);
                }
                return LogUserEmail;
            }
        }

        public string LogLocationBase
        {
            get
            {
                if (string.IsNullOrWhiteSpace(LogLocation))
                {
                    return null;
                }

                var indexOf = LogLocation.LastIndexOf("/", StringComparison.Ordinal);
                if (indexOf > 0 && indexOf < LogLocation.Length)
                {
                    return LogLocation.Substring(0, indexOf);
                }

                return null;
            }
        }

        public string GetUrl()
        {
            return LogLocation;
        }


        /// <summary>
        /// Builds a new dictionary on each call and computes the derived values at that moment.
        /// Location becomes JSON text or null, while TargetUsersCompany and MentionedUsers are
        /// stored as an array and a list, not as text.
        /// </summary>
        public IReadOnlyDictionary<string, object> GetValues()
        {
            return new Dictionary<string, object>()
            {
                {"MailLogId", MailLogId},
                {"MailId", EmailData.MailId},
                {"ConversationTopic", EmailData.ConversationTopic},
                {"ConversationIndex", EmailData.ConversationIndex},
                {"ConversationIndexHeader", EmailData.ConversationIndexHeader},
                {"ConversationIndexMail", EmailData.ConversationIndexMail},
                {"Subject", EmailData.Subject},
                {"SentTime", EmailData.SentTime},
                {"LogTime", LogTime},
                {"LogLocation", LogLocation},
                {"LogLocationBase", LogLocationBase},
                {"LogUserEmail", LogUserEmail},
                {"LogUserName", LogUserName},
                {"ToUsers", EmailData.ToUsers},
                {"FromUser", EmailData.FromUser},
                {"FromUserCompany", EmailData.FromUserCompany},
                {"CCUsers", EmailData.CCUsers},
                {"BCCUsers", EmailData.BCCUsers},
                {"TargetUsersEmail", TargetUsersEmail},
                {"LogUserCompany", LogUserCompany},
                {"TargetUsersCompany", TargetUsersCompany},
                {"Location", Location?.SerializeToJson()},
                {"MentionedUsers", EmailData.MentionedUsers}
            };
        }
    }
}
