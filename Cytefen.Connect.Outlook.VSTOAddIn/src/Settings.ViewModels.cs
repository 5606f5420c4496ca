using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.CompanyLinks;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The settings rows and the tool tip the pane reads from the settings view (CytefenAdxOlForm.cs):
    /// the company-links row, the quick-access row built with the admin settings, and the settings button's tool tip.
    /// </summary>
    public partial class Settings
    {
        public CompanyLinksSettingsObject CompanyLinksSettingsObject { get; } = new CompanyLinksSettingsObject();

        public QuickAccessSettingsObject QuckAccessSettingsObject { get; private set; }

        public SettingsToolTipViewModel SettingsToolTipViewModel { get; } = new SettingsToolTipViewModel();
    }
}
