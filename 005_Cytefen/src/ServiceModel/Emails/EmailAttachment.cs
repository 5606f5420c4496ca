using System.Collections.Generic;
using Newtonsoft.Json;

namespace Cytefen.ServiceModel.Emails
{
    /// <summary>
    /// One attachment with its name and where it was stored.
    /// </summary>
    public class EmailAttachment
    {
        public string Name { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// Reverses AttachmentsString; the JSON literal null gives null back.
        /// </summary>
        public static List<EmailAttachment> GetAttachmentsObjectFromString(string strEmailAttachments)
        {
            return JsonConvert.DeserializeObject<List<EmailAttachment>>(strEmailAttachments);
        }
    }
}
