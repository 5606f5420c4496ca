namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// A user's notification settings (XML) as read from the settings API.
    /// </summary>
    public class NotificationConfig
    {
        /// <summary>
        /// Licence user id; 0 when nothing was read.
        /// </summary>
        public int UserId { get; set; }

        public string XmlConfiguration { get; set; }
    }
}
