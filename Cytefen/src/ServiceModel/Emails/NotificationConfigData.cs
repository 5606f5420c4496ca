/*
 * Pairs a user id with that user's notification configuration held as XML text.
 */
namespace Cytefen.ServiceModel.Emails
{
    public class NotificationConfigData
    {
        public string UserId { get; set; }
        public string XmlConfiguration { get; set; }
    }
}
