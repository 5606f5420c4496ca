namespace Cytefen.Connect.Outlook.VSTOAddIn.Properties
{
    /// <summary>
    /// The user's settings of the add-in, kept between Outlook sessions.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Width of the task pane when it was last resized; 0 until one was saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PreviousTaskPaneWidth
        {
            get
            {
                return (int)this["PreviousTaskPaneWidth"];
            }
            set
            {
                this["PreviousTaskPaneWidth"] = value;
            }
        }
    }
}
