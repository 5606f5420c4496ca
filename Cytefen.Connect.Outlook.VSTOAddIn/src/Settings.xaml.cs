/*
 * Builds the settings pane of the Outlook task pane and writes each change back to storage. It
 * reads the admin or the user settings XML, chosen by _isAdminView, and turns every entitled entry
 * into a settings object grouped for data binding under Root. Each edit handler follows the same
 * sequence: choose the matching existing XML, call
 * SettingsController.Instance.SaveSettingValueAsync with _userDetail and the setting's tag, reload
 * through OverweightSettingsLoader.LoadSettingsAsync(true), then show the timed notification
 * banner. GetSettings must run before any save handler, because it fills _userDetail. The file
 * also handles switching and joining companies, editing company links (SharePoint, link-list or
 * module links), saving Quick Access choices, clearing the cache, and the About and Feedback
 * dialogs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Controllers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.ADXTools;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.CompanyLinks;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.ViewModel.Enums;
using Cytefen.Connect.ViewModel.Model;
using Cytefen.Connect.ViewModel.CompanyLinks;
using Cytefen.Connect.WpfControls.ModalPopUps;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.Connect.WpfControls.Settings.Objects;
using Cytefen.Connect.WpfControls.Settings.Templates;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class Settings
    {
        /// <summary>
        /// Shared logger instance used by the company-link popup and save path; the other methods
        /// log through _logger instead.
        /// </summary>
        private static readonly LoggerHelpSingleton LoggerNew = LoggerHelpSingleton.Instance;

        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist; the static _logger
        /// is then reassigned each time an instance is created.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
            _logger = SerilogLogger.CreateLogger<Settings>();
        }

        /// <summary>
        /// Starts as true and is overwritten from CytefenConnectContext.Instance.IsAdmin in
        /// LoadControls and after a company switch, so the initial value only applies before the
        /// first load.
        /// </summary>
        private bool _isAdmin = true;
        /// <summary>
        /// Raised through CollapseTaskPane after Collapse_Click has already shrunk the pane width.
        /// </summary>
        public event EventHandler CollapseTaskPaneEvent;
        /// <summary>
        /// Raised on the UI thread from ShowUpdateSettingsNotification, so subscribers are notified
        /// once after every successful save path that shows the banner.
        /// </summary>
        public event EventHandler SettingsChangedEvent;
        /// <summary>
        /// Raised after a company switch and after a module company link is created, before the
        /// links are reloaded, so listeners can drop cached quick-access data first.
        /// </summary>
        public event EventHandler QuickAccessCacheClearEvent;
        /// <summary>
        /// True while the admin toggle is on. It selects AdminsettingsXml instead of
        /// UsersettingsXml in LoadResult and in each save handler, is passed to
        /// SaveSettingValueAsync as the admin flag, and switches the entitlement rule in
        /// CreateControlsFromSettingsXml. It is forced back to false when a switch lands on a
        /// company where the user is not admin.
        /// </summary>
        private bool _isAdminView;
        /// <summary>
        /// Bound through Root.DataContext; its SettingsGroups collection is replaced as a whole
        /// each time CreateControlsFromSettingsXml runs, not edited in place.
        /// </summary>
        public ViewModel.SettingsViewModel SettingsViewModel { get; } = new ViewModel.SettingsViewModel();
        private static ILogger _logger;
        /// <summary>
        /// Stays null until GetSettings runs; every save and feedback call passes it on, and its
        /// ClientId is kept equal to the context CustomerId.
        /// </summary>
        private UserDetail _userDetail;
        private Cytefen.Connect.WpfControls.Feedback.Feedback _objFeedback = new Cytefen.Connect.WpfControls.Feedback.Feedback();
        /// <summary>
        /// A single timer shared by every notification; StartTimer re-arms it each time the banner
        /// is shown.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        //Collapse the TaskPane
        #region TaskPane
        /// <summary>
        /// Collapse the task pane
        /// </summary>
        private void Collapse_Click(object sender, RoutedEventArgs e)
        {
            // The current width is stored before it is overwritten, because the next step replaces
            // TpControl.Width with the collapsed width.
            Globals.ThisAddIn.PreviousTaskPaneWidth = Globals.ThisAddIn.TpControl.Width;

            // Invoke is synchronous, so the width is already collapsed by the time
            // CollapseTaskPane raises its event.
            Dispatcher.Invoke(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GeCollapsedTaskPaneWidth();
            });
            CollapseTaskPane(e);
        }

        #endregion TaskPane

        /// <summary>
        /// Entry point for showing the pane for a user. It loads the user details, stamps them with
        /// the current customer id, builds the settings controls, fills in the version and user
        /// labels, then starts the company controls. Save handlers depend on _userDetail, so this
        /// must run first.
        /// </summary>
        public void GetSettings(string currentUserEMail)
        {
            _userDetail = SettingsController.GetUserDetails(currentUserEMail);
            // ClientId is always overwritten with the context CustomerId, whatever GetUserDetails
            // returned, so later saves target the connected customer.
            _userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;

            // LoadResult marshals to the dispatcher itself, so it can run before the UI block
            // below.
            LoadResult();

            Dispatcher.Invoke(() =>
            {
                this.GridParent.Visibility = Visibility.Visible;
                var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

                var getVersion = $"{assemblyVersion.Major}.{assemblyVersion.Minor}.{assemblyVersion.Build}";
                this.Version.Text = CytefenResource.Version + " " + getVersion;
                this.LoggedInUser.Text = currentUserEMail;
            }
            );
            // LoadMultiCompanyControls is async void, so GetSettings returns before the
            // per-company permission checks and combo boxes are finished.
            LoadMultiCompanyControls();
        }

        /// <summary>
        /// Rebuilds the "Connected to:" line with the company name in bold.
        /// </summary>
        private void PopulateConnectedCompanyText()
        {
            Dispatcher.Invoke(() =>
            {
                // The inlines are cleared first; without this, every refresh would append another
                // "Connected to:" run after the previous one.
                ConnectedCompany.Inlines.Clear();
                ConnectedCompany.Inlines.Add("Connected to: ");
                ConnectedCompany.Inlines.Add(new Bold(new Run(CytefenConnectContext.Instance.ConnectedCompany)));
            }
            );
        }

        /// <summary>
        /// Queries the license service twice, once for companies the user can join and once for
        /// companies the user can switch to. From the results it decides whether the company grid
        /// and each combo box are visible, then refreshes the connected-company text. A null
        /// company list counts the same as an empty one.
        /// </summary>
        private async void LoadCompanySettings()
        {
            CheckUserLicenseResponse availableCompaniesToJoin = await LicenseController.Instance.AvailableCompaniesToJoinAsync(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.TenantUrl, CytefenConnectContext.Instance.UserId, CytefenConnectContext.Instance.ConnectedCompanyId);

            // This query takes no connected company id, unlike the join query above.
            CheckUserLicenseResponse userAvailableCompaniesToSwitch = await LicenseController.Instance.AllAvailableCompaniesToSwitchAsync(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.TenantUrl, CytefenConnectContext.Instance.UserId);

            bool hasCompaniesToJoin = false;
            bool hasMultipleCompanies = false;

            // Joining needs at least one entry, for example one joinable company is enough to show
            // the join combo.
            if (availableCompaniesToJoin.UserCompanies != null)
            {
                if (availableCompaniesToJoin.UserCompanies.Count > 0)
                {
                    hasCompaniesToJoin = true;
                }
            }
            else
            {
                hasCompaniesToJoin = false;
            }

            // Switching needs at least two entries; with exactly one entry, hasMultipleCompanies
            // stays false and the switch combo is collapsed.
            if (userAvailableCompaniesToSwitch.UserCompanies != null)
            {
                if (userAvailableCompaniesToSwitch.UserCompanies.Count > 1)
                {
                    hasMultipleCompanies = true;
                }
            }
            else
            {
                hasMultipleCompanies = false;
            }

            // The grid is shown if either list qualifies. For example, one joinable company and
            // one switchable company shows the grid with only the join combo visible.
            if (hasCompaniesToJoin || hasMultipleCompanies)
            {
                GrdCompanySettings.Visibility = Visibility.Visible;
            }
            else
            {
                GrdCompanySettings.Visibility = Visibility.Collapsed;
            }

            //Available to join
            if (hasCompaniesToJoin)
            {
                // The join combo is filled only when there is something to join; otherwise both it
                // and its label are collapsed.
                CmbAvailableToJoin.ItemsSource = availableCompaniesToJoin.UserCompanies;
                CmbAvailableToJoin.Visibility = Visibility.Visible;
                TxtAvailableToJoin.Visibility = Visibility.Visible;
            }
            else
            {
                CmbAvailableToJoin.Visibility = Visibility.Collapsed;
                TxtAvailableToJoin.Visibility = Visibility.Collapsed;
            }

            //Available to switch
            if (hasMultipleCompanies)
            {
                List<UserCompany> availableCompaniesToSwitch = userAvailableCompaniesToSwitch.UserCompanies;
                CmbAvailableToSwitch.ItemsSource = availableCompaniesToSwitch;
                // The connected company is preselected so the combo reflects the current state;
                // SelectedValue is matched against the items by their value path.
                CmbAvailableToSwitch.SelectedValue = CytefenConnectContext.Instance?.ConnectedCompanyId;
                CmbAvailableToSwitch.Visibility = Visibility.Visible;
                TxtAvailableToSwitch.Visibility = Visibility.Visible;
            }
            else
            {
                CmbAvailableToSwitch.Visibility = Visibility.Collapsed;
                TxtAvailableToSwitch.Visibility = Visibility.Collapsed;
            }

            // Runs after both combos are set, so the label and the combo boxes describe the same
            // connected company.
            PopulateConnectedCompanyText();
        }

        /// <summary>
        /// Switches the user's default company and then rebuilds everything that depends on it:
        /// license and settings, admin state, controls, tooltip, quick-access cache, company and
        /// personal links, metadata error count and outbox upload. If the service rejects the
        /// switch, the combo is reset to the connected company. Any exception logs the error,
        /// re-enables Home and shows the same "could not switch" message.
        /// </summary>
        private async void CmbAvailableToSwitch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;

            // A null SelectedValue converts to 0, which the check below treats as no selection, so
            // nothing is switched.
            int selectedCustomerId = Convert.ToInt32(cmb.SelectedValue);
            try
            {
            if (selectedCustomerId > 0)
            {
                ShowProgressBar();
                // The switch is requested first; the local refresh below only runs if the response
                // reports IsValid.
                CheckUserLicenseResponse userLicenseResponse = await LicenseController.Instance.UpdateDefaultCompanyAsync(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.TenantUrl, selectedCustomerId, CytefenConnectContext.Instance.UserId);
                if (userLicenseResponse.IsValid)
                {
                    // Home is disabled for the whole refresh and re-enabled only after the links
                    // and error counts have been reloaded.
                    Globals.ThisAddIn.TpControl.ObjMainWindow.ucBottomBar.btnHome.IsEnabled = false;
                    MainWindow objMainForm = new MainWindow();
                    //Update all settings for new company
                    await MagicSettingsAndSuchHandlerOutlookEdition.CheckUserLicenseAndChooseCompanyIfNeededAsync(true).ConfigureAwait(true);
                    await OverweightSettingsLoader.LoadSettingsAsync(true).ConfigureAwait(true);
                    // ConfigureAwait(true) on the previous awaits keeps this continuation on the
                    // UI thread, which the AdminToggle and tooltip updates below need.
                    _isAdmin = CytefenConnectContext.Instance.IsAdmin;
                    _userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;
                    // If the new company does not make the user an admin, admin view is turned off
                    // so that LoadResult reads the user XML rather than the admin XML.
                    if (!_isAdmin)
                    {
                        _isAdminView = false;
                        Dispatcher.Invoke(() =>
                        {
                            AdminToggle.IsChecked = false;
                        });
                    }

                    // Runs after _isAdmin, _isAdminView and ClientId are updated, so the controls
                    // are built for the new company and the correct view.
                    LoadResult();
                    LoadMultiCompanyControls();

                    // The tooltip is rebuilt from the context after the settings reload, so it
                    // names the company just switched to.
                    Globals.ThisAddIn.TpControl.SettingsToolTipViewModel.SettingsToolTip = CytefenResource.Settings + Environment.NewLine + "Connected to: " + CytefenConnectContext.Instance.ConnectedCompany;
                    // Listeners are told to drop cached quick-access data before the company and
                    // personal links are reloaded for the new company.
                    QuickAccessCacheClearEvent?.Invoke(this, e);

                    //Update company links, my links and email for new company
                    await QuickAccessAddInController.Instance.LoadCompanyLinksAsync().ConfigureAwait(true);
                    await QuickAccessAddInController.Instance.LoadMyLinksAsync().ConfigureAwait(true);
                    await EmailController.PopulateMetadataErrorCountAsync().ConfigureAwait(true);
                    ((Globals.ThisAddIn.TpControl).ObjMainWindow).ucBottomBar.btnHome.IsEnabled = true;
                    HideProgressBar();
                    ShowUpdateSettingsNotification();
                    // The outbox upload runs last, after the banner is shown, and is awaited while
                    // the progress bar is already hidden.
                    await Globals.ThisAddIn.UploadOutBoxMailsToAzure();
                }
                else
                {
                    // On a rejected switch the user is told, and the combo is moved back to the
                    // company that is still connected.
                    ModalPopUpHelper.ShowMessage(CytefenResource.CouldNotSwitchMessage, CytefenResource.CouldNotSwitchHeader, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    // The handler is detached while the selection is reset, so the programmatic
                    // change does not re-enter this method and request another switch; it is
                    // attached again afterwards.
                    CmbAvailableToSwitch.SelectionChanged -= CmbAvailableToSwitch_SelectionChanged;
                    Dispatcher.Invoke(() =>
                    {
                        CmbAvailableToSwitch.SelectedValue = CytefenConnectContext.Instance?.ConnectedCompanyId;
                    }
                    );

                    CmbAvailableToSwitch.SelectionChanged += CmbAvailableToSwitch_SelectionChanged;
                    HideProgressBar();
                }
            }
            }
            catch (Exception ex)
            {
                // The exception can happen after Home was disabled and the loader was shown, so
                // both are restored here before the message is shown.
                _logger.LogError(ex, "Something went wrong in {methodName}", nameof(CmbAvailableToSwitch_SelectionChanged));
                Globals.ThisAddIn.TpControl.ObjMainWindow.ucBottomBar.btnHome.IsEnabled = true;
                HideProgressBar();
                ModalPopUpHelper.ShowMessage(CytefenResource.CouldNotSwitchMessage, CytefenResource.CouldNotSwitchHeader, currentOutlookHandle: Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            }
        }

        /// <summary>
        /// Joins the selected company through the license service. On success it sets the ribbon's
        /// Create Case button from whether that customer has the case module, then reloads settings
        /// and rebuilds the controls. A rejected join shows a message, any exception shows the
        /// generic error, and the progress bar is hidden in every case.
        /// </summary>
        private async void CmbAvailableToJoin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox cmb = sender as ComboBox;

                // Conversion happens inside the try, so a sender that is not a ComboBox or a bad
                // value ends in the generic error message.
                int selectedCustomerId = Convert.ToInt32(cmb.SelectedValue);
                if (selectedCustomerId > 0)
                {
                    ShowProgressBar();
                    CheckUserLicenseResponse userLicenseResponse = await LicenseController.Instance.JoinCompanyAsync(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.TenantUrl, selectedCustomerId, CytefenConnectContext.Instance.UserId);
                    if (userLicenseResponse.IsValid)
                    {
                        // The case-module check uses the joined customer id, not the currently
                        // connected one.
                        bool isCustomerHasCaseModule = await LicenseController.Instance.IsCustomerHasCaseModuleAsync(selectedCustomerId);
                        // The ribbon button is changed through the add-in's dispatcher, because
                        // this continuation is not guaranteed to run on that thread.
                        Globals.ThisAddIn.Dispatcher.Invoke(() => Globals.Ribbons.CytefenRibbon.btnCreateCase.Visible = isCustomerHasCaseModule);
                        HideProgressBar();

                        ShowUpdateSettingsNotification();
                        // Settings are reloaded after the banner is shown, and the controls are
                        // rebuilt only after the reload finishes.
                        await OverweightSettingsLoader.LoadSettingsAsync(true);
                        LoadResult();
                        LoadMultiCompanyControls();
                    }
                    else
                    {
                        // A response that is not valid only shows the message; the combo selection
                        // is left as it is.
                        ModalPopUpHelper.ShowMessage(CytefenResource.CouldNotJoinMessage, CytefenResource.CouldNotJoinHeader, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    }
                }
            }
            catch (Exception ex)
            {
                // The finally block below hides the progress bar for success, rejection and
                // failure alike.
                _logger.LogError(ex.ToString());
                ModalPopUpHelper.ShowMessage(CytefenResource.GenericErrorMessage, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            }
            finally
            {
                HideProgressBar();
            }
        }


        #region Get control values from settingxml

        /// <summary>
        /// Refreshes the admin flag from the context, shows or hides the admin area, restyles the
        /// admin toggle when admin view is active, then generates the controls. Any exception,
        /// including parse errors in the XML, is logged and the previous controls stay in place.
        /// </summary>
        private void LoadControls(string settingXml)
        {
            try
            {
                //set correct data
                _isAdmin = CytefenConnectContext.Instance.IsAdmin;
                //Show/hide the admin panel 
                AdminGrid.Visibility = _isAdmin ? Visibility.Visible : Visibility.Collapsed;
                // Both the admin grid and the rectangle follow the same flag, so the admin area
                // never shows for a non-admin user.
                AdminRectangle.Visibility = _isAdmin ? Visibility.Visible : Visibility.Collapsed;

                //Switch to admin view mode
                if (_isAdminView)
                {
                    // Only the "on" state is applied here; the "off" template is set by
                    // AdminToggle_Checked when admin view is turned off.
                    AdminToggle.IsChecked = true;
                    AdminToggle.Template = this.FindResource("ToggleButtonTemplateOn") as ControlTemplate;
                }

                //generate the controls for settings
                CreateControlsFromSettingsXml(settingXml);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {methodName}", nameof(LoadControls));
            }
        }

        /// <summary>
        /// Create settings for multiple types and with included and removed combinations
        /// Dynamically create the controls objects and add them to viewmodel
        /// </summary>
        /// <param name="settingXml"></param>
        private void CreateControlsFromSettingsXml(string settingXml)
        {
            // An empty or null XML leaves SettingsViewModel.SettingsGroups and the bindings
            // unchanged.
            if (!string.IsNullOrEmpty(settingXml))
            {
                // read the xml
                XDocument xmlDoc = XDocument.Parse(settingXml);
                // Every child of every Settings element is visited, including Settings elements
                // nested deeper. A child is kept only when an element of the same name sits
                // directly under the root Settings, and choice options are read from that
                // root-level element.
                ObservableCollection<SettingsObject> controls = new ObservableCollection<SettingsObject>();

                //only iterate the inner most elements - excluding the root xml tags
                foreach (var innerMostElement in xmlDoc.Descendants("Settings").Elements())
                {
                    //only get the elements with same path of settingsXml - some settings xmls does not have its child elements
                    var element = xmlDoc.Element("Settings")?.Element(innerMostElement.Name);
                    // Children with no same-named element directly under the root are skipped
                    // entirely.
                    if (element != null)
                    {
                        // A Value attribute wins. Otherwise the first node of a child Value
                        // element is used: its text for plain content, or its serialized markup
                        // when it holds an element.
                        string value = string.Empty;
                        if (innerMostElement.Attribute("Value") != null)
                        {
                            value = innerMostElement.Attribute("Value")?.Value;
                        }
                        else
                        {
                            value = innerMostElement.Element("Value")?.FirstNode?.ToString();
                        }
                        string displayName = innerMostElement.Attribute("DisplayName")?.Value;

                        // The DisplayName attribute is a resource key looked up in the current
                        // culture; if no translation is found, the key itself is shown.
                        string trans = CytefenResource.ResourceManager.GetString(displayName, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
                        if (string.IsNullOrEmpty(trans))
                            trans = displayName;


                        // All attribute values are kept as raw strings here and converted to bool
                        // or int only where they are used below.
                        SettingAttributes objAttributes = new SettingAttributes()
                        {
                            Name = innerMostElement.Name.ToString(),
                            Enabled = innerMostElement.Attribute("EnabledForUser")?.Value,
                            Invoenabled = innerMostElement.Attribute("EnabledForUserForTenantAdmin")?.Value,
                            IsAdminSetting = innerMostElement.Attribute("IsAdminSetting")?.Value,
                            Type = innerMostElement.Attribute("Type")?.Value,
                            Value = value,
                            DisplayName = trans,
                            Group = innerMostElement.Attribute("Group")?.Value,
                            IsVisible = innerMostElement.Attribute("IsVisible")?.Value
                        };

                        // Entitlement check
                        bool isEnabled = false;
                        bool isVisible = true;
                        // Convert.ToBoolean of a null string is false, so a setting with no
                        // IsVisible attribute is hidden. A value other than true or false throws,
                        // which LoadControls catches and logs.
                        isVisible = Convert.ToBoolean(objAttributes.IsVisible);

                        // In admin view, EnabledForUserForTenantAdmin alone decides. In user view,
                        // EnabledForUser must also be true. For example, tenant-admin="true" with
                        // user="false" shows in admin view but not in user view.
                        if (_isAdminView)
                        {
                            if (Convert.ToBoolean(objAttributes.Invoenabled))
                                isEnabled = true;
                        }
                        else
                        {
                            if (Convert.ToBoolean(objAttributes.Invoenabled) &&
                                Convert.ToBoolean(objAttributes.Enabled))
                                isEnabled = true;
                        }

                        // Only enabled, visible entries with a Type produce a control; unknown
                        // Type values fall through the switch and produce nothing.
                        if (isEnabled && objAttributes.Type != null && isVisible)
                        {
                            //get the toggle button visisblty and enable/disable values
                            (bool, bool)
                                toggleButtonStatusValues = GetSettingToggleVisibilityValues(objAttributes);
                            bool isToggleVisible = toggleButtonStatusValues.Item1;
                            bool isToggleEnabled = toggleButtonStatusValues.Item2;

                            // Type matching is case-insensitive because of ToLower; "Choice" and
                            // "choice" are treated the same.
                            switch (objAttributes.Type.ToLower())
                            {
                                // Options come from the children of the Options elements below the
                                // matching root-level element. Each option must carry both Value
                                // and DisplayName attributes, because both are read without a null
                                // check.
                                case "choice": // Radio button
                                // get the list of all "Parent" nodes
                                var choiceOptions = element.Descendants("Options").Elements().Select(option => new
                                {
                                    Value = option.Attribute("Value").Value,
                                    DisplayNameKey = option.Attribute("DisplayName").Value
                                }).ToList();

                                ObservableCollection<Choice> choices = new ObservableCollection<Choice>();
                                // An option is selected by an exact, case-sensitive string match
                                // with the setting's value; for example, a value "de" selects the
                                // option whose Value is "de". Untranslated option names fall back
                                // to the raw Value.
                                for (int i = 0; i < choiceOptions.Count; i++)
                                {
                                    //Check for drop down value
                                    Boolean optionSelected = objAttributes.Value == choiceOptions[i].Value ? true : false;
                                    string Option = choiceOptions[i].Value;
                                    string disPlayNameKey = choiceOptions[i].DisplayNameKey;
                                    string disPlayName = CytefenResource.ResourceManager.GetString(disPlayNameKey, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
                                    if (string.IsNullOrEmpty(disPlayName))
                                        disPlayName = Option;

                                    Choice choice = new Choice(Option, disPlayName, objAttributes.Name)
                                    {
                                        IsSelected = optionSelected
                                    };
                                    choices.Add(choice);
                                }

                                // Each radio group is wired so that checking an option only
                                // updates the model, clicking it saves the value, and its toggle
                                // saves whether users may edit it.
                                RadioButtonSettingsObject radioButton = new RadioButtonSettingsObject()
                                {
                                    Choices = choices,
                                    Name = objAttributes.DisplayName,
                                    SettingGroupName = objAttributes.Group,
                                    IsToggleEnabled = isToggleEnabled,
                                    IsToggleVisible = isToggleVisible,
                                    TagName = objAttributes.Name,
                                    Order = Convert.ToInt32(objAttributes.Order),
                                    OnChecked = RadioButtonNew_Checked,
                                    UnChecked = RadioButtonNew_UnChecked,
                                    OnClick = RadioButtonNew_Click,
                                    ToggleOnChecked = ToggleButtonRadio_Checked
                                };

                                controls.Add(radioButton);
                                break;
                                // Boolean settings reuse the radio control with two fixed options
                                // "true" and "false". Matching is case-sensitive, so a stored
                                // "True" leaves neither option selected.
                                case "boolean":
                                // Default options for  boolean
                                var options = new[]
                                {
                                    new    { Value = "true", DisplayNameKey = "Settings_Option_True"},
                                    new    { Value = "false", DisplayNameKey = "Settings_Option_False"}
                                }.ToList();

                                ObservableCollection<Choice> combo = new ObservableCollection<Choice>();
                                for (int i = 0; i < options.Count; i++)
                                {

                                    //Check for drop down values
                                    Boolean optionSelected = objAttributes.Value == options[i].Value ? true : false;
                                    string option = options[i].Value;
                                    string dispName = options[i].DisplayNameKey;
                                    string trnslDsplyName = CytefenResource.ResourceManager.GetString(dispName, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
                                    if (string.IsNullOrEmpty(trnslDsplyName))
                                        trnslDsplyName = option;
                                    Choice choiceCombo = new Choice(option, trnslDsplyName, objAttributes.Name)
                                    {
                                        IsSelected = optionSelected
                                    };
                                    combo.Add(choiceCombo);
                                }
                                RadioButtonSettingsObject radioButtonBoolean = new RadioButtonSettingsObject()
                                {
                                    Choices = combo,
                                    Name = objAttributes.DisplayName,
                                    SettingGroupName = objAttributes.Group,
                                    IsToggleEnabled = isToggleEnabled,
                                    IsToggleVisible = isToggleVisible,
                                    TagName = objAttributes.Name,
                                    Order = Convert.ToInt32(objAttributes.Order),
                                    OnChecked = RadioButtonNew_Checked,
                                    UnChecked = RadioButtonNew_UnChecked,
                                    OnClick = RadioButtonNew_Click,
                                    ToggleOnChecked = ToggleButtonRadio_Checked
                                };
                                controls.Add(radioButtonBoolean);
                                break;
                                case "toggle":
                                // Toggle settings bind IsSelected to the parsed value; both the
                                // checked and unchecked handlers save immediately.
                                ToggleButtonSettingsObject togglebutton = new ToggleButtonSettingsObject()
                                {
                                    Name = objAttributes.DisplayName,
                                    SettingGroupName = objAttributes.Group,
                                    IsToggleEnabled = isToggleEnabled,
                                    IsToggleVisible = isToggleVisible,
                                    TagName = objAttributes.Name,
                                    IsSelected = Convert.ToBoolean(objAttributes.Value),
                                    Order = Convert.ToInt32(objAttributes.Order),
                                    OnChecked = ToggleButtonNew_Checked,
                                    UnChecked = ToggleButtonNew_UnChecked
                                };

                                controls.Add(togglebutton);
                                break;

                                // Single-line text is saved on Enter or on losing focus through
                                // the same TextBoxSave path.
                                case "textbox":
                                TextBoxSettingsObject textbox = new TextBoxSettingsObject()
                                {
                                    Name = objAttributes.DisplayName,
                                    SettingGroupName = objAttributes.Group,
                                    IsToggleEnabled = isToggleEnabled,
                                    IsToggleVisible = isToggleVisible,
                                    TagName = objAttributes.Name,
                                    TextValue = objAttributes.Value,
                                    Order = Convert.ToInt32(objAttributes.Order),
                                    OnKeyDown = TextBox_OnKeyDown,
                                    OnLostFocus = TextBox_OnLostFocus,
                                    ToggleOnChecked = ToggleButtonRadio_Checked
                                };

                                controls.Add(textbox);
                                break;
                                // Notes use the same text object and handlers as textbox, made
                                // multi-line with a minimum height of 80 and a vertical scroll
                                // bar.
                                case "note":
                                TextBoxSettingsObject textboxNote = new TextBoxSettingsObject()
                                {
                                    Name = objAttributes.DisplayName,
                                    SettingGroupName = objAttributes.Group,
                                    IsToggleEnabled = isToggleEnabled,
                                    IsToggleVisible = isToggleVisible,
                                    TagName = objAttributes.Name,
                                    TextValue = objAttributes.Value,
                                    Order = Convert.ToInt32(objAttributes.Order),
                                    AcceptsReturn = true,
                                    MinHeight = 80,
                                    VerticalScrollBarVisibility = true,
                                    OnKeyDown = TextBox_OnKeyDown,
                                    OnLostFocus = TextBox_OnLostFocus,
                                    ToggleOnChecked = ToggleButtonRadio_Checked

                                };

                                controls.Add(textboxNote);
                                break;
                                case "companylinks":
                                // The load is waited on synchronously here because this method
                                // itself is not async.
                                ICompanyLinkList companyLinks = QuickAccessAddInController.Instance.LoadCompanyLinksAsync().Result;
                                // Iterating over a ToList copy allows OneDrive entries to be
                                // removed from the original list during the loop; those entries
                                // are never shown in the settings.
                                foreach (var cl in companyLinks.ToList())
                                {
                                    if (cl.ShowSitesType == "OneDrive")
                                    {
                                        companyLinks.Remove(cl);
                                    }
                                }

                                // The task pane's shared CompanyLinksSettingsObject is updated in
                                // place and reused rather than creating a new one, so other code
                                // holding that instance sees the same links and handlers.
                                Globals.ThisAddIn.TpControl.CompanyLinksSettingsObject.CompanyLinks = companyLinks;
                                CompanyLinksSettingsObject companyLinksSettings = Globals.ThisAddIn.TpControl.CompanyLinksSettingsObject;
                                companyLinksSettings.Name = objAttributes.DisplayName;
                                companyLinksSettings.SettingGroupName = objAttributes.Group;
                                companyLinksSettings.TagName = objAttributes.Name;
                                companyLinksSettings.Order = Convert.ToInt32(objAttributes.Order);
                                companyLinksSettings.CreateCompanyLink = CreateCompanyLinkPopUp_Create;
                                companyLinksSettings.DeleteCompanyLink = CompanyLinks_Delete;
                                controls.Add(Globals.ThisAddIn.TpControl.CompanyLinksSettingsObject);
                                break;
                                case "checkboxlist":
                                // The add-in's shared AdminQuickAccessItemList is relabelled in
                                // place. There is no key fallback here, so an item whose key has
                                // no resource gets a null name.
                                ObservableCollection<CheckBoxItem> checkBoxItems = Globals.ThisAddIn.AdminQuickAccessItemList;
                                foreach (var item in checkBoxItems)
                                {
                                    string dsrName = item.Key;
                                    string trnslDsplyName = CytefenResource.ResourceManager.GetString(dsrName, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
                                    item.Name = trnslDsplyName;
                                }

                                // The new object is also stored in QuckAccessSettingsObject before
                                // being added to the controls.
                                QuickAccessSettingsObject quickAccessSettings = QuckAccessSettingsObject = new QuickAccessSettingsObject()
                                {
                                    Name = objAttributes.DisplayName,
                                    SettingGroupName = objAttributes.Group,
                                    TagName = objAttributes.Name,
                                    Order = Convert.ToInt32(objAttributes.Order),
                                    Choices = checkBoxItems,
                                    IsSaveButtonVisible = true,
                                    OnClick = QuickAccessSettingsSave_Click
                                };

                                controls.Add(quickAccessSettings);
                                break;
                            }
                        }
                    }
                }

                //arrange the controls to define groups
                List<List<SettingsObject>> sortedControls = controls.GroupBy(u => u.SettingGroupName)
                    .Select(grp => grp.ToList())
                    .ToList();

                // GroupBy keeps groups and their members in first-appearance order, so controls
                // show in XML order; the Order value is copied but not used for sorting here.
                ObservableCollection<SettingsGroup> objSettingsGroup = new ObservableCollection<SettingsGroup>();

                foreach (var sortedControlGroup in sortedControls)
                {
                    //add sorted
                    SettingsGroup settingsGroup = new SettingsGroup();

                    ObservableCollection<ISettingsObject> objSettingsObject = new ObservableCollection<ISettingsObject>();

                    // Every group has at least one member, so index 0 is always present; its group
                    // key is translated with a fallback to the raw key.
                    string objSettingsGroupKey = sortedControlGroup[0].SettingGroupName;
                    string objSettingGroupValue = CytefenResource.ResourceManager.GetString(objSettingsGroupKey, new CultureInfo(CytefenConnectContext.Instance.CurrentCulture));
                    if (string.IsNullOrEmpty(objSettingGroupValue))
                        objSettingGroupValue = objSettingsGroupKey;

                    settingsGroup.SettingGroupName = objSettingGroupValue;

                    foreach (var sortedControl in sortedControlGroup)
                    {
                        objSettingsObject.Add(sortedControl);
                    }

                    settingsGroup.SettingsObjects = objSettingsObject;
                    objSettingsGroup.Add(settingsGroup);
                }

                this.SettingsViewModel.SettingsGroups = objSettingsGroup;
                // DataContext is reset to null before being set back to this, so the bindings
                // re-evaluate even though the object itself is unchanged.
                Root.DataContext = null;
                Root.DataContext = this;

            }

        }

        /// <summary>
        /// Saves the Quick Access checkbox list as one XML value. The list is read from the
        /// template behind the Save button, each item is numbered by its position, the result is
        /// serialized, namespaces are stripped, and it is stored under the "QuickAccess" tag.
        /// Errors are logged, and the progress bar is hidden in every case.
        /// </summary>
        private async void QuickAccessSettingsSave_Click(object sender, EventArgs e)
        {
            try
            {
                ShowProgressBar();
                Button btnSave = (Button)sender;
                IQuickAccessSettingsObject objQuickAccess = null;
                // The button's DataContext is the QuickAccessSettingTemplate, whose own
                // DataContext is the settings object; any other DataContext means nothing is
                // saved.
                if (btnSave.DataContext is QuickAccessSettingTemplate template)
                {
                    objQuickAccess = (QuickAccessSettingsObject)template.DataContext;

                    if (objQuickAccess != null)
                    {
                        List<QuickAccessOption> quickAccessOptions = new List<QuickAccessOption>();
                        QuickAccessOptions options = new QuickAccessOptions();

                        // Order follows list position starting at 1; for three items checked,
                        // unchecked, checked the output is Order 1/2/3 with IsSelected
                        // true/false/true.
                        int order = 1;
                        foreach (var checkboxItem in objQuickAccess.Choices)
                        {
                            QuickAccessOption option = new QuickAccessOption()
                            {
                                IsSelected = checkboxItem.IsChecked,
                                Name = checkboxItem.Key,
                                Order = order
                            };
                            order++;
                            quickAccessOptions.Add(option);
                        }
                        options.QuickAccessOption = quickAccessOptions;

                        // XmlSerializer adds the xsi and xsd namespace declarations to the root
                        // element; these are stripped by RemoveAllNamespaces before the value is
                        // stored.
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(QuickAccessOptions));

                        var xml = "";

                        using (var sww = new StringWriter())
                        {
                            using (XmlWriter writer = XmlWriter.Create(sww))
                            {
                                xmlSerializer.Serialize(writer, options);
                                xml = sww.ToString(); // Your XML

                                xml = RemoveAllNamespaces(xml);

                                // The existing XML passed on the save matches the current view, in
                                // the same way as the other save handlers.
                                string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
                                if (_isAdminView)
                                {
                                    existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
                                }
                                // The value is saved with SourceControlType.Textbox, the same type
                                // the text settings use.
                                await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, "QuickAccess", xml, SourceControlType.Textbox, existingSettings).ConfigureAwait(false);

                                await OverweightSettingsLoader.LoadSettingsAsync(true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
            finally
            {
                HideProgressBar();
            }
        }

        /// <summary>
        /// Recursively rebuilds an element using only local names. A leaf element keeps its value
        /// and copies its attributes; an element with children keeps only its rebuilt children and
        /// loses its own attributes. So a root carrying xmlns:xsi with child elements comes out as
        /// a bare root.
        /// </summary>
        private static XElement RemoveAllNamespaces(XElement xmlDocument)
        {
            if (!xmlDocument.HasElements)
            {
                XElement xElement = new XElement(xmlDocument.Name.LocalName);
                xElement.Value = xmlDocument.Value;

                foreach (XAttribute attribute in xmlDocument.Attributes())
                {
                    xElement.Add(attribute);
                }

                return xElement;
            }
            return new XElement(xmlDocument.Name.LocalName, xmlDocument.Elements().Select(el => RemoveAllNamespaces(el)));
        }

        /// <summary>
        /// String overload: parses, strips namespaces, and re-serializes. Any XML declaration is
        /// dropped because XElement.ToString does not emit one; malformed input throws XmlException
        /// from XElement.Parse.
        /// </summary>
        public static string RemoveAllNamespaces(string xmlDocument)
        {
            return RemoveAllNamespaces(XElement.Parse(xmlDocument)).ToString();
        }

        /// <summary>
        /// Generic XmlSerializer helper; input that does not match T's shape makes Deserialize
        /// throw InvalidOperationException.
        /// </summary>
        public T Deserialize<T>(string input) where T : class
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));

            using (StringReader sr = new StringReader(input))
            {
                return (T)ser.Deserialize(sr);
            }
        }

        /// <summary>
        /// Returns (toggle visible, toggle enabled) for a setting's per-user toggle. The toggle is
        /// shown only in admin view, for settings enabled for the tenant admin that are explicitly
        /// marked IsAdminSetting="false"; a missing IsAdminSetting counts as an admin setting. The
        /// enabled state then follows EnabledForUser, so for example "true"/"false"/"false" in
        /// admin view gives (true, false).
        /// </summary>
        private (bool, bool) GetSettingToggleVisibilityValues(SettingAttributes objAttributes)
        {
            bool cytefenEnabled = false;
            bool isAdminSetting = true;
            bool isToggleVisible = false;
            bool isToggleEnabled = false;

            // The null check comes first, so a missing attribute leaves the flag false instead of
            // being converted.
            if (objAttributes.Invoenabled != null && Convert.ToBoolean(objAttributes.Invoenabled))
                cytefenEnabled = true;

            if (objAttributes.IsAdminSetting != null && !Convert.ToBoolean(objAttributes.IsAdminSetting))
                isAdminSetting = false;

            // Outside admin view both values stay false, so user view never shows the toggle.
            if (_isAdminView && cytefenEnabled && !isAdminSetting)  // Add option to see user only settings in admin view
            {
                isToggleVisible = true;

                if (objAttributes.Enabled != null && Convert.ToBoolean(objAttributes.Enabled))
                    isToggleEnabled = true;
            }


            return (isToggleVisible, isToggleEnabled);
        }

        /// <summary>
        /// when a radio button selected/checked then save the value to db
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RadioButtonNew_Click(object sender, EventArgs e)
        {
            // Saves the clicked radio option's Id under the group's tag, reloads the settings and
            // shows the banner. When the tag is "Language", the new language is also written to
            // the language cache.
            string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
            if (_isAdminView)
            {
                existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
            }
            ShowProgressBar();

            // Any sender that is not a RadioButton returns here, before any save.
            if (!(sender is RadioButton RButton)) return;

            var data = (Choice)RButton.DataContext;
            if (data != null)
                data.IsSelected = true;

            //PersistSaveSettings
            if (data != null)
                await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, data.TagName, data.Id, SourceControlType.RadioButton, existingSettings).ConfigureAwait(false);

            // The reload runs after the save completes, so the cached settings include the new
            // value.
            await OverweightSettingsLoader.LoadSettingsAsync(true);

            // The language cache is written only after the settings reload, and only for the
            // "Language" tag.
            if (data.TagName == "Language")
                LanguageController.Instance.SaveLanguageToCache(data.Id);

            HideProgressBar();
            ShowUpdateSettingsNotification();
        }

        /// <summary>
        /// when the customer data context is set or changed to a new one and its checked status
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RadioButtonNew_Checked(object sender, EventArgs e)
        {
            // Only keeps the Choice model's IsSelected in step with the button's checked state;
            // nothing is saved here.
            RadioButton RButton = sender as RadioButton;
            if (RButton == null)
            {
                return;
            }

            var data = (Choice)RButton.DataContext;
            if (data != null)
                data.IsSelected = true;
        }

        /// <summary>
        /// Counterpart of RadioButtonNew_Checked: clears IsSelected on the model and saves nothing.
        /// </summary>
        private void RadioButtonNew_UnChecked(object sender, EventArgs e)
        {
            RadioButton RButton = sender as RadioButton;
            if (RButton == null)
            {
                return;
            }

            var data = (Choice)RButton.DataContext;
            if (data != null)
                data.IsSelected = false;
        }
        /// <summary>
        /// Handles a per-user toggle on radio or text settings in admin view. It stores the checked
        /// state on the settings object and saves "true" or "false" under the setting's tag with
        /// SourceControlType.Checkbox, which sets it apart from the value saves of the same tag.
        /// </summary>
        private async void ToggleButtonRadio_Checked(object sender, RoutedEventArgs e)
        {
            ShowProgressBar();
            string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
            if (_isAdminView)
            {
                existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
            }

            ToggleButton tgbButton = (ToggleButton)sender;

            ISettingsObject settingsObject = null;
            // The toggle's DataContext is the template, and the template's DataContext is the
            // settings object; any other template type leaves settingsObject null and skips the
            // save.
            if (tgbButton.DataContext is RadioButtonTemplate)
            {
                settingsObject = (SettingsObject)((RadioButtonTemplate)tgbButton.DataContext).DataContext;
            }
            else if(tgbButton.DataContext is TextBoxTemplate)
            {
                settingsObject = (SettingsObject)((TextBoxTemplate)tgbButton.DataContext).DataContext;
            }

            // IsChecked is turned into text and parsed back, so a checked button gives true and an
            // unchecked one gives false.
            if (settingsObject != null)
                settingsObject.IsToggleEnabled = bool.Parse(tgbButton.IsChecked.ToString());

            if (settingsObject != null)
                await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, settingsObject.TagName, tgbButton.IsChecked.ToString().ToLower(), SourceControlType.Checkbox, existingSettings).ConfigureAwait(false);

            // The reload and notification run even when no settings object was found.
            await OverweightSettingsLoader.LoadSettingsAsync(true);
            HideProgressBar();
            ShowUpdateSettingsNotification();
        }

        /// <summary>
        /// Unchecking a radio-group toggle saves false through the shared RadioToggleChange path.
        /// </summary>
        private void ToggleButtonRadio_UnChecked(object sender, RoutedEventArgs e)
        {
            RadioToggleChange(sender, e, false);
        }

        /// <summary>
        /// Saves a toggle-type setting's own value as "true" or "false" after copying it onto
        /// IsSelected.
        /// </summary>
        private async void ToggleButtonNew_Checked(object sender, RoutedEventArgs e)
        {
            ShowProgressBar();
            string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
            if (_isAdminView)
            {
                existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
            }

            ToggleButton tgbButton = (ToggleButton)sender;

            // The object is reached through the ToggleButtonTemplate DataContext chain, as in the
            // other toggle handlers.
            ToggleButtonSettingsObject settingsObject = (ToggleButtonSettingsObject)((ToggleButtonTemplate)tgbButton.DataContext).DataContext;
            if (settingsObject != null)
                settingsObject.IsSelected = bool.Parse(tgbButton.IsChecked.ToString());

            if (settingsObject != null)
                await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, settingsObject.TagName, tgbButton.IsChecked.ToString().ToLower(), SourceControlType.Checkbox, existingSettings).ConfigureAwait(false);
            await OverweightSettingsLoader.LoadSettingsAsync(true);
            HideProgressBar();
            ShowUpdateSettingsNotification();
        }

        /// <summary>
        /// Saves "false" for a toggle-type setting. Unlike the checked handler, it shows no
        /// progress bar, and errors from the save or reload are logged without stopping the banner.
        /// </summary>
        private async void ToggleButtonNew_UnChecked(object sender, RoutedEventArgs e)
        {
            string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
            if (_isAdminView)
            {
                existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
            }

            ToggleButton tgbButton = (ToggleButton)sender;

            ToggleButtonSettingsObject settingsObject = (ToggleButtonSettingsObject)((ToggleButtonTemplate)tgbButton.DataContext).DataContext;

            // The model is cleared before the save, so the control stays unchecked even when the
            // save fails.
            if (settingsObject != null)
                settingsObject.IsSelected = false;

            try
            {
                if (settingsObject != null)
                    await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, settingsObject.TagName, "false", SourceControlType.Checkbox, existingSettings).ConfigureAwait(false);
                await OverweightSettingsLoader.LoadSettingsAsync(true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {methodName}", nameof(ToggleButtonNew_UnChecked));
            }

            ShowUpdateSettingsNotification();
        }

        /// <summary>
        /// Shared path for a radio-group per-user toggle: it sets IsToggleEnabled, saves the
        /// lower-cased bool under the setting's tag as a Checkbox value, reloads the settings and
        /// shows the banner.
        /// </summary>
        private async void RadioToggleChange(object sender, RoutedEventArgs e, bool isEnabled)
        {
            ShowProgressBar();
            string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
            if (_isAdminView)
            {
                existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
            }

            ToggleButton tgbButton = (ToggleButton)sender;

            // This path expects a RadioButtonTemplate as the toggle's DataContext.
            RadioButtonSettingsObject settingsObject = (RadioButtonSettingsObject)((RadioButtonTemplate)tgbButton.DataContext).DataContext;

            if (settingsObject != null)
                settingsObject.IsToggleEnabled = isEnabled;

            if (settingsObject != null)
                await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, settingsObject.TagName, isEnabled.ToString().ToLower(), SourceControlType.Checkbox, existingSettings).ConfigureAwait(false);

            await OverweightSettingsLoader.LoadSettingsAsync(true);
            HideProgressBar();
            ShowUpdateSettingsNotification();
        }
        /// <summary>
        /// Handles the admin toggle in both directions by reading IsChecked. It swaps the toggle
        /// template, records admin mode in the context, and rebuilds the controls and company area
        /// from the XML for the new mode.
        /// </summary>
        private async void AdminToggle_Checked(object sender, RoutedEventArgs e)
        {
            ShowProgressBar();
            ToggleButton tb = (ToggleButton)sender;
            string themeValue;
            // A null IsChecked counts as off.
            if (tb.IsChecked == true)
            {
                themeValue = "ToggleButtonTemplateOn";
                _isAdminView = true;
            }
            else
            {
                themeValue = "ToggleButtonTemplateOff";
                _isAdminView = false;
            }

            tb.Template = this.FindResource(themeValue) as ControlTemplate;

            // The context flag is set before LoadResult, so code reading IsAdminModeEnabled during
            // the rebuild sees the new mode.
            CytefenConnectContext.Instance.IsAdminModeEnabled = _isAdminView;
            LoadResult();
            LoadMultiCompanyControls();

            HideProgressBar();
        }
        #region Change Theme

        private async void BtnChangeTheme_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion Change Theme

        #region Exit
        /// <summary>
        /// Shows or hides the task pane form through the thread-safe visibility helper.
        /// </summary>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            AdxOlFormVisibilityExtensions.ToggleFormVisibilityThreadSafe(Globals.ThisAddIn.TpControl);
        }

        #endregion Exit

        /// <summary>
        /// Update the cache in the database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async  void RefreshCache_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The refresh runs only when the user confirms with "Yes". The outer try covers
                // only showing the dialog; failures during the refresh are handled inside the
                // callback.
                ModalPopUpHelper.ShowConfirmationMessage(CytefenResource.ClearCacheWarningMessage, CytefenResource.ClearCacheTitle, "Yes", "No", async _ => {
                    try
                    {
                        //Hide the task task until the cache update is completed. This is done to avoid unwanted crash
                        Dispatcher.Invoke(() =>
                        {
                            // The pane shows its loader for the whole refresh and hides it in the
                            // finally block below, whether the refresh succeeds or fails.
                            Globals.ThisAddIn.TpControl.ShowLoader();
                        }
                        );

                        // Rebuilds every local file cache for the connected customer and user,
                        // using the add-in's data source provider and case bucket list.
                        await new LocalFileCacheController(Globals.ThisAddIn.DataSourceProvider, Globals.ThisAddIn.CaseBucketListObject, CytefenConnectContext.Instance.CustomerId, CytefenConnectContext.Instance.UserEmailId, _logger).RefreshAllLocalFileCacheAsync();

                        // Unlike the other reloads in this class, this one is called without the
                        // true argument.
                        await OverweightSettingsLoader.LoadSettingsAsync();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Something went wrong while clearing cache", "Clear Cache");
                    }
                    finally
                    {
                        Dispatcher.Invoke(() =>
                        {
                            Globals.ThisAddIn.TpControl.HideLoader();
                        }
                        );
                    }
                },
                Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            }
            catch (Exception ex)
            {
                // Only reached if creating or showing the confirmation dialog fails; it uses a
                // plain MessageBox instead of the modal helper.
                _logger?.LogError(ex.ToString());
                MessageBox.Show("Something went wrong while clearing local cache.");
            }

        }
        #region For top bar buttons - About us, Support, Feedback

        #region About Us
        /// <summary>
        /// Show the about us modal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAboutUs_Click(object sender, RoutedEventArgs e)
        {
            // The dialog variable is captured by the Close button's lambda before the dialog is
            // created, so the lambda checks it for null.
            ModalDialog dialog = null;
            IDialogModel dialogModel = new DialogModel();

            dialogModel.ShowLogo = true;
            dialogModel.WindowHeader = CytefenResource.AboutUs;

            // The button only closes the dialog; the About content is purely for display.
            dialogModel.PrimaryButton = ModalPopUpHelper.CreateModalButton("Close", _ =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });

            AboutUsModal contentControl = new AboutUsModal();
            dialogModel.UserControl = contentControl;

            dialog = ModalPopUpHelper.CreateModalDialogObject(dialogModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();
        }
        #endregion About Us

        #region Show Hide ProgressBar
        /// <summary>
        /// Both helpers act on the task pane's shared loader, so a hide from any handler also hides
        /// a loader that another handler showed.
        /// </summary>
        private void ShowProgressBar()
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
        }

        private void HideProgressBar()
        {
            Globals.ThisAddIn.TpControl.HideLoader();
        }
        #endregion Show Hide ProgressBar

        #region Feedback
        /// <summary>
        /// Show the feedback modal and save the filled feedback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            // Both rating lists hold the strings "1" to "10".
            IDialogFeedback feedback = new DialogFeedback();
            feedback.ProductRatingItemCollection = new List<string> { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
            feedback.SupportRatingItemCollection = new List<string> { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
            ModalDialog dialog = null;
            IDialogModel dialogModel = new DialogModel();

            dialogModel.ShowLogo = true;
            dialogModel.WindowHeader = CytefenResource.Feedback;

            dialogModel.PrimaryButton = ModalPopUpHelper.CreateModalButton("Submit", async _ =>
            {
                try
                {
                    // A rating below 1 (nothing chosen) sets the error text and returns, so the
                    // dialog stays open with the user's input intact.
                    if (feedback.ProductRatingItemValue < 1 || feedback.SupportRatingItemValue < 1)
                    {
                        feedback.ErrorText = CytefenResource.FeedbackValidation;
                        return;
                    }

                    // The dialog is closed before submitting, so the loader shows over the task
                    // pane rather than over the dialog.
                    if (dialog != null)
                    {
                        dialog.Close();
                    }

                    Dispatcher.Invoke(() =>
                    {
                        ShowProgressBar();
                    });

                    // ConfigureAwait(false) lets the continuation run off the UI thread, which is
                    // why the following UI calls are wrapped in Dispatcher.Invoke.
                    await FeedbackController.SubmitFeedbackValueAsync(_userDetail, Convert.ToInt32(feedback.ProductRatingItemValue), Convert.ToInt32(feedback.SupportRatingItemValue), feedback.Suggestions, feedback.Comments).ConfigureAwait(false);
                    Dispatcher.Invoke(() =>
                    {
                        HideProgressBar();
                    });
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "[Feedback_Click] error");
                    Dispatcher.Invoke(() =>
                    {
                        HideProgressBar();
                        ModalPopUpHelper.ShowMessage(CytefenResource.GenericErrorMessage, CytefenResource.Error, currentOutlookHandle: Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    });
                }
            });

            dialogModel.SecondaryButton = ModalPopUpHelper.CreateModalButton("Cancel", _ =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            FeedbackModalPopUp contentControl = new FeedbackModalPopUp(feedback);
            dialogModel.UserControl = contentControl;

            dialog = ModalPopUpHelper.CreateModalDialogObject(dialogModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();
        }

        private void Close_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows the "settings updated" banner, starts its 5-second hide timer and raises
        /// SettingsChangedEvent, all on the UI thread. It is public, so code outside this class can
        /// also trigger it.
        /// </summary>
        public void ShowUpdateSettingsNotification()
        {
            Dispatcher?.Invoke(() =>
            {
                GrdUpdateSettingsNotification.Visibility = Visibility.Visible;
                StartTimer();
                SettingsChangedEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Each call sets the interval and starts the shared timer again, and attaches the hide
        /// handler once more.
        /// </summary>
        private void StartTimer()
        {
            _timer.Interval = TimeSpan.FromSeconds(5);
            _timer.Tick += HideUpdateSettingsNotificationAndStopTimer;
            _timer.Start();
        }

        /// <summary>
        /// Hides the banner, then stops the timer so the banner is hidden once per showing.
        /// </summary>
        private void HideUpdateSettingsNotificationAndStopTimer(object sender, EventArgs e)
        {
            HideUpdateSettingsNotifiation();
            _timer.Stop();
        }

        private void HideUpdateSettingsNotifiation()
        {
            Dispatcher?.Invoke(() =>
            {
                // Hidden rather than Collapsed keeps the banner's layout space, so the content
                // below does not shift when it disappears.
                GrdUpdateSettingsNotification.Visibility = Visibility.Hidden;
            });
        }

        #endregion Feedback
        
        #endregion For top bar buttons - About us, Support, Feedback

        #endregion Get control values from settingxml

        #region TextBoxSave

        /// <summary>
        /// Losing focus saves the text through the same path as pressing Enter.
        /// </summary>
        private async void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            TextBoxSave(sender, e);
        }

        /// <summary>
        /// Saves a text or note setting. The typed text is copied onto the settings object, stored
        /// raw under the setting's tag as a Textbox value, then settings are reloaded and the
        /// banner is shown.
        /// </summary>
        private async void TextBoxSave(object sender, RoutedEventArgs e)
        {
            ShowProgressBar();
            string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
            if (_isAdminView)
            {
                existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
            }

            TextBox txtBox = (TextBox)sender;
            // The TextBox's DataContext is the TextBoxTemplate, whose DataContext is the
            // TextBoxSettingsObject.
            TextBoxSettingsObject settingsObject = (TextBoxSettingsObject)((TextBoxTemplate)txtBox.DataContext).DataContext;
            if (settingsObject != null)
                settingsObject.TextValue = txtBox.Text;

            // PersistSaveSettings
            if (settingsObject != null)
                await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, settingsObject.TagName, txtBox.Text, SourceControlType.Textbox, existingSettings).ConfigureAwait(false);

            await OverweightSettingsLoader.LoadSettingsAsync(true);

            HideProgressBar();
            ShowUpdateSettingsNotification();
        }

        private async void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return triggers a save from the keyboard; other keys do nothing here.
            if (e.Key == Key.Return)
            {
                TextBoxSave(sender, e);
            }
        }

        #endregion

        #region CompanyLinks

        /// <summary>
        /// Create new companylink link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CompanyLinks_Create(object sender, RoutedEventArgs e)
        {
            // Saves the NewCompanyLink held on the shared company links object. A module link
            // replaces any company and personal links with the same Id and is created through the
            // license service. Any other link is resolved as a SharePoint location and either
            // updates the link with the same Id or is added as a new one. Errors are logged, and
            // the loader is hidden in every case.
            ShowProgressBar();
            try
            {
                // The list is reloaded first, so the Id lookups below run against the stored
                // links.
                Globals.ThisAddIn.TpControl.CompanyLinksSettingsObject.CompanyLinks = await QuickAccessAddInController.Instance.LoadCompanyLinksAsync();
                CompanyLinksSettingsObject companyLinksSettingsObject = Globals.ThisAddIn.TpControl.CompanyLinksSettingsObject;
                INewCompanyLink newCompanylink = companyLinksSettingsObject.NewCompanyLink;

                if (newCompanylink.Type == CompanyLinkUiTypes.CytefenModule)
                {
                    //Remove from my links
                    IMyLinkList myLinkssettingsObject = await QuickAccessAddInController.Instance.LoadMyLinksAsync();
                    // The OneDrive entry is removed only from the in-memory list of personal
                    // links.
                    IMyLink cLink = myLinkssettingsObject.Where(cl => cl.ShowSitesType == ShowSitesTypes.OneDrive).FirstOrDefault();
                    myLinkssettingsObject.Remove(cLink);

                    // Existing company links sharing the new link's Id are collected first and
                    // then removed one by one; each removal returns the rearranged XML, which is
                    // saved as admin settings.
                    var companylinklist = companyLinksSettingsObject.CompanyLinks.Where(cl => cl.Id == newCompanylink.Id).ToList();

                    string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
                    if (_isAdminView)
                    {
                        existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
                    }

                    foreach (var item in companylinklist)
                    {
                        string arrangedCompanyLinksSettingsXml = companyLinksSettingsObject.CompanyLinks.Remove(item);
                        await SettingsController.Instance.SaveSettingValueAsync(_userDetail, true, "CompanyLinks", arrangedCompanyLinksSettingsXml, SourceControlType.Textbox, "");
                    }
                    // Personal links with the same Id are removed in the same way and saved under
                    // "MyLinks".
                    if (myLinkssettingsObject != null)
                    {
                        var mylinklist = myLinkssettingsObject.Where(cl => cl.Id == newCompanylink.Id).ToList();
                        foreach (var item in mylinklist)
                        {
                            string arragedMyLinkSettingsXml = myLinkssettingsObject.Remove(item);

                            await SettingsController.Instance.SaveSettingValueAsync(_userDetail, true, "MyLinks", arragedMyLinkSettingsXml, SourceControlType.Textbox, existingSettings);
                        }
                    }

                    // For creating a new companylink of cytefen_module
                    CytefenModuleModel cytefenModuleModel = new CytefenModuleModel
                    {
                        InstallationLanguage = newCompanylink.InstallationLanguage,
                        CytefenModule = newCompanylink.CytefenModuleName,
                        CustomerId = Convert.ToInt32(CytefenConnectContext.Instance.ConnectedCompanyId),
                        TenantUrl = CytefenConnectContext.Instance.TenantUrl,
                        Name = newCompanylink.Title,
                        Name2 = newCompanylink.Title2,
                        CollectionName = newCompanylink.CollectionName,
                        CytefenModuleId = newCompanylink.Id

                    };

                    // The module link is created on the server after the old entries are removed,
                    // and then the quick-access cache and the admin settings cache are cleared.
                    await LicenseController.Instance.CreateCytefenModuleAsync(cytefenModuleModel);
                    QuickAccessCacheClearEvent?.Invoke(this, e);
                    await SettingsController.Instance.InvalidateGetSaveAdminSettingsCacheAsync(_userDetail.ClientId);
                    await QuickAccessAddInController.Instance.LoadMyLinksAsync().ConfigureAwait(true);
                    companyLinksSettingsObject.CompanyLinks = await QuickAccessAddInController.Instance.LoadCompanyLinksAsync();
                    // This reload is not awaited, so the banner below can appear before the reload
                    // completes.
                    OverweightSettingsLoader.LoadSettingsAsync(true);
                    ShowUpdateSettingsNotification();
                }
                else
                {

                    // A link that is not a module is resolved to its container location through
                    // the data source for its URL; the serialized location and its "DocIcon" field
                    // provide the stored location and icon.
                    var location = new Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation(newCompanylink.Url);
                    var containerLocation = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(location).GetContainerLocation(location);

                    var serializedlocation = containerLocation.Serialize();
                    string title = newCompanylink.Title;
                    var icon = containerLocation.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "DocIcon");
                    XElement gettersXml = null;
                    // The type defaults to SharePoint and becomes Linklist only for link-list
                    // links.
                    string linkType = CompanyLinkTypes.SharePoint;

                    string showSiteType = newCompanylink.ShowSitesType;

                    // Link-list links get the getters built from the template. Other links, except
                    // DocumentCenter ones, get their QueryXml wrapped in a Settings element.
                    // DocumentCenter links keep null settings.
                    if (newCompanylink.Type == CompanyLinkUiTypes.Linklist)
                    {
                        linkType = CompanyLinkTypes.Linklist;
                        gettersXml = CreateCompanylinkSettings(newCompanylink);

                    }
                    else if (newCompanylink.ShowSitesType != ShowSitesTypes.DocumentCenter && !string.IsNullOrEmpty(newCompanylink.QueryXml))
                    {
                        XElement element = XElement.Parse(newCompanylink.QueryXml);
                        gettersXml = new XElement("Settings", element);
                    }

                    // Nothing is saved when the location could not be serialized or the title is
                    // null.
                    if (serializedlocation != null && title != null)
                    {
                        string strIcon = "";
                        if (icon != null)
                        {
                            strIcon = await icon.GetDisplayValue() as string ?? "";
                        }

                        // if it is a company link modification.. then check for the matching company link by comparing the Ids
                        string id = newCompanylink.Id;
                        ICompanyLink settings = companyLinksSettingsObject.CompanyLinks.Where(cl => cl.Id == id).FirstOrDefault();
                        // The XML is generated before the lookup, and generated again after an
                        // in-place update, so the saved XML includes the edited fields.
                        string existingCompanyLinkSettingsXml = companyLinksSettingsObject.CompanyLinks.GenerateXml();
                        if (settings != null)
                        {
                            settings.Title = title;
                            settings.Icon = strIcon;
                            settings.Location = serializedlocation;
                            settings.Type = linkType;
                            settings.ShowSitesType = showSiteType;
                            settings.Settings = gettersXml;

                            existingCompanyLinkSettingsXml = companyLinksSettingsObject.CompanyLinks.GenerateXml();
                        }
                        else //create a new company link
                        {
                            CompanyLink companyLink = new CompanyLink(title, strIcon, serializedlocation, gettersXml, linkType, companyLinksSettingsObject.CompanyLinks, id, showSiteType, string.Empty, string.Empty, string.Empty, string.Empty);
                            // Adding a new link returns the regenerated XML for the whole list,
                            // which is what gets saved.
                            existingCompanyLinkSettingsXml = companyLinksSettingsObject.CompanyLinks.Add(companyLink);
                        }

                        string existingSettingsXml = CytefenConnectSettings.Instance.UsersettingsXml;
                        if (_isAdminView)
                        {
                            existingSettingsXml = CytefenConnectSettings.Instance.AdminsettingsXml;
                        }

                        // The whole company link list is saved as one value under the shared
                        // object's tag, with the CompanyLinks source type.
                        await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, companyLinksSettingsObject.TagName, existingCompanyLinkSettingsXml, SourceControlType.CompanyLinks, existingSettingsXml).ConfigureAwait(false);

                        await SettingsController.Instance.InvalidateGetSaveAdminSettingsCacheAsync(_userDetail.ClientId);

                        // This reload runs without being awaited, like the reload in the module
                        // branch.
                        OverweightSettingsLoader.LoadSettingsAsync(true);

                        ShowUpdateSettingsNotification();
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in while creating companylink", nameof(CompanyLinks_Create));
            }
            finally
            {

                HideProgressBar();
            }
        }


        /// <summary>
        /// Creates the XElement object for post fix and location lookup field xml
        /// </summary>
        /// <param name="url">Url of the company link</param>
        /// <param name="postFixString">Postfix string which can be pipe seperated</param>
        /// <param name="locationLookupFieldString"></param>
        /// <returns></returns>
        private XElement CreateCompanylinkSettings(string url, string postFixString, string locationLookupFieldString)
        {
            // Builds the location settings XML from the embedded LocationSettings.xml template.
            // The template's Getters element is kept, and one extra getter is appended for each
            // pipe-separated lookup field, paired with the postfix at the same position.
            XElement element = null;
            var url4CompanyLink = new Uri("pack://application:,,,/Cytefen.Connect.Outlook.VSTOAddIn;component/CompanyLinksXml/LocationSettings.xml");
            var streamInfo = Application.GetResourceStream(url4CompanyLink);
            element = XElement.Load(new StreamReader(streamInfo.Stream));

            // The Getters element's serialized text is the template that BuidGetterElement parses
            // again for each new getter.
            var gettersElement = element.Element("LocationInformationBuilder")?.Element("Location")?.Element("LocationUrl")?.Element("Getters");
            var gettersString = gettersElement.ToString();

            Uri linkUri = new Uri(url);
            // The authority is the scheme, "://", the host and any non-default port; the path and
            // query are dropped.
            var authority = linkUri.Scheme + Uri.SchemeDelimiter + linkUri.Authority;

            string[] postFix = null;
            // Pairing by position with a fallback: for postfixes "a|b" and fields "F1|F2|F3", the
            // getters receive F1/a, F2/b and F3 with an empty postfix. Without a postfix string,
            // -1 leaves every postfix empty.
            int countPostFix = -1;
            if (!string.IsNullOrEmpty(postFixString))
            {
                postFix = postFixString.Split('|');
                countPostFix = postFix.Length - 1;
            }
            // Field names and postfixes are trimmed, so spaces around the pipes do not reach the
            // XML.
            var locationLookupFields = locationLookupFieldString.Split('|');

            for (int i = 0; i < locationLookupFields.Length; i++)
            {
                var strPostFix = countPostFix >= i ? postFix[i].Trim() : string.Empty;
                var fieldValue = locationLookupFields[i].Trim();
                var newGetterXml = BuidGetterElement(gettersString, strPostFix, authority, fieldValue);
                gettersElement.Add(newGetterXml);
            }
            
            return element;
        }

        /// <summary>
        /// Variant used for a NewCompanyLink. It clears the template's own getters before adding
        /// one per lookup field, and appends QueryXml to the root element rather than inside
        /// Getters.
        /// </summary>
        private XElement CreateCompanylinkSettings(INewCompanyLink newCompanyLink)
        {
            XElement element = null;
            var url4CompanyLink = new Uri("pack://application:,,,/Cytefen.Connect.Outlook.VSTOAddIn;component/CompanyLinksXml/LocationSettings.xml");
            var streamInfo = Application.GetResourceStream(url4CompanyLink);
            element = XElement.Load(new StreamReader(streamInfo.Stream));

            var gettersElement = element.Element("LocationInformationBuilder")?.Element("Location")?.Element("LocationUrl")?.Element("Getters");
            var gettersString = gettersElement.ToString();

            Uri linkUri = new Uri(newCompanyLink.Url);
            var authority = linkUri.Scheme + Uri.SchemeDelimiter + linkUri.Authority;

            var postFixString = newCompanyLink.PostFix;
            var locationLookupFields = newCompanyLink.LocationLookupField.Split('|');

            // The template text was captured before the getters are cleared, so each new getter is
            // still built from the full template.
            gettersElement.RemoveNodes();
            for (int i = 0; i < locationLookupFields.Count(); i++)
            {
                var strPostFix = string.Empty;
                if (!string.IsNullOrEmpty(postFixString))
                {
                    // The postfix string is split again on every pass and indexed by the field's
                    // position.
                    strPostFix = postFixString.Split('|')[i];
                }

                var fieldValue = locationLookupFields[i];

                var newGetterXml = BuidGetterElement(gettersString, strPostFix.Trim(), authority, fieldValue.Trim());
                gettersElement.Add(newGetterXml);
            }

            // QueryXml becomes a sibling of LocationInformationBuilder under the root.
            if (!string.IsNullOrEmpty(newCompanyLink.QueryXml))
            {
                XElement element2 = XElement.Parse(newCompanyLink.QueryXml);
                element.Add(element2);
            }

            return element;
        }

        /// <summary>
        /// Build new getter xml element using getter string template
        /// </summary>
        /// <param name="strGettersTemplate">This is the template string</param>
        /// <param name="postFix">Post Fix</param>
        /// <param name="autority">Url authority schema://FQDN</param>
        /// <param name="locationLookupField">Location lookupF for site id</param>
        /// <returns></returns>
        private XElement BuidGetterElement(string strGettersTemplate, string postFix, string autority, string locationLookupField)
        {
            // The template is parsed afresh on every call, so each returned getter is an
            // independent copy. Every descendant of the template needs a Type attribute, because
            // the filters below read it without a null check.
            var getterElement = XElement.Parse(strGettersTemplate);
            var descendant = getterElement?.Descendants();
            // Only the first descendant of each type is changed: PostFix gets the postfix,
            // EnsureAbsoluteUrl gets the authority, and FieldValue gets the lookup field.
            descendant.Where(el => el.Attribute("Type").Value == "PostFix").FirstOrDefault().Attribute("Value").Value = postFix;
            descendant.Where(el => el.Attribute("Type").Value == "EnsureAbsoluteUrl").FirstOrDefault().Attribute("Authority").Value = autority;
            descendant.Where(el => el.Attribute("Type").Value == "FieldValue").FirstOrDefault().Attribute("Field").Value = locationLookupField;
            // The first Getter child of the edited copy is returned and added to the caller's
            // Getters element.
            return getterElement.Element("Getter");
        }

        //Remove Company Links
        private void CompanyLinks_Delete(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation, then deletes the company link bound to the sender's
            // DataContext. Module links are removed by Id from both the company and the personal
            // link lists, and each result is saved. Other links remove themselves, and the
            // regenerated list is saved. Settings are reloaded afterwards, and the loader is
            // hidden in every case.
            ModalDialog dialog = null;
            // The dialog variable is captured by both buttons before the dialog exists, so each
            // checks it for null before closing.
            var diagModel = ModalPopUpHelper.CreateDialogModelObjectForDelete(CytefenResource.DeleteCompanyLinkPopup, CytefenResource.DeleteConfirmation, async _ =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }

                //show progress
                this.Dispatcher.Invoke(() =>
                {
                    Globals.ThisAddIn.TpControl.ShowLoader();
                }
                );

                try
                {
                    string existingSettings = CytefenConnectSettings.Instance.UsersettingsXml;
                    if (_isAdminView)
                    {
                        existingSettings = CytefenConnectSettings.Instance.AdminsettingsXml;
                    }

                    // The link to delete is the DataContext of the sender, which is expected to be
                    // a ComboBox.
                    ICompanyLink companyLink = (sender as ComboBox).DataContext as ICompanyLink;

                    CompanyLinksSettingsObject companyLinksSettingsObject = Globals.ThisAddIn.TpControl.CompanyLinksSettingsObject;

                    IMyLinkList myLinksSettingsObject = await QuickAccessAddInController.Instance.LoadMyLinksAsync();
                    // The OneDrive personal link is removed only from the in-memory list, when one
                    // is present.
                    IMyLink cLink = myLinksSettingsObject.Where(cl => cl.ShowSitesType == ShowSitesTypes.OneDrive).FirstOrDefault();

                    if (cLink != null)
                        myLinksSettingsObject.Remove(cLink);

                    // Module links are identified by the string "true" compared exactly here,
                    // while CreateCompanyLinkPopUp_Create compares it ignoring case.
                    if (companyLink.CytefenModule == "true") //Not method cytefen module since it is always cytefen module
                    {
                        // Every company link with the same Id is removed, and the XML returned by
                        // each removal is saved under "CompanyLinks".
                        var companylinklist = companyLinksSettingsObject.CompanyLinks.Where(cl => cl.Id == companyLink.Id).ToList();
                        foreach (var item in companylinklist)
                        {
                            string arrangedCompanyLinksSettingsXml = companyLinksSettingsObject.CompanyLinks.Remove(item);
                            await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, "CompanyLinks", arrangedCompanyLinksSettingsXml, SourceControlType.Textbox, existingSettings).ConfigureAwait(false);
                        }
                        if (myLinksSettingsObject != null)
                        {
                            var mylinklist = myLinksSettingsObject.Where(cl => cl.Id == companyLink.Id).ToList();
                            foreach (var item in mylinklist)
                            {
                                string arragedMyLinkSettingsXml = myLinksSettingsObject.Remove(item);

                                await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, "MyLinks", arragedMyLinkSettingsXml, SourceControlType.Textbox, existingSettings).ConfigureAwait(false);
                            }
                        }

                    }
                    else
                    {
                        // Other links remove themselves from their owning list; the whole list's
                        // XML is then generated again and saved under the shared object's tag.
                        companyLink.Remove();
                        string arrangedCompanyLinksSettingsXml = companyLinksSettingsObject.CompanyLinks.GenerateXml();
                        await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, companyLinksSettingsObject.TagName, arrangedCompanyLinksSettingsXml, SourceControlType.CompanyLinks, existingSettings).ConfigureAwait(false);
                    }
                    // Settings are reloaded and the banner is shown after the save in either
                    // branch.
                    await OverweightSettingsLoader.LoadSettingsAsync(true);
                    ShowUpdateSettingsNotification();

                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Something went wrong in while deleting companylink", nameof(CompanyLinks_Delete));
                }
                finally
                {
                    //hide progress
                    this.Dispatcher.Invoke(() =>
                    {
                        Globals.ThisAddIn.TpControl.HideLoader();
                    }
                    );
                }
            }, _ =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });

            //Create the modal pop up with the original size
            dialog = ModalPopUpHelper.CreateModalDialogObject(diagModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();
        }

        #endregion CompanyLinks


        #region My Links
        /// <summary>
        /// Chooses the admin or the user settings XML according to _isAdminView and rebuilds the
        /// controls on the UI thread. The XML is read before dispatching, so the view mode at call
        /// time decides which XML is used.
        /// </summary>
        public void LoadResult()
        {
            string settingsXml;
            try
            {
                settingsXml = CytefenConnectSettings.Instance.UsersettingsXml;
                if (_isAdminView)
                {
                    settingsXml = CytefenConnectSettings.Instance.AdminsettingsXml;
                }
                

                // The null-conditional dispatcher call skips the rebuild entirely when no
                // dispatcher is available.
                Dispatcher?.Invoke(() =>
                {
                    LoadControls(settingsXml);

                    GridParent.Visibility = Visibility.Visible;
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {methodName}", nameof(LoadResult));
            }
        }

        /// <summary>
        /// Decides whether the company switch and join area is shown. In admin view it is always
        /// loaded; in user view it is loaded only when at least one of the user's companies allows
        /// it through its admin setting.
        /// </summary>
        public async void LoadMultiCompanyControls()
        {

            // Checks each of the user's companies in turn and returns true at the first company
            // whose "ShowMultiCompanyOption" admin setting is true. It returns false when the
            // company list is null or no company allows it.
            async Task<bool> IsAllowedToViewCompanySettings()
            {
                if (Globals.ThisAddIn.UserAllCompanies == null)
                {
                    return false;
                }

                foreach (var company in Globals.ThisAddIn.UserAllCompanies)
                {
                    var customerId = Tools.GetClientId(company.CustomerId);
                    // Quotation marks are stripped before conversion, so a stored value "\"true\""
                    // reads as true; a null or empty value converts to false.
                    bool result = Convert.ToBoolean((await SettingsController
                        .Instance.GetSettingTagValueAsync(CytefenConnectContext.Instance.UserEmailId, customerId, true, "ShowMultiCompanyOption", company.CustomerId)).Replace("\"", ""));
                    if (result)
                    {
                        return result;
                    }
                }
                
                return false;
            }

            // The permission check finishes before anything is dispatched, so the UI thread is not
            // held during the per-company lookups.
            var isAllowedMultiCompany = await IsAllowedToViewCompanySettings();

            Dispatcher?.Invoke(() =>
            {
                // In user view without permission, the area is collapsed directly instead of
                // calling LoadCompanySettings.
                if (!_isAdminView)
                {
                    if (isAllowedMultiCompany)
                    {
                        LoadCompanySettings();
                    }
                    else
                    {
                        GrdCompanySettings.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    LoadCompanySettings();
                }
            });
        }

        /// <summary>
        /// Raises CollapseTaskPaneEvent; it is virtual so a subclass can change how the event is
        /// raised.
        /// </summary>
        protected virtual void CollapseTaskPane(EventArgs e)
        {
            CollapseTaskPaneEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Opens the company link dialog. When the event's Source is an existing ICompanyLink, the
        /// dialog is filled in for editing; otherwise it starts empty for creating a link.
        /// </summary>
        public void CreateCompanyLinkPopUp_Create(object sender, RoutedEventArgs e)
        {
            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
            // A null Source or a Source that is not an ICompanyLink leaves the dialog blank, which
            // ShowCompanyLinkPopUp treats as create mode because Id is empty.
            ICompanyLink companyLink = e.Source as ICompanyLink;
            ICompanyLinkPopUp compPopUp = CompanyLinksController.Instance.CreateCompanyLinkObjectForNew();

            if (companyLink != null)
            {
                compPopUp.Id = companyLink.Id;
                compPopUp.CompanyLinkTitle = companyLink.Title;

                // The module flag takes priority over Type. For example, a link with CytefenModule
                // "TRUE" and Type Linklist opens as a module link, and any unrecognized type opens
                // as SharePoint.
                if (string.Equals(companyLink.CytefenModule, "true", StringComparison.OrdinalIgnoreCase))
                {
                    compPopUp.LinkTypeSelectedValue = CompanyLinkUiTypes.CytefenModule;
                }
                else if (string.Equals(companyLink.Type, CompanyLinkTypes.Linklist, StringComparison.OrdinalIgnoreCase))
                {
                    compPopUp.LinkTypeSelectedValue = CompanyLinkUiTypes.Linklist;
                }
                else
                {
                    compPopUp.LinkTypeSelectedValue = CompanyLinkUiTypes.SharePoint;
                }

                // The remaining fields are copied as they are so the dialog shows the stored
                // values; the link's Title fills both the general and the module title boxes.
                compPopUp.CompanyLinkUrl = companyLink.Url;
                compPopUp.QueryXml = companyLink.QueryXml;
                compPopUp.LocationLookUp = companyLink.LocationLookupField;
                compPopUp.PostFixValue = companyLink.PostFix;
                compPopUp.SitesSelectedValue = companyLink.ShowSitesType;
                compPopUp.CompanyLinksCollectionName = companyLink.CollectionName;
                compPopUp.LanguageSelectedValue = companyLink.InstallationLanguage;
                compPopUp.CytefenModulesSelectedValue = companyLink.CytefenModuleName;
                compPopUp.CompanyLinksCytefenModuleTitle = companyLink.Title;
                compPopUp.CompanyLinksContactTitle = companyLink.Title2; 
            }

            ShowCompanyLinkPopUp(e, compPopUp);
        }

        /// <summary>
        /// Shows the create or edit dialog. The header and primary button text depend on whether
        /// the popup has an Id. On submit the fields are validated, the dialog is closed and the
        /// link is saved; the banner is shown only if the save produced XML.
        /// </summary>
        private void ShowCompanyLinkPopUp( RoutedEventArgs e, ICompanyLinkPopUp compPopUp)
        {
            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
            ModalDialog dialog = null;
            IDialogModel dialogModel = new DialogModel();

            dialogModel.ShowLogo = false;
            dialogModel.WindowHeader = string.IsNullOrEmpty(compPopUp.Id) ? CytefenResource.CreateCompanyLink : CytefenResource.EditCompanyLink;

            dialogModel.PrimaryButton = ModalPopUpHelper.CreateModalButton(string.IsNullOrEmpty(compPopUp.Id) ? "Create" : "Update", async _ =>
            {
                try
                {
                    LoggerNew.LogVerbose("validating field");
                    // A true result from ValidateFields ends the handler here, so the dialog stays
                    // open and nothing is saved.
                    if (compPopUp.ValidateFields())
                    {
                        return;
                    }

                    // The dialog is closed before saving, so the loader shows over the task pane
                    // during the save.
                    if (dialog != null)
                    {
                        dialog.Close();
                    }

                    Dispatcher.Invoke(() =>
                    {
                        ShowProgressBar();
                    });

                    LoggerNew.LogVerbose("calling save company link");
                    // ConfigureAwait(false) can move the rest off the UI thread, which is why the
                    // progress bar is changed through Dispatcher.Invoke in this lambda.
                    var x = await SaveCompanyLink(e, compPopUp).ConfigureAwait(false);
                    // An empty result, such as a module save with no earlier link or an unresolved
                    // location, skips the banner.
                    if (!string.IsNullOrEmpty(x))
                    {
                        LoggerNew.LogVerbose("showing notification");
                        ShowUpdateSettingsNotification();
                    }
                }
                catch (Exception ex)
                {
                    LoggerNew.LogError(ex, "[CreateCompanyLinkPopUp_Create] Error");
                }
                finally
                {
                    Dispatcher.Invoke(() =>
                    {
                        HideProgressBar();
                    });
                }
            });

            dialogModel.SecondaryButton = ModalPopUpHelper.CreateModalButton("Cancel", _ =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            CompanyLinkPopUp contentControl = new CompanyLinkPopUp(compPopUp);
            dialogModel.UserControl = contentControl;

            dialog = ModalPopUpHelper.CreateModalDialogObject(dialogModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();

        }



        /// <summary>
        /// Create the whole company links xml and save them into the database
        /// </summary>
        /// <param name="e"></param>
        /// <param name="compPopUp"></param>
        private async Task<string> SaveCompanyLink(RoutedEventArgs e, ICompanyLinkPopUp compPopUp)
        {
            // Persists a link from the dialog and returns the generated link XML, or an empty
            // string when nothing was generated. SharePoint and link-list links are stored in the
            // company link XML. Module links drop any stored entries with the same Id and are then
            // created through the license service. Both paths end with a settings reload.
            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
            LoggerNew.LogVerbose("object is {@Object}", compPopUp);
            // The current list is loaded fresh, so edits and removals apply to the stored links
            // rather than to the shared settings object.
            ICompanyLinkList companyLinks = await CompanyLinksController.Instance.LoadCompanyLinksAsync().ConfigureAwait(false);
            string resultId = string.Empty;
            // Any link type other than a module, compared ignoring case, goes down the SharePoint
            // location path.
            if (!string.Equals(compPopUp.LinkTypeSelectedValue, CompanyLinkUiTypes.CytefenModule, StringComparison.OrdinalIgnoreCase))
            {
                LoggerNew.LogVerbose("Link type is Sharepoint module");
                var location = new Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation(compPopUp.CompanyLinkUrl);
                var containerLocation = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(location).GetContainerLocation(location);

                var serializedlocation = containerLocation.Serialize();

                XElement gettersXml = null;
                // Link-list links get getters built from the URL, postfixes and lookup fields,
                // with any QueryXml appended inside that result.
                if (string.Equals(compPopUp.LinkTypeSelectedValue, CompanyLinkUiTypes.Linklist, StringComparison.OrdinalIgnoreCase))
                {
                    LoggerNew.LogVerbose("LinkTypeSelectedValue is link list");
                    gettersXml = CreateCompanylinkSettings(compPopUp.CompanyLinkUrl, compPopUp.PostFixValue, compPopUp.LocationLookUp);
                    if (!string.IsNullOrEmpty(compPopUp.QueryXml))
                    {
                        XElement element = XElement.Parse(compPopUp.QueryXml);
                        gettersXml.Add(element);
                    }
                }
                else if (compPopUp.SitesSelectedValue != ShowSitesTypes.DocumentCenter)
                {
                    // Non-DocumentCenter links wrap their QueryXml in a Settings element;
                    // DocumentCenter links keep null settings.
                    LoggerNew.LogVerbose("sites value is not document center");
                    if (!string.IsNullOrEmpty(compPopUp.QueryXml))
                    {
                        XElement element = XElement.Parse(compPopUp.QueryXml);
                        gettersXml = new XElement(CompanyLinkList.CompanyLinkNames.Settings, element);
                    }
                }

                // Nothing is saved when the location could not be serialized, and resultId then
                // stays empty.
                if (serializedlocation != null)
                {
                    LoggerNew.LogVerbose("serialized location is not null");
                    string strIcon = "";
                    var icon = containerLocation.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "DocIcon");
                    if (icon != null)
                    {
                        strIcon = await icon.GetDisplayValue() as string ?? "";
                    }
                    LoggerNew.LogVerbose("icon value is {icon}", strIcon); 

                    // With an Id, the matching link is updated in place and resultId receives the
                    // whole regenerated XML.
                    if (!string.IsNullOrEmpty(compPopUp.Id))
                    {
                        LoggerNew.LogVerbose("comp id is not null");
                        ICompanyLink settings = companyLinks.Where(cl => cl.Id == compPopUp.Id).FirstOrDefault();
                        if (settings != null)
                        {
                            LoggerNew.LogVerbose("existing company link found");
                            settings.Title = compPopUp.CompanyLinkTitle;
                            settings.Icon = strIcon;
                            settings.Location = serializedlocation;
                            settings.Type = compPopUp.LinkTypeSelectedValue;
                            settings.ShowSitesType = compPopUp.SitesSelectedValue;
                            settings.Settings = gettersXml;
                            resultId = companyLinks.GenerateXml();
                        }
                    }
                    // An empty resultId here means there was no Id, or no link matched it, so a
                    // new link is added instead.
                    if (string.IsNullOrEmpty(resultId))
                    {
                        LoggerNew.LogVerbose("Checking for new company link");
                        if (string.IsNullOrEmpty(compPopUp.Id))
                        {
                            // A new link gets a fresh GUID string as its Id, which is also written
                            // back to the popup object.
                            compPopUp.Id = Guid.NewGuid().ToString();
                        }

                        LoggerNew.LogVerbose("creating company link object");
                        CompanyLink companyLink = new CompanyLink(compPopUp.CompanyLinkTitle, strIcon, serializedlocation, gettersXml, compPopUp.LinkTypeSelectedValue, companyLinks, compPopUp.Id, compPopUp.SitesSelectedValue, string.Empty, string.Empty, string.Empty, string.Empty);
                        // Add returns the XML of the whole list including the new link.
                        resultId = companyLinks.Add(companyLink);
                    }

                    // The existing XML follows the current view, and the save's admin flag follows
                    // _isAdminView.
                    string existingCompanyLinkSettingsXml = _isAdminView ? CytefenConnectSettings.Instance.AdminsettingsXml : CytefenConnectSettings.Instance.UsersettingsXml;

                    LoggerNew.LogVerbose("Savinf company link xml for sharepoint");
                    // The value is saved under the shared company links object's tag with the
                    // CompanyLinks source type.
                    await SettingsController.Instance.SaveSettingValueAsync(_userDetail, _isAdminView, Globals.ThisAddIn.TpControl.CompanyLinksSettingsObject.TagName, resultId, SourceControlType.CompanyLinks, existingCompanyLinkSettingsXml).ConfigureAwait(false);
                }
            }
            else
            {
                LoggerNew.LogVerbose("Checking if link type is cytefen module");
                // A module link without an Id gets a new GUID, so a brand-new module matches no
                // stored entries below.
                if (string.IsNullOrEmpty(compPopUp.Id))
                {
                    compPopUp.Id = Guid.NewGuid().ToString();
                }

                LoggerNew.LogVerbose("Checking for existin company link");
                // All company links with the same Id are removed; resultId keeps the XML returned
                // by the last removal.
                List<ICompanyLink> comanyLink = companyLinks.Where(cl => cl.Id == compPopUp.Id).ToList();

                string existingCompanyLinkSettingsXml = _isAdminView ? CytefenConnectSettings.Instance.AdminsettingsXml : CytefenConnectSettings.Instance.UsersettingsXml;

                foreach (var s in comanyLink)
                {
                    resultId = companyLinks.Remove(s);
                }


                // The company link XML is saved only when something was removed; it is always
                // saved as admin settings.
                if (!string.IsNullOrEmpty(resultId))
                {
                    LoggerNew.LogVerbose("deleting existing company link for cytefen module");
                    await SettingsController.Instance.SaveSettingValueAsync(_userDetail, true, "CompanyLinks", resultId, SourceControlType.CompanyLinks, existingCompanyLinkSettingsXml).ConfigureAwait(false);
                }

                LoggerNew.LogVerbose("Getting my link");
                IMyLinkList myLinkssettingsObject = await QuickAccessAddInController.Instance.LoadMyLinksAsync();
                if (myLinkssettingsObject != null)
                {
                    LoggerNew.LogVerbose("Checking for existing my link");
                    // Personal links with the same Id are removed the same way and saved under
                    // "MyLinks" only when at least one was removed.
                    var mylinklist = myLinkssettingsObject.Where(cl => cl.Id == compPopUp.Id).ToList();
                    var arragedMyLinkSettingsXml = string.Empty;
                    foreach (var s in mylinklist)
                    {
                        arragedMyLinkSettingsXml = myLinkssettingsObject.Remove(s);
                    }
                    if (!string.IsNullOrEmpty(arragedMyLinkSettingsXml))
                    {
                        LoggerNew.LogVerbose("deleting existing my link for cytefen module");
                        await SettingsController.Instance.SaveSettingValueAsync(_userDetail, true, "MyLinks", arragedMyLinkSettingsXml, SourceControlType.CompanyLinks, existingCompanyLinkSettingsXml).ConfigureAwait(false);
                    }
                }

                LoggerNew.LogVerbose("Creating link for cytefen module");
                // The module is created on the server from the dialog values for the connected
                // company and tenant, with the popup Id as its module id.
                CytefenModuleModel cytefenModuleModel = new CytefenModuleModel
                {
                    InstallationLanguage = compPopUp.LanguageSelectedValue,
                    CytefenModule = compPopUp.CytefenModulesSelectedValue,
                    CustomerId = Convert.ToInt32(CytefenConnectContext.Instance.ConnectedCompanyId),
                    TenantUrl = CytefenConnectContext.Instance.TenantUrl,
                    Name = compPopUp.CompanyLinksCytefenModuleTitle,
                    Name2 = compPopUp.CompanyLinksContactTitle,
                    CollectionName = compPopUp.CompanyLinksCollectionName,
                    CytefenModuleId = compPopUp.Id
                };

                LoggerNew.LogVerbose("calling api to save cytefen module");
                await LicenseController.Instance.CreateCytefenModuleAsync(cytefenModuleModel).ConfigureAwait(false);

                LoggerNew.LogVerbose("Clearing cache");
                // Listeners clear cached quick-access data before the personal links are reloaded.
                QuickAccessCacheClearEvent?.Invoke(this, e);

                LoggerNew.LogVerbose("Loading my links again");
                await QuickAccessAddInController.Instance.LoadMyLinksAsync().ConfigureAwait(false);
            }

            LoggerNew.LogVerbose("Loading company links again");
            // Both paths reload settings here, after their saves have completed.
            await OverweightSettingsLoader.LoadSettingsAsync(true);

            LoggerNew.LogInformation("Exited  {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
            // For a module path with no earlier entry, this is empty, so the caller shows no
            // banner.
            return resultId;
        }
        #endregion MyLinks
    }
}
