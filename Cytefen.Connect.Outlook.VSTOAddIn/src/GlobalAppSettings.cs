namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Process-wide state of the add-in.
    /// </summary>
    public sealed class GlobalAppSettings
    {
        public static GlobalAppSettings Instance { get; } = new GlobalAppSettings();

        private GlobalAppSettings()
        {
        }

        /// <summary>
        /// Set while the conversation of the selected mail is being refreshed in the background.
        /// </summary>
        public bool RefreshConversationBGWorker { get; set; }
    }
}
