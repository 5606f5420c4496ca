/*
 * Shows an About Us panel in Outlook. It fetches the user's settings XML once and caches it in the
 * process-wide MemoryCache for one day. It then pulls the AboutUs section out of that XML and
 * copies its fields into the view model the page binds to, localizing some of them through
 * resource lookups. The constructor starts the load, the close button raises CloseEvent, and
 * hyperlinks are launched through Process.Start.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using System.Xml.Serialization;
using AddinExpress.OL;
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.Outlook.VSTOAddIn;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel.Model;
using Telerik.Windows.Controls;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for AboutUsModal.xaml
    /// </summary>
    public partial class AboutUsModal : UserControl
    {

        /// <summary>
        /// MemoryCache.Default is shared by the whole process, so the "AboutUsSettings" entry
        /// outlives this control and later instances reuse it until it expires.
        /// </summary>
        private readonly ObjectCache _cache = MemoryCache.Default;

        public AboutUsModal()
        {
            InitializeComponent();
            // The page's controls bind to the view model that LoadAboutUsDataAsync fills.
            DataContext = AboutUsViewModel;
            // This call is not awaited, so the constructor returns at the method's first await,
            // before the settings arrive.
            this.LoadAboutUsDataAsync();
        }

        #region Properties


        public AboutUsViewModel AboutUsViewModel { get; set; } = new AboutUsViewModel();

        #endregion

        #region Methods

        private UserDetail _userDetail;
        public string CurrentUserEmail;

        /// <summary>
        /// Uses the cached XML if present. On a miss, it resolves the current user, fetches their
        /// settings and caches the XML, then binds on the UI thread. Any exception during the fetch
        /// ends the method silently, with nothing cached and the view model unfilled, so a later
        /// load retries.
        /// </summary>
        public async void LoadAboutUsDataAsync()
        {
            var settingsXml = _cache["AboutUsSettings"] as string;
            if (settingsXml == null)
            {
                ShowProgressBar();
                try
                {
                    // The expiry is absolute: it counts one day from the moment of caching, not
                    // from the last access.
                    var policy = new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddDays(1) };
                    // Must run before GetUserDetails because it sets CurrentUserEmail, which keeps
                    // its previous value (null on a new control) if no mail item is selected.
                    CurrentUser();
                    _userDetail = SettingsController.GetUserDetails(CurrentUserEmail);
                    // The client id from the shared context replaces whatever GetUserDetails
                    // returned.
                    _userDetail.ClientId =  CytefenConnectContext.Instance.CustomerId;
                    var settings = await SettingsController.Instance.GetUserSettingsAsync(_userDetail.ClientId, _userDetail.UserId);
                    settingsXml = settings.SettingXml;
                    _cache.Set("AboutUsSettings", settingsXml, policy);
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    // The loader is hidden whether or not the fetch succeeds.
                    HideProgressBar();
                }
            }


            // Invoke runs BindData synchronously on the control's dispatcher thread.
            this.Dispatcher?.Invoke(() =>
                {
                    BindData(settingsXml);
                }
            );
        }


        /// <summary>
        /// Returns without touching the view model if Settings/AboutUs is absent; otherwise it
        /// deserializes that element into AboutUsModel.
        /// </summary>
        private void BindData(string settingXml)
        {
            var xDocument = XDocument.Parse(settingXml);
            var xml = xDocument.Element("Settings")?.Element("AboutUs");
            if (xml == null)
            {
                return;
            }
            var model = Deserialize<AboutUsModel>(xml.ToString());
            // Header, display and availability values are resource keys, looked up in
            // CytefenResource under the context's current culture; the other fields are copied as
            // they are.
            AboutUsViewModel.Header = CytefenResource.ResourceManager.GetString(model.Header, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
            AboutUsViewModel.Hq1Name = model.Hq1.Name;
            AboutUsViewModel.Hq2Name = model.Hq2.Name;
            AboutUsViewModel.ContactDisplay = CytefenResource.ResourceManager.GetString(model.Contact.Display, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
            AboutUsViewModel.ContactPhone = model.Contact.Phone;
            AboutUsViewModel.ContactEmail = model.Contact.Email;
            AboutUsViewModel.SupportDisplay = CytefenResource.ResourceManager.GetString(model.Support.Display, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
            AboutUsViewModel.SupportPhone = model.Support.Phone;
            AboutUsViewModel.SupportEmail = model.Support.Email;
            AboutUsViewModel.SupportAvailability = CytefenResource.ResourceManager.GetString(model.Support.Availability, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
            AboutUsViewModel.Hq1Address = model.Hq1.Address;
            AboutUsViewModel.Hq2Address = model.Hq2.Address;
            AboutUsViewModel.Hq1MapUrl = model.Hq1.Mapurl;
            AboutUsViewModel.Hq2MapUrl = model.Hq2.Mapurl;
            AboutUsViewModel.NavigateUrl = model.Url.Navigateurl;
            AboutUsViewModel.DisplayUrl = model.Url.Displayurl;
        }

        /// <summary>
        /// Derives the signed-in user's email from the first item in the active explorer's
        /// selection, so it only sets a value when that item is a MailItem.
        /// </summary>
        private void CurrentUser()
        {
            var selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
            if (selection.Count <= 0)
            {
                return;
            }
            // Outlook collections are 1-based, so index 1 is the first selected item.
            var item = selection[1] as Microsoft.Office.Interop.Outlook.MailItem;
            if (item == null)
            {
                return;
            }
            var currentUser = item.UserProperties.Session.CurrentUser.AddressEntry;
            var currentUserEmail = string.Empty;
            // For "EX" entries the primary SMTP address comes from the Exchange user; if that user
            // is null, the email is left empty.
            if (currentUser.Type == "EX")
            {
                var user = currentUser.GetExchangeUser();
                if (user != null)
                {
                    currentUserEmail = user.PrimarySmtpAddress;
                }

            }
            else
            {
                currentUserEmail = currentUser.Address;
            }

            CurrentUserEmail = currentUserEmail;

        }
        #endregion

        #region Event Handlers

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseEvent?.Invoke(this, e);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The absolute URI is encoded for special characters before launch, and setting
            // Handled keeps WPF from navigating itself.
            var encodeUrl = e.Uri.AbsoluteUri?.EncodeUrlForSpecialChars();
            Process.Start(new ProcessStartInfo(encodeUrl));
            e.Handled = true;
        }

        #endregion

        #region Events
        public event System.EventHandler CloseEvent;
        #endregion
        /// <summary>
        /// The XML's root element must match what XmlSerializer expects for T, otherwise
        /// Deserialize throws.
        /// </summary>
        public T Deserialize<T>(string input) where T : class
        {
            var xmlSerializer = new XmlSerializer(typeof(T));

            using (StringReader sr = new StringReader(input))
            {
                return (T)xmlSerializer.Deserialize(sr);
            }
        }

        /// <summary>
        /// The loader lives on Globals.ThisAddIn.TpControl, so it is shared with the rest of the
        /// add-in.
        /// </summary>
        private void ShowProgressBar()
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
        }

        private void HideProgressBar()
        {
            Globals.ThisAddIn.TpControl.HideLoader();

        }
    }
}
