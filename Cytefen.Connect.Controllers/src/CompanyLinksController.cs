/*
 * Builds the list of company links a user sees and supports the related settings UI through a
 * shared singleton. LoadCompanyLinksAsync reads the links text from the admin settings XML, or
 * from a separate setting tag when no XML exists. It adds the current OneDrive URL when it is
 * missing and drops stale OneDrive entries. GetCompanyAsync searches companies through a REST call
 * and returns either the list or an error message. CreateCompanyLinkObjectForNew returns a dialog
 * preset with the choices for a new link.
 */
namespace Cytefen.Connect.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Cytefen.Connect.Common.Constants;
    using Cytefen.Connect.Context;
    using Cytefen.Connect.LoggerHelp;
    using Cytefen.Connect.ViewModel;
    using Cytefen.Connect.ViewModel.CompanyLinks;
    using Cytefen.Connect.ViewModel.Model;
    using Cytefen.Connect.WpfControls.ModalPopUps;
    using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
    using Cytefen.HttpClients.Exceptions;
    using Newtonsoft.Json;

    /// <summary>
    ///     The CompanyLinksController class
    /// </summary>
    public class CompanyLinksController
    {
        /// <summary>
        ///     Gets the singleton object
        /// </summary>
        public static CompanyLinksController Instance { get; } = new CompanyLinksController();

        /// <summary>
        ///     The logger.
        /// </summary>
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Loads the company links asynchronous.
        /// </summary>
        public async Task<ICompanyLinkList> LoadCompanyLinksAsync()
        {
            ICompanyLinkList companyLinkList = new CompanyLinkList();
            try
            {
                // The OneDrive lookup starts here but is awaited only after the settings work, so
                // both requests run at the same time.
                var onedriveTask = OneDriveController.Instance.GetOneDriveUrlAsync();

                var userDetail = GetUserDetails();
                // The client id parsed from the email is overwritten by the customer id, so only
                // UserId and IsAdmin from the email reach the fallback lookup below.
                userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;

                if (string.IsNullOrEmpty(userDetail.ClientId))
                {
                    return companyLinkList;
                }

                Setting companyLinkSetting = await SettingsController.Instance.GetAdminSettingsAsync(userDetail.ClientId);

                // The XML is parsed only when it is non-empty. A null document or a missing
                // Settings or CompanyLinks element makes GetSettingValue return null.
                XDocument settingXmldocument = string.IsNullOrEmpty(companyLinkSetting.SettingXml) ? null : XDocument.Parse(companyLinkSetting.SettingXml);
                var companyLinks = GetSettingValue(settingXmldocument?.Element("Settings")?.Element("CompanyLinks"));

                // When there is no admin XML, the links come from the "CompanyLinks" tag fetched
                // with the user details instead.
                if (string.IsNullOrEmpty(companyLinkSetting.SettingXml))
                {
                    companyLinks =
                        await SettingsController.Instance.GetSettingTagValueAsync(userDetail, true, "CompanyLinks");
                }

                // A null value becomes empty. The verbatim strings remove the two-character
                // sequences backslash-r and backslash-n, not real line breaks.
                companyLinks = (companyLinks ?? string.Empty).Replace(@"\r", string.Empty).Replace(@"\n", string.Empty);

                /////Get Onedrive link
                var oneDriveUrl = await onedriveTask;

                // The OneDrive URL is passed to Load only when the text lacks it and it is not
                // "na" in any letter case. For example, "NA" loads the links with an empty URL.
                if (!companyLinks.Contains(oneDriveUrl) && !oneDriveUrl.ToLower().Equals("na"))
                {
                    companyLinkList.Load(companyLinks, oneDriveUrl);
                }
                else
                {
                    companyLinkList.Load(companyLinks, string.Empty);
                }

                // ToList takes a snapshot, so removing items from companyLinkList does not change
                // the sequence being enumerated. Any OneDrive-type link whose URL differs from the
                // current OneDrive URL is dropped.
                foreach (var cLink in companyLinkList.ToList())
                {
                    if (cLink.ShowSitesType == "OneDrive" && cLink.Url != oneDriveUrl)
                    {
                        companyLinkList.Remove(cLink);
                    }
                }
            }
            catch (Exception ex) when (ex.InnerException is HttpRequestExceptionWithCode)
            {
                // Both handlers log the exception and fall through, so the caller gets the list as
                // filled so far rather than an exception.
                this._logger.LogError($"{ex}", "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
            catch (Exception ex)
            {
                this._logger.LogError($"{ex}", "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            return companyLinkList;
        }

        /// <summary>
        /// The GetSetting value.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetSettingValue(XElement element)
        {
            string value = null;

            try
            {
                // A Value attribute wins over a Value child element. For example, <CompanyLinks
                // Value="x"/> yields "x".
                if (element != null)
                {
                    if (element.Attribute("Value") != null)
                    {
                        value = element.Attribute("Value")?.Value;
                    }
                    else
                    {
                        // ToString on the first child node returns its XML text form, so the
                        // markup of a nested element is kept as written.
                        value = element.Element("Value")?.FirstNode?.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError($"{ex}", "Something went wrong in {methodName}", "GetSettingValue");
            }

            return value;
        }

        /// <summary>
        /// Gets the user details.
        /// </summary>
        private static UserDetail GetUserDetails()
        {
            string emailId = CytefenConnectContext.Instance.UserEmailId;
            UserDetail userDetails = new UserDetail();

            if (!string.IsNullOrEmpty(emailId))
            {
                var emailAddress = emailId.Split(new[] { '@' })[1];
                var fieldCustomerName = emailAddress.Split(new[] { '.' });
                userDetails.ClientId = fieldCustomerName[0].Trim();

                userDetails.UserId = emailId.Trim();
                // Any non-empty email marks the user as admin. An empty email returns a UserDetail
                // with no fields set.
                userDetails.IsAdmin = true;
            }

            return userDetails;
        }

        public async Task<(List<Company> listObject, string errorMessage)> GetCompanyAsync(string companyname)
        {
            var message = string.Empty;

            try
            {
                this._logger.LogInformation("Entered in {Method}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());

                // The first two entries of the list are used as the differentiator field name and
                // its value.
                var companyDifferentiatorField = CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList[0];
                var companyDifferentiatorFieldValue = CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList[1];

                // For example, field "F", value "V" and company "Acme" give
                // "api/company/searchcompany/F/V/Acme".
                var restUrl = "api/company/searchcompany/" 
                              + companyDifferentiatorField 
                              + "/" 
                              + companyDifferentiatorFieldValue 
                              + "/" 
                              + companyname;

                this._logger.LogVerbose(
                    "[CompanyLinksController][GetCompany]Rest api to be queried {Url}",
                    restUrl);

                // ConfigureAwait(false) lets the rest of this method continue without returning to
                // the caller's context, such as the UI thread.
                var headers = await ContactsController.Instance.GetHeadersForContactsApiAsync().ConfigureAwait(false);

                var httpResponseUtilities =
                    new HttpResponseUtilities(
                        CytefenCommonConstants.ApiName.Application,
                        restUrl,
                        CytefenConnectContext.Instance.ConnectedCompanyId);
                var response = await httpResponseUtilities.GetResponseAsStringAsync(headers);

                this._logger.LogVerbose(
                    "[CompanyLinksController][GetCompany] Deserializing object");

                // On success the tuple holds the deserialized list and an empty message.
                var companies = JsonConvert.DeserializeObject<List<Company>>(response);
                this._logger.LogInformation("Successful in {Method}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                return (companies, message);
            }
            catch (Exception ex)
            {
                this._logger.LogError($"{ex}", "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                // The exception message is passed back to the caller in the tuple instead of the
                // exception being rethrown.
                message = ex.Message;
            }

            // This point is reached only after an exception, so the list is always null here.
            this._logger.LogInformation("Exited {Method}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            return (null, message);
        }

        public ICompanyLinkPopUp CreateCompanyLinkObjectForNew()
        {
            // A new dialog is offered every link type but only the default sites option. It is
            // preset to SharePoint, Norwegian, the default site and the Project module.
            ICompanyLinkPopUp newDuplicateCompanyLinkObject = new DialogCompanyLink();
            newDuplicateCompanyLinkObject.LinkTypesCollectioion = CompanyLinkUiTypes.AllTypes;
            newDuplicateCompanyLinkObject.SitesCollectioion = ShowSitesTypes.OnlyDefaultType;
            newDuplicateCompanyLinkObject.LinkTypeSelectedValue = CompanyLinkUiTypes.SharePoint;

            newDuplicateCompanyLinkObject.InstallationLanguages = InstallationLanguages.AllTypes;
            newDuplicateCompanyLinkObject.CytefenModulesCollection = CytefenModuleTypes.AllTypes;

            newDuplicateCompanyLinkObject.LanguageSelectedValue = InstallationLanguages.Norwegian;
            newDuplicateCompanyLinkObject.SitesSelectedValue = ShowSitesTypes.Default;
            newDuplicateCompanyLinkObject.CytefenModulesSelectedValue = CytefenModuleTypes.Project;

            return newDuplicateCompanyLinkObject;
        }
    }
}
