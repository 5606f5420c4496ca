/*
 * Prepares the Outlook add-in's per-user state at startup and publishes it into the shared
 * CytefenConnectContext.Instance and Globals.ThisAddIn objects. It writes a local XML config from
 * the server's notification settings and resolves the user's email, display name and contact GUID.
 * It also checks the license, showing a company picker when the user belongs to several companies,
 * maps the stored language to a culture code and registers the SharePoint data source. It can also
 * download and launch a newer installer. The settings-based methods read UserEmailId and
 * CustomerId from the context, so the user-detail and license methods must have run first for
 * those values to be filled.
 */
using Cytefen.Connect.Controllers.Model;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using System;
using Exception = System.Exception;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Cytefen.Connect.Lormenex.Logging;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.Controllers;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel.Enums;
using Cytefen.Connect.ViewModel.Model;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.Common;
using Newtonsoft.Json;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Outlook.VSTOAddIn;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public static class MagicSettingsAndSuchHandlerOutlookEdition
    {
        /// <summary>
        /// Two loggers share one category type. One writes to a local file and the other goes
        /// through Serilog, and LoggerUtility.LogError receives both.
        /// </summary>
        private static readonly ILogger LocalFileLogger = FileLoggerCreator.CreateFileLogger<OutlookSettingsHandler>();
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<OutlookSettingsHandler>();

        /// <summary>
        /// Empty class used only as the generic category for both loggers and as the name passed to
        /// LoggerUtility.LogError.
        /// </summary>
        [UsedImplicitly]
        private class OutlookSettingsHandler
        {
        }

        /// <summary>
        /// Name of a text file next to the add-in assembly whose content ("exe" or "msi") tells
        /// GetInstallationTypeAsync how the add-in was installed.
        /// </summary>
        private static readonly string InstallationTypeFileName = "InstallationType";

        /// <summary>
        /// Ensures CytefenOutlookConfig.xml exists in the user's app-data folder, marks its sync
        /// status "Incomplete" and passes the number of stored Mail elements to
        /// GetOldMailFromConfig. Nothing here catches exceptions, so XML or IO failures reach the
        /// caller.
        /// </summary>
        public static async Task CreateConfigFileBlobAsync()
        {
            var notificationConfig = await NotificationsController.Instance.GetNotificationConfigAsync();

            var documentFolder = Configuration.UserAppDataFolder;
            // The server copy is used only when it belongs to a real user (UserId above zero) and
            // has content. Otherwise a fresh skeleton is written.
            if (notificationConfig.UserId > 0 && !string.IsNullOrEmpty(notificationConfig.XmlConfiguration))
            {
                var configXmlDoc = new System.Xml.XmlDocument();
                configXmlDoc.LoadXml(notificationConfig.XmlConfiguration);
                configXmlDoc.Save(documentFolder + "\\CytefenOutlookConfig.xml");
            }
            else
            {
                // Fresh skeleton with a ClosedOn timestamp in short "g" format, an empty Mails
                // list and an empty LastSyncStatus. That gives the reload below the elements it
                // expects.
                var configurationXml = new XDocument(
                    new XElement("root",
                        new XElement("ClosedOn", DateTime.Now.ToString("g")),
                        new XElement("Mails"),
                        new XElement("LastSyncStatus")
                        )
                    );
                configurationXml.Save(documentFolder + "\\CytefenOutlookConfig.xml");
            }
            // Reloads from disk so both branches are handled the same way. The server XML must
            // have a root with LastSyncStatus and Mails elements, or the Element lookups return
            // null and these lines throw.
            XDocument xmlConfig = XDocument.Load(documentFolder + "\\CytefenOutlookConfig.xml");
            xmlConfig.Root.Element("LastSyncStatus").Value = "Incomplete";

            // Counts only direct Mail children of Mails. The fresh skeleton gives 0.
            var mailCount = xmlConfig.Root.Element("Mails").Elements("Mail").Count();
            xmlConfig.Save(documentFolder + "\\CytefenOutlookConfig.xml");

            Globals.ThisAddIn.GetOldMailFromConfig(mailCount);
        }

        /// <summary>
        /// Sets two context values: CurrentOutlookEmail from the last backslash-separated segment
        /// of the default store's root folder path, and UserEmailId from the HTTP client. For a
        /// path "\\G Suite - box", the segment is "G Suite - box" and removing the prefix leaves
        /// "box".
        /// </summary>
        private static async Task GetCurrentUserDetailsAsync()
        {
            try
            {
                var splitPath = Globals.ThisAddIn.Application.Session.DefaultStore.GetRootFolder().FolderPath.Split(new char[] { '\\' });
                var currentOutlookEmail = splitPath[splitPath.Length - 1];

                currentOutlookEmail = currentOutlookEmail.Replace("G Suite - ", string.Empty);
                // The logged-in email comes from the service, independent of the Outlook store
                // name parsed above.
                CytefenConnectContext.Instance.UserEmailId = await CytefenConnectHttpClientsProvider.Instance.GetLoggedInUserEmail().ConfigureAwait(false);
                CytefenConnectContext.Instance.CurrentOutlookEmail = currentOutlookEmail;
            }
            catch (Exception ex)
            {
                // Errors are only logged, so either context value may stay unset after a failure.
                Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Looks up the contact for mailId and stores its ContactUid. CurrentUserContactGuid is
        /// non-empty after every path through this method, because a random GUID is used when the
        /// lookup fails or yields no id.
        /// </summary>
        public static async Task GetCurrentUserContactDetailsAsync(string mailId)
        {
            try
            {
                var currentUser = await Cytefen.Connect.Controllers.ContactsController.Instance.GetContactAsync(mailId).ConfigureAwait(false);

                Cytefen.Connect.ViewModel.Contact contact = JsonConvert.DeserializeObject<Cytefen.Connect.ViewModel.Contact>(currentUser);
                // A null deserialization result (for example from the JSON text "null") leaves the
                // GUID null, which the next check replaces.
                Globals.ThisAddIn.CurrentUserContactGuid = contact?.ContactUid;

                if (string.IsNullOrEmpty(Globals.ThisAddIn.CurrentUserContactGuid))
                    Globals.ThisAddIn.CurrentUserContactGuid = Guid.NewGuid().ToString();
            }
            catch (Exception ex)
            {
                Globals.ThisAddIn.CurrentUserContactGuid = Guid.NewGuid().ToString();
                Logger.LogError(ex.ToString(), "Something went wrong in GetCurrentUserContactDetailsAsync", "GetCurrentUserContactDetailsAsync");
            }
        }

        /// <summary>
        /// Sets CurrentUserName from Outlook's current user. Exchange entries ("EX") are resolved
        /// through the Exchange user object, and other types use the address entry name directly.
        /// </summary>
        public static void GetCurrentUserName()
        {
            try
            {
                var currentSender = Globals.ThisAddIn.Application.Session.CurrentUser.AddressEntry;
                if (currentSender.Type == "EX")
                {
                    var currentUser = currentSender.GetExchangeUser();
                    // If no Exchange user can be resolved, CurrentUserName keeps its previous
                    // value.
                    if (currentUser != null)
                    {
                        CytefenConnectContext.Instance.CurrentUserName = currentUser.Name;
                    }
                }
                else
                {
                    CytefenConnectContext.Instance.CurrentUserName = currentSender.Name;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Loads the license and copies its fields into the context, the add-in and the Create Case
        /// button. Response code 106 opens a modal company picker first. Returns true only when
        /// that picker was shown; all exceptions are logged and swallowed.
        /// </summary>
        public static async Task<bool> CheckUserLicenseAndChooseCompanyIfNeededAsync(bool refreshCache = false)
        {
            bool isMultiCompany = false;
            try
            {
                CheckUserLicenseResponse license;
                if (refreshCache)
                {
                    // refreshCache takes the license from the cache invalidation call instead of
                    // the normal lookup.
                    license = await LicenseController.Instance.InvalidateGetSaveUserLicenseCacheAsync();
                }
                else
                {
                    license = await LicenseController.Instance.GetLicenseAsync(false);
                }

                if (license != null)
                {
                    if (license.ResponseCode == 106)
                    {
                        int customerId = -1;
                        // The picker is built and shown synchronously on the WPF dispatcher, so
                        // this method waits until the dialog closes before reading customerId.
                        ConnectWpfAppTools.GetCurrentDispatcher().Invoke(() =>
                        {
                            isMultiCompany = true;
                            var multipleCompaniesWindow = new MultipleCompanies();
                            // CustomerId 0 in a 106 response replaces the picker's caption with
                            // the invalid-license message.
                            if (license.CustomerId == 0)
                            {
                                multipleCompaniesWindow.TxtFolderName.Text = Resources.Resources.CytefenResource.MultiCompany_InvalidLicense;
                            }
                            multipleCompaniesWindow.SizeToContent = SizeToContent.WidthAndHeight;
                            multipleCompaniesWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            multipleCompaniesWindow.CmbCompany.ItemsSource = license.UserCompanies;
                            multipleCompaniesWindow.ShowDialog();
                            customerId = multipleCompaniesWindow.CustomerId;
                        });
                        // customerId keeps -1 unless the dialog returns a positive id, so closing
                        // without a choice skips the update and keeps the original license.
                        if(customerId > 0)
                        {
                            var request = new UpdateUserLicenseRequest{
                                UserEmail = CytefenConnectContext.Instance.UserEmailId,
                                TenantId = CytefenConnectContext.Instance.TenantUrl,
                                CustomerId = customerId
                            };

                            var response = await LicenseController.Instance.UpdateUserLicenseAsync(request);
                            // UserId is stored before the code check so UpdateDefaultCompanyAsync
                            // below receives it.
                            CytefenConnectContext.Instance.UserId = response.UserId;

                            if (response.ResponseCode == 101)
                            {
                                await LicenseController.Instance.UpdateDefaultCompanyAsync(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.TenantUrl, customerId, CytefenConnectContext.Instance.UserId);
                            }

                            // Re-reads the license after switching company. The result may be
                            // null, which is why the next block checks again.
                            license = await LicenseController.Instance.GetLicenseAsync(true);
                        }
                    }

                    if (license != null)
                    {
                        LicenseStateHolder.LicenseState = license.IsValid ?
                            LicenseState.ValidLicense :
                            LicenseState.InvalidLicense;
                        CytefenConnectContext.Instance.LicenseReasonCode = license.ResponseCode;
                        CytefenConnectContext.Instance.IsAdmin = license.IsAdmin;
                        CytefenConnectContext.Instance.IsTermsAccepted = license.IsTermAccepted;
                        CytefenConnectContext.Instance.UserId = license.UserId;
                        // CustomerId holds the value derived by Tools.GetClientId, while
                        // ConnectedCompanyId keeps the raw numeric id.
                        CytefenConnectContext.Instance.CustomerId = Tools.GetClientId(license.CustomerId);
                        CytefenConnectContext.Instance.ConnectedCompanyId = license.CustomerId;
                        CytefenConnectContext.Instance.ConnectedCompany = license.CompanyName;
                        Globals.ThisAddIn.UserAllCompanies = license.UserCompanies;

                        // Code 101 also saves the company as the user's default, the same call
                        // made after a picker choice.
                        if (license.ResponseCode == 101)
                        {
                            await LicenseController.Instance.UpdateDefaultCompanyAsync(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.TenantUrl, license.CustomerId, CytefenConnectContext.Instance.UserId);
                        }

                        // Any code other than 100 runs the same cache refresh used when
                        // refreshCache is true. Its returned license is discarded here.
                        if (license.ResponseCode != 100)
                        {
                            await LicenseController.Instance.InvalidateGetSaveUserLicenseCacheAsync();
                        }

                        bool isCustomerHasCaseModule = await LicenseController.Instance.IsCustomerHasCaseModuleAsync(license.CustomerId);
                        // Ribbon controls belong to the add-in's UI thread, so the visibility
                        // change is marshalled through its dispatcher.
                        Globals.ThisAddIn.Dispatcher.Invoke(() => Globals.Ribbons.CytefenRibbon.btnCreateCase.Visible = isCustomerHasCaseModule);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }

            return isMultiCompany;
        }

        /// <summary>
        /// Fetches user details only while UserEmailId is empty, so repeated calls after a
        /// successful fetch do no work.
        /// </summary>
        public static async Task GetAndAssignLoggedInUserMailIdToCytefenContextAsync()
        {
            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
            {
                await GetCurrentUserDetailsAsync().ConfigureAwait(false);
            }
        }

        public static async Task GetCurrentLanguageAsync() // sets en as the default language.
        {
            string language = await LanguageController.Instance.GetLanguageAsync();
            // Comparison is on the lowercased name. For example "Svenska" becomes "svenska" and
            // selects "sv-SE". Any unlisted name falls to "en".
            switch (language.ToLower())
            {
                case "english":
                    CytefenConnectContext.Instance.CurrentCulture = "en";
                    break;

                case "swedish":
                case "svenska":
                    CytefenConnectContext.Instance.CurrentCulture = "sv-SE";
                    break;

                case "norwegian":
                    CytefenConnectContext.Instance.CurrentCulture = "no";
                    break;

                case "danish":
                    CytefenConnectContext.Instance.CurrentCulture = "da";
                    break;

                default:
                    CytefenConnectContext.Instance.CurrentCulture = "en";
                    break;
            }
            
            // this will ensure that we have the correct language code in WPF Controls
            Utility.Culture = CytefenConnectContext.Instance.CurrentCulture; 
        }

        /// <summary>
        /// On failure the error goes to both loggers and DataSourceProvider keeps its previous
        /// value.
        /// </summary>
        public static async Task RegisterDataSourcesAsync()
        {
            try
            {
                Globals.ThisAddIn.DataSourceProvider = await GlobalDataSourceProvider.SharePointProviderObject().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LoggerUtility.LogError(ex, nameof(OutlookSettingsHandler), nameof(RegisterDataSourcesAsync), LocalFileLogger, Logger);
            }
        }

        public static async Task CheckUpdateAsync()
        {
            try
            {
                var runningVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                var strRunningVersion = runningVersion.ToString();

                var installedVersion = await GetCurrentVersionAsync().ConfigureAwait(false);

                UserDetail _userDetail = SettingsController.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
                // ClientId comes from the context's CustomerId, which
                // CheckUserLicenseAndChooseCompanyIfNeededAsync sets.
                _userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;

                // Plain string comparison. Any textual difference, including an empty stored
                // value, triggers the save.
                if (installedVersion != strRunningVersion)
                {
                    var cmpAccountsettingsXml = CytefenConnectSettings.Instance.UsersettingsXml;
                    if (CytefenConnectContext.Instance.IsAdminModeEnabled)
                    {
                        cmpAccountsettingsXml = CytefenConnectSettings.Instance.AdminsettingsXml;
                    }
                    await SettingsController.Instance.SaveSettingValueAsync(_userDetail, false, "InstalledOutlookAddInVersion", strRunningVersion, SourceControlType.Textbox, cmpAccountsettingsXml).ConfigureAwait(false);
                }
                
                // The stored value has its quotes removed, so "\"True\"" becomes "True" and parses
                // as true. Text that doesn't parse skips the update check.
                string strAutoUpdate = await GetAutoUpdateSettingAsync().ConfigureAwait(false);
                InstallationType installationType = await GetInstallationTypeAsync().ConfigureAwait(false);
                bool isAutoUpdate;
                if (bool.TryParse(strAutoUpdate, out isAutoUpdate))
                {
                    if (isAutoUpdate && strRunningVersion != "0.0.0.0" && installationType == InstallationType.EXE)
                    {
                        var version = await SettingsController.Instance.GetLatestVersionNoAvailableOnTheCloudAsync(_userDetail);

                        // ensuring these directories are always present so we don't have to do painful exception handling.
                        var cytefenAppDataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cytefen AS");
                        // CreateDirectory does nothing when the folder already exists, so the
                        // installer write below has a target folder.
                        System.IO.Directory.CreateDirectory(cytefenAppDataFolder);

                        if (version != null)
                        {
                            try
                            {
                                if (version.Version > runningVersion)
                                {
                                    var result = MessageBox.Show(Resources.Resources.CytefenResource.NewVersionConfirmationMessage, Resources.Resources.CytefenResource.NewVersionConfirmationMessageTitle, MessageBoxButton.YesNo);
                                    // Answering No ends the whole method, after the version
                                    // setting has already been saved.
                                    if (result == MessageBoxResult.No)
                                        return; //If user select "no" then stop the update

                                    var downloadLatestVersionResponse = await SettingsController.Instance.DownloadLatestVersionAsync();
                                    // The installer arrives as base64 text in ExeContent and is
                                    // decoded to raw bytes.
                                    var contentBytes = System.Convert.FromBase64String(downloadLatestVersionResponse.ExeContent);
                                    var setupFile = cytefenAppDataFolder + "\\setup.exe";
                                    try
                                    {
                                        System.IO.File.WriteAllBytes(setupFile, contentBytes);
                                    }
                                    catch (System.IO.IOException)
                                    {
                                        var now = DateTime.Now;
                                        // If setup.exe can't be written, for example while an
                                        // earlier copy is still open, the hour and minute give a
                                        // second name. At 14:05 that is "setup-145.exe", since
                                        // neither number is padded. A failure of this second write
                                        // is caught by the handler below.
                                        setupFile = string.Format("{0}\\setup-{1}{2}.exe", cytefenAppDataFolder, now.Hour, now.Minute);
                                        System.IO.File.WriteAllBytes(setupFile, contentBytes);
                                    }

                                    // The installer is started directly without a shell or console
                                    // window and not waited for, so the add-in continues while it
                                    // runs.
                                    var installProcess = new Process();
                                    installProcess.StartInfo.UseShellExecute = false;
                                    installProcess.StartInfo.FileName = setupFile;
                                    installProcess.StartInfo.CreateNoWindow = true;

                                    installProcess.Start();
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerUtility.LogError(ex, nameof(OutlookSettingsHandler), nameof(CheckUpdateAsync), LocalFileLogger, Logger);
                            }
                        }
                    }
                }
            }
            catch
            {
                // bail out - no need for error handling
            }
        }

        /// <summary>
        /// Install kinds read from the InstallationType file. Auto-update proceeds only for EXE.
        /// </summary>
        private enum InstallationType
        {
            EXE,
            MSI,
            Unknown
        }

        /// <summary>
        /// Reads the InstallationType file beside the assembly. Content is trimmed and lowercased,
        /// so " EXE\n" gives EXE. A missing or empty file, or any other text, gives Unknown.
        /// </summary>
        private static async Task<InstallationType> GetInstallationTypeAsync()
        {
            var installationType = InstallationType.Unknown;
            try
            {
                var fileContent = LocalFileAccessor.ReadTextFileOrNullOnException(System.IO.Path.Combine(await AssemblyDirectoryAsync().ConfigureAwait(false), InstallationTypeFileName));
                //If file path not found then empty content result
                if (string.IsNullOrEmpty(fileContent))
                    return InstallationType.Unknown;
                if (fileContent.Trim().ToLower().Equals("exe"))
                    return InstallationType.EXE;
                if (fileContent.Trim().ToLower().Equals("msi"))
                    return InstallationType.MSI;
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
            return installationType;
        }

        /// <summary>
        /// CodeBase is a file URI. UriBuilder.Path keeps percent-escapes, so unescaping turns "%20"
        /// back into spaces before the folder name is taken. No asynchronous work happens; the
        /// result is wrapped in a completed task.
        /// </summary>
        private static Task<string> AssemblyDirectoryAsync()
        {
            var uriBuilder = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            return Task.FromResult(System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path)));
        }

        /// <summary>
        /// Reads the stored InstalledOutlookAddInVersion from the admin or user settings, depending
        /// on IsAdminModeEnabled. Double quotes are stripped so the value can be compared with
        /// Version.ToString().
        /// </summary>
        private static async Task<string> GetCurrentVersionAsync()
        {
            UserDetail _userDetail = SettingsController.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
            _userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;
            return (await SettingsController.Instance.GetSettingTagValueAsync(_userDetail, CytefenConnectContext.Instance.IsAdminModeEnabled, "InstalledOutlookAddInVersion")).Replace("\"", "");
        }

        /// <summary>
        /// Reads EnableAutoUpdate in the same way as the version setting. The quotes are stripped
        /// so bool.TryParse sees plain "True" or "False".
        /// </summary>
        private static async Task<string> GetAutoUpdateSettingAsync()
        {
            UserDetail _userDetail = SettingsController.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
            _userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;
            return (await SettingsController.Instance.GetSettingTagValueAsync(_userDetail, CytefenConnectContext.Instance.IsAdminModeEnabled, "EnableAutoUpdate")).Replace("\"", "");
        }
    }
}
