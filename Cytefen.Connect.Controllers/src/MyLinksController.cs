/*
 * Builds the user's list of quick links from the admin settings XML and merges in the user's
 * OneDrive address. LoadMyLinks starts the OneDrive lookup first, so that it runs while the
 * settings are fetched. It takes the MyLinks value from the Settings/MyLinks node, or from the
 * settings tag lookup when the settings XML is empty, and loads that value into an IMyLinkList. It
 * then drops each OneDrive-type link whose address differs from the current OneDrive address.
 * GetUserDetails derives a user record from the context e-mail, and GetSettingValue reads a single
 * setting node.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.Connect.ViewModel.MyLinks;
using System.IO;
using System.Linq;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel.Model;

namespace Cytefen.Connect.Controllers
{
    public class MyLinksController
    {
        public static MyLinksController Instance { get; } = new MyLinksController();
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;
        private readonly CytefenConnectHttpClientsProvider _authHandler = CytefenConnectHttpClientsProvider.Instance;

        /// <summary>
        /// Converts a given string into a stream of characters
        /// </summary>
        /// <param name="targetString"></param>
        /// <returns></returns>
        private Stream GenerateStreamFromString(string targetString)
        {
            MemoryStream memoryStream = new MemoryStream();
            StreamWriter streamWriter = new StreamWriter(memoryStream);
            streamWriter.Write(targetString);
            streamWriter.Flush();
            // Rewinds the stream so a reader starts at the first byte. The writer is left open
            // because disposing it would also close the returned stream.
            memoryStream.Position = 0;
            return memoryStream;
        }

        public async Task<IMyLinkList> LoadMyLinks()
        {
            IMyLinkList myLinkListOneDrive = new MyLinkList();
            try
            {
                // The task is started before the settings calls and awaited only later, so the
                // OneDrive lookup overlaps them.
                Task<string> oneDriveTask = OneDriveController.Instance.GetOneDriveUrlAsync();

                UserDetail userDetails = GetUserDetails();
                // The client id parsed from the e-mail domain is replaced by the context's
                // customer id. An empty customer id returns the list while it is still empty.
                userDetails.ClientId = CytefenConnectContext.Instance.CustomerId;

                if (string.IsNullOrEmpty(userDetails.ClientId))
                {
                    return myLinkListOneDrive;
                }

                var setting = await SettingsController.Instance.GetAdminSettingsAsync(userDetails.ClientId);

                // doc is null when there is no settings XML. The null-conditional chain then
                // passes null to GetSettingValue, which returns null.
                XDocument doc = string.IsNullOrEmpty(setting.SettingXml) ? null : XDocument.Parse(setting.SettingXml);
                // Get the Mylinks node
                string settingValue = GetSettingValue(doc?.Element("Settings")?.Element("MyLinks"));

                if (string.IsNullOrEmpty(setting.SettingXml))
                {
                    settingValue =
                        await SettingsController.Instance.GetSettingTagValueAsync(userDetails, true, "MyLinks");
                }
                // In a verbatim string, @"\r" is the two characters backslash and r, so this
                // strips those literal sequences and not real line breaks. A null value is turned
                // into an empty string first.
                settingValue = (settingValue ?? string.Empty).Replace(@"\r", "").Replace(@"\n", "");
                var masterOneDriveLink = await oneDriveTask;
                // The OneDrive address is passed to Load only when the setting text doesn't
                // already contain it and it isn't the "na" marker (compared case-insensitively).
                // GetOneDriveUrlFromGraphAsync returns "na" when Graph gives no drive.
                if (!settingValue.Contains(masterOneDriveLink) && !masterOneDriveLink.ToLower().Equals("na"))
                {
                    myLinkListOneDrive.Load(settingValue, masterOneDriveLink);
                }
                else
                {
                    myLinkListOneDrive.Load(settingValue, "");
                }

                //remove non-cached onedrive links
                foreach (IMyLink link in myLinkListOneDrive.ToList())
                {
                    if ((link.ShowSitesType == "OneDrive") && link.Url != masterOneDriveLink)
                    {
                        myLinkListOneDrive.Remove(link);
                    }
                }
            }
            catch (System.Exception ex) when (ex.InnerException is Cytefen.HttpClients.Exceptions.HttpRequestExceptionWithCode)
            {
              
                // Both handlers only log. The method then returns whatever links were loaded
                // before the failure, which may be none.
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails("LoadMyLinks", 67));              
            }
            catch (System.Exception ex)
            {              
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails("LoadMyLinks", 71));              
            }
            return myLinkListOneDrive;
        }

        /// <summary>
        /// Prefers a Value attribute. Otherwise it returns the first child node of a Value element
        /// as XNode.ToString renders it, including markup if that node is an element. Returns null
        /// when neither exists or the element itself is null.
        /// </summary>
        private string GetSettingValue(XElement element)
        {
            string settingValue = null;

            try
            {
                if (element != null)
                {
                    //to handle the setting value
                    if (element.Attribute("Value") != null)
                    {
                        settingValue = element.Attribute("Value")?.Value;
                    }
                    else
                    {
                        settingValue = element?.Element("Value")?.FirstNode?.ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", nameof(GetSettingValue));
            }

            return settingValue;
        }

        public static UserDetail GetUserDetails()
        {
            string emailAddress = CytefenConnectContext.Instance.UserEmailId;
            UserDetail usrDetail = new UserDetail();

            if (!string.IsNullOrEmpty(emailAddress))
            {
                string[] emailAddressParts = emailAddress.Split('@');
                string[] domainParts = emailAddressParts[1].Split('.');

                usrDetail.ClientId = domainParts[0].Trim();
                usrDetail.UserId = emailAddress.Trim();
                // Every user with a non-empty e-mail is marked as admin. With no e-mail, an empty
                // UserDetail is returned.
                usrDetail.IsAdmin = true;
            }
            return usrDetail;
        }
    }
}
