using System.Collections.Generic;
using System.IO;
using Cytefen.Connect.ClientInterfaces;
using Newtonsoft.Json;

namespace Cytefen.ServiceModel.Emails
{
    /// <summary>
    /// One attachment with its name and where it was stored.
    /// </summary>
    public class EmailAttachment : IEmailAttachment
    {
        public EmailAttachment()
        {
        }

        /// <summary>
        /// An attachment read from the mail client, with its content.
        /// </summary>
        public EmailAttachment(string filename, Stream fileStream)
        {
            Name = filename;
            FileStream = fileStream;
        }

        public string Name { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// The attachment's name under the mail parser's name for it.
        /// </summary>
        [JsonIgnore]
        public string Filename { get => Name; set => Name = value; }

        [JsonIgnore]
        public Stream FileStream { get; set; }

        /// <summary>
        /// Reverses AttachmentsString; the JSON literal null gives null back.
        /// </summary>
        public static List<EmailAttachment> GetAttachmentsObjectFromString(string strEmailAttachments)
        {
            return JsonConvert.DeserializeObject<List<EmailAttachment>>(strEmailAttachments);
        }
    }
}
