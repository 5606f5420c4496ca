using System.Threading.Tasks;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Outlook.VSTOAddIn;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// Fills CytefenConnectContext when the Explorer's window starts, through the 007 calls of the
    /// add-in's start: the signed-in user's e-mail, the customer from the licence response (empty when
    /// the licence gives none), and that customer's admin and user settings.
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
            }
        }
    }
}
