using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Outlook.VSTOAddIn;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// Fills CytefenConnectContext when the Explorer's window starts, through the 007 calls of the
    /// add-in's start: the signed-in user's e-mail, the customer from the licence response (empty when
    /// the licence gives none), and that customer's admin and user settings with the values the screen
    /// reads from them.
    /// </summary>
    public static class ExplorerContextLoader
    {
        public static async Task LoadAsync()
        {
            var context = CytefenConnectContext.Instance;
            context.UserEmailId = await CytefenConnectHttpClientsProvider.Instance.GetLoggedInUserEmail().ConfigureAwait(false);

            var license = await LicenseController.Instance.GetLicenseAsync(false).ConfigureAwait(false);
            context.CustomerId = Tools.GetClientId(license?.CustomerId ?? 0);
            context.ConnectedCompanyId = license?.CustomerId ?? 0;

            // As the add-in's settings load: no customer, no settings.
            if (!string.IsNullOrEmpty(context.CustomerId))
            {
                var user = SettingsController.GetUserDetails(context.UserEmailId);
                CytefenConnectSettings.Instance.AdminsettingsXml = (await SettingsController.Instance.GetAdminSettingsAsync(context.CustomerId).ConfigureAwait(false)).SettingXml;
                CytefenConnectSettings.Instance.UsersettingsXml = (await SettingsController.Instance.GetUserSettingsAsync(context.CustomerId, user.UserId).ConfigureAwait(false)).SettingXml;

                // The values the Explorer reads, as the add-in's settings load takes them (OverweightSettingsLoader):
                // the drag limit from the admin settings (10 when missing), the retry values from the user's
                // settings, or the admin's in admin mode.
                var adminSettings = XDocument.Parse(CytefenConnectSettings.Instance.AdminsettingsXml).Element("Settings");
                var settings = context.IsAdminModeEnabled ? adminSettings : XDocument.Parse(CytefenConnectSettings.Instance.UsersettingsXml).Element("Settings");
                CytefenConnectSettings.Instance.DragFileCount = int.TryParse(adminSettings?.Element("DragFileCount")?.Attribute("Value")?.Value, out var dragFileCount) ? dragFileCount : 10;
                CytefenConnectSettings.Instance.SettingContactFolderRetryCounter = Convert.ToInt32(settings?.Element("ContactFolderRetryCounter")?.Attribute("Value")?.Value.Replace("\"", string.Empty));
                CytefenConnectSettings.Instance.SettingContactFolderRetryTimeOut = Convert.ToInt32(settings?.Element("ContactFolderRetryTimeOut")?.Attribute("Value")?.Value.Replace("\"", string.Empty));
            }
        }
    }
}
