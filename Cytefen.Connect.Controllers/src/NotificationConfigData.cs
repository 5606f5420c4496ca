namespace Cytefen.Connect.Controllers
{
    /// <summary>
    /// Notification settings as the settings API's api/Notifications calls send and return them:
    /// keyed by the licence user id and the formatted customer id. (The e-mail tracking API's
    /// Cytefen.ServiceModel.Emails.NotificationConfigData is keyed by the mail address instead.)
    /// </summary>
    public class NotificationConfigData
    {
        public int UserId { get; set; }

        public string CustomerId { get; set; }

        public string XmlConfiguration { get; set; }
    }
}
