/*
 * Reads and writes the current user's notification configuration through the settings API. Both
 * methods build a request from values in CytefenConnectContext and send it with
 * HttpResponseUtilities under the Settings API name. They convert the JSON with Json.NET. Neither
 * method lets an exception escape: on failure they return an empty config or false. GetClientId
 * formats a numeric customer id into the prefixed id that the save call sends.
 */
using Cytefen.Connect.ViewModel;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Threading.Tasks;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;

namespace Cytefen.Connect.Controllers
{
    public class NotificationsController
    {
        public static NotificationsController Instance { get; } = new NotificationsController();
        private readonly string _settingsServiceBaseUrl = ConfigurationManager.AppSettings["SettingsServiceBaseAddress"];
        public string SettingsServiceBaseUrl => _settingsServiceBaseUrl.EndsWith("/") ? _settingsServiceBaseUrl.TrimEnd('/') : _settingsServiceBaseUrl;
        private NotificationsController()
        {

        }

        public async Task<NotificationConfig> GetNotificationConfigAsync()
        {
            NotificationConfig notificationConfigData = new NotificationConfig();
            NotificationConfigData notificationConfig = new NotificationConfigData();
            try
            {

                // The path segments are user id, connected company id and e-mail, in that order,
                // joined without encoding.
                string requestUrl = @"api/Notifications/" +
                    CytefenConnectContext.Instance.UserId.ToString() + "/" + CytefenConnectContext.Instance.ConnectedCompanyId.ToString() + "/" + CytefenConnectContext.Instance.UserEmailId;
                var responseResult = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.Settings, requestUrl, CytefenConnectContext.Instance.ConnectedCompanyId).GetResponseAsStringAsync();
                if (!string.IsNullOrEmpty(responseResult))
                {
                    notificationConfig = JsonConvert.DeserializeObject<NotificationConfigData>(responseResult);
                }

                // Deserializing the text "null" yields null, so this guard keeps the empty default
                // result in that case.
                if (notificationConfig != null)
                {
                    notificationConfigData.UserId = notificationConfig.UserId;
                    notificationConfigData.XmlConfiguration = notificationConfig.XmlConfiguration;
                }
            }
            catch (Exception)
            {
            }
            // Any failure, including a network or JSON error, still returns the default config
            // object and never null.
            return notificationConfigData;
        }

        public async Task<bool> SaveNotificationConfigAsync(string xmlContent, int customerId)
        {
            NotificationConfigData notificationConfig = new NotificationConfigData();
            bool blSuccess = false;

            try
            {
                notificationConfig.UserId = CytefenConnectContext.Instance.UserId;
                notificationConfig.CustomerId = GetClientId(customerId);
                notificationConfig.XmlConfiguration = xmlContent;
                string bodyContent = JsonConvert.SerializeObject(notificationConfig);
                var response = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.Settings, "api/Notifications/SaveNotificationConfig", customerId)
                    .PostResponseAsync(bodyContent);
                // Success is reported only for a successful status code. The body is read and then
                // discarded.
                if (response != null && response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    blSuccess = true;
                }
            }
            catch (Exception)
            {
            }

            return blSuccess;
        }

        internal static string GetClientId(int clientId)
        {
            string Id = string.Empty;

            if (clientId > 0)
            {
                const int digitCount = 7;
                // Pads the id to seven digits, so 42 becomes "0000042" and the result is
                // "I0000042". Longer ids keep all their digits (12345678 gives "I12345678"), and
                // zero or negative ids give an empty string.
                string id = clientId.ToString().PadLeft(digitCount, '0');
                Id = "I" + id;
            }
            return Id;
        }
    }
}
