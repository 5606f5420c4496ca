/*
 * A user's stored notification configuration, with the Timestamp and ETag returned alongside it.
 */
using System;

namespace Cytefen.ServiceModel.Emails
{
    public class NotificationConfigResult
    {
        public string UserId { get; set; }
        public string XmlConfiguraion { get; set; }
        public DateTime Timestamp { get; set; }
        public string ETag { get; set; }

    }
}
