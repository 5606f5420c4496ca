/*
 * Runs the Outlook add-in's lifetime on top of VSTO and the Add-in Express forms manager. Host
 * initialization creates the task pane collection and the forms manager. It then raises Startup.
 * The Startup handler installs exception hooks and loggers and resolves the signed-in user and
 * licence. Only with a usable licence does it build the side pane, watch the Sent Items folder and
 * start the connectivity and licence-retry timers. Timer ticks raise public connectivity and
 * licence events for listeners. Each new sent mail is appended to CytefenOutlookConfig.xml and
 * counted into the pane's notification bar. When the startup explorer closes, that XML is
 * uploaded, and the version setting decides where it goes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Linq;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Lormenex.Logging;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Model;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.Settings.Objects;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;
using Newtonsoft.Json;
using Exception = System.Exception;
using System.Windows;
using System.Windows.Threading;
using Cytefen.Connect.Outlook.VSTOAddIn.Properties;
namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    [StartupObject(0)]
    [global::System.Security.Permissions.PermissionSet(global::System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : OutlookAddInBase
    {
        /// <summary>
        /// The host calls this before Initialize. Globals.Factory must be set here because
        /// InitializeControls builds the task pane collection through it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            // Starts from the expanded pane width so a later collapse/expand has a width to return
            // to.
            this.PreviousTaskPaneWidth = SizeController.GetExpandedTaskPaneWidth();
            this.PreviousBottomBarButtonSelection = String.Empty;
            this.EmailUploadTask = new EmailUploadTask();
            this.QuickAccessItemList = new ObservableCollection<CheckBoxItem>();
            this.missing = Type.Missing;
            Globals.Factory = factory;
        }
        #region Fields
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
        /// <summary>
        /// Holds Type.Missing, the COM placeholder for an optional argument that is left out.
        /// </summary>
        private object missing;
        private Explorer _currentExplorer;
        // Kept in a field so the Sent Items collection, and with it the ItemAdd subscription,
        // lives as long as the add-in.
        private Items _sentBoxItems;
        /// <summary>
        /// Both loggers stay null until ThisAddIn_Startup creates them, so every use before that
        /// point goes through null-conditional calls.
        /// </summary>
        private ILogger _logger;
        private ILogger _localFileLogger;
        /// <summary>
        /// Connectivity poll timer, created by MonitorInternet and stopped at shutdown.
        /// </summary>
        private System.Timers.Timer _timer;
        /// <summary>
        /// Licence retry timer, created only when startup finds the licence valid but expired while
        /// online.
        /// </summary>
        private System.Timers.Timer _licenseCheckTimer;
        /// <summary>
        /// Number of licence retry ticks so far. It starts at 0, and the retry timer stops when it
        /// reaches 3.
        /// </summary>
        private int _licenseCheckCount;
        /// <summary>
        /// Number of Mail elements in the XML file after the last sent item was recorded. It feeds
        /// the notification bar text.
        /// </summary>
        public int UnLoggedEmailCount;
        /// <summary>
        /// This class only reads this flag. While it is true, every online tick of the connectivity
        /// timer raises InternetConnectedEvent.
        /// </summary>
        public bool IsOfflineTriggered;
        internal AddinExpress.OL.ADXOlFormsManager FormsManager;
        internal AddinExpress.OL.ADXOlFormsCollectionItem CytefenAdxOlFormItem;
        /// <summary>
        /// The WPF application's dispatcher, assigned during startup. It is null before then and
        /// also if startup fails first. UI updates from COM or timer callbacks go through it.
        /// </summary>
        public Dispatcher Dispatcher;
        public Cytefen.Connect.Controllers.DataSource.DataSourceProvider DataSourceProvider;
        public string PreviousBottomBarButtonSelection;
        public int PreviousTaskPaneWidth;
        public EmailUploadTask EmailUploadTask;
        public System.Collections.Generic.List<FileAssociation> FileAssociations;
        public ObservableCollection<CheckBoxItem> QuickAccessItemList;
        public ObservableCollection<CheckBoxItem> AdminQuickAccessItemList;
        public QuickAccessCacheCheckIntervals QuickAccessCacheCheckIntervals;
        public Cytefen.Connect.WpfControls.Settings.Case.ICaseBucketList CaseBucketListObject;
        /// <summary>
        /// Read by UploadOutBoxMailsToAzure when the add-in version is newer than the supported
        /// upload version. It must be filled before the startup explorer closes.
        /// </summary>
        public System.Collections.Generic.List<UserCompany> UserAllCompanies;
        public string CurrentUserContactGuid;
        public int ContactCompanyId;
        public string NotExistContactCreated;
        // Name of the company the add-contact form last sent to the contacts API as new.
        public string ContactCompanyCreated;
        public bool DoYouWantToShowSearchResult;
        #endregion
        #region Properties 
        /// <summary>
        /// The Cytefen pane the forms manager shows in the current explorer; null until the forms
        /// manager has created it.
        /// </summary>
        public CytefenAdxOlForm TpControl => CytefenAdxOlFormItem?.GetForm(CurrentExplorer) as CytefenAdxOlForm;

        /// <summary>
        /// Returns the explorer captured at startup. If none was captured, it asks Outlook for the
        /// active one, which is null when Outlook has no explorer window open.
        /// </summary>
        public Explorer CurrentExplorer
        {
            get
            {
                return this._currentExplorer ?? this.Application.ActiveExplorer();
            }
            private set
            {
                this._currentExplorer = value;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Raised from startup, from CheckConnectivityAndLicenseValidity, and from timer ticks on a
        /// thread-pool thread. Handlers that touch WPF must marshal to the dispatcher.
        /// </summary>
        public event EventHandler InternetConnectedEvent;
        public event EventHandler InternetDisConnectedEvent;
        /// <summary>
        /// The event args carry the message text to show. Retries send the numbered retry message,
        /// and the final failure sends the no-licence message plus a purchase hint.
        /// </summary>
        public event EventHandler<InvalidLicenseEventArgs> InValidLicenseEvent;
        public event EventHandler ValidLicenseEvent;
        #endregion
        #region Startup
        /// <summary>
        /// Startup sequence: capture the explorer, make sure a WPF Application exists, hook the
        /// global exception handlers, create the loggers, then do the user and licence checks.
        /// ConfigureAwait(true) keeps every continuation on Outlook's UI thread. This matters
        /// because the ribbon, the COM session and the forms manager are touched after each await.
        /// </summary>
        private async void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // Measured across the whole method and written in finally, so the duration is logged
            // on failure too.
            var __MethodTimer = Stopwatch.StartNew();
            try
            {
                CurrentExplorer = Application.ActiveExplorer();
                CytefenConnectContext.Instance.GlobalOutlook = Application;
                // The WPF Application must exist before its dispatcher is read on the next line
                // and used for pane updates.
                await ConnectWpfAppTools.EnsureWpfApplicationOfTypeAsync<CytefenConnectWpfApp>().ConfigureAwait(true);
                Dispatcher = ConnectWpfAppTools.GetCurrentDispatcher();
                // Three hooks cover the AppDomain, WPF dispatcher and WinForms UI thread paths.
                // They are installed before the loggers exist, which is why
                // ReportUnhandledException tolerates null loggers.
                AppDomain.CurrentDomain.UnhandledException += CytefenConnectUnhandledExceptionHandler;
                Dispatcher.UnhandledException += DispatcherOnUnhandledException;
                System.Windows.Forms.Application.ThreadException += ApplicationOnThreadException;
                #region Logging Init
                _localFileLogger = FileLoggerCreator.CreateFileLogger<ThisAddIn>("Startup");
                _logger = SerilogLogger.CreateLogger<ThisAddIn>();
                #endregion
                #region License & Company Check
                // The user's mail id is stored in the context first, because the licence check
                // runs for that user.
                await MagicSettingsAndSuchHandlerOutlookEdition.GetAndAssignLoggedInUserMailIdToCytefenContextAsync().ConfigureAwait(true);
                //for initial startup pass false.
                await MagicSettingsAndSuchHandlerOutlookEdition.CheckUserLicenseAndChooseCompanyIfNeededAsync(refreshCache: false).ConfigureAwait(true);

                // With reason code 103 the ribbon's create-case, explorer and pane buttons are
                // disabled and a message is shown. The forms manager, Sent Items hook and timers
                // are then never set up for this session.
                if (CytefenConnectContext.Instance.LicenseReasonCode == 103)
                {
                    Globals.Ribbons.CytefenRibbon.btnCreateCase.Enabled = false;
                    Globals.Ribbons.CytefenRibbon.btnCytefenExplorer.Enabled = false;
                    Globals.Ribbons.CytefenRibbon.btnShowHideCytefenTaskPane.Enabled = false;
                    MessageBox.Show(CytefenResource.License_NoLicenses2, "Cytefen Connect: " + CytefenResource.License_NoLicenses);
                }
                else
                {
                #endregion
                    await MagicSettingsAndSuchHandlerOutlookEdition.GetCurrentLanguageAsync().ConfigureAwait(true);
                    // The pane is created in the active explorer before LaunchAddIn raises the
                    // connectivity and licence events it listens to.
                    InitializeFormsManager();
                    _sentBoxItems = Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items;
                    _sentBoxItems.ItemAdd += SentBoxItems_ItemAdd;
                    ((ExplorerEvents_10_Event)CurrentExplorer).Close += ExplorerClose_Event;
                    await LaunchAddIn(e).ConfigureAwait(true);
                }
            }
            catch (Exception exception)
            {
                LoggerUtility.LogError(exception, nameof(ThisAddIn), nameof(ThisAddIn_Startup), _localFileLogger, _logger);
                MessageBox.Show(CytefenResource.GenericErrorMessage, CytefenResource.Error);
            }
            finally
            {
                // _localFileLogger is null if the failure came before the loggers were created, so
                // nothing is written in that case.
                _localFileLogger?.LogInformation("Startup process finished at {EndTime} and took {TimeElapsed} ms.", DateTime.Now, __MethodTimer.ElapsedMilliseconds);
            }
        }

        private void ApplicationOnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // e can be null, so the exception is passed on through the null-conditional operator.
            ReportUnhandledException(e?.Exception);
        }

        private void DispatcherOnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e != null)
            {
                // Marking the exception handled stops WPF from tearing down the dispatcher, so
                // Outlook keeps running after a UI exception. The exception is still logged.
                e.Handled = true;
                ReportUnhandledException(e.Exception);
            }
        }

        private void CytefenConnectUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            try
            {
                // The cast throws if the thrown object is not an Exception. The catch below then
                // logs that instead.
                var ex = (Exception)args.ExceptionObject;
                ReportUnhandledException(ex);
                // The process is usually ending at this point, so buffered log events are flushed
                // now.
                Serilog.Log.CloseAndFlush();
            }
            catch (Exception e)
            {
                LoggerUtility.LogError(e, nameof(ThisAddIn), nameof(CytefenConnectUnhandledExceptionHandler), _localFileLogger, _logger);
                MessageBox.Show(CytefenResource.GenericErrorMessage, CytefenResource.Error);
            }
        }

        /// <summary>
        /// Writes the exception to both the local file log and the main logger. A null exception,
        /// or loggers not yet created, just skip the write.
        /// </summary>
        private void ReportUnhandledException(Exception e)
        {
            if (e != null)
            {
                _localFileLogger?.LogError(e, $"Unhandled Exception");
                //we log the exceptions as error due to the fact that we do not know why the exception occurred at this moment.
                _logger?.LogError(e, $"Unhandled Exception");
            }
        }
     
        /// <summary>
        /// Checks the internet connection and the license state after startup.
        /// </summary>
        public async Task LaunchAddIn(EventArgs e)
        {
            bool isInternetConnected = InternetConnectivity.CheckConnection();
            if (!isInternetConnected)
            {
                InternetDisConnectedEvent?.Invoke(this, e);
            }

            MonitorInternet();
            if (LicenseStateHolder.LicenseState == LicenseState.ValidButExpired && isInternetConnected)
            {
                // The resource text has n1 and n2 placeholders. Here the count is still 0, so the
                // text reads as attempt 1 of 3.
                InvalidLicenseEventArgs eventArg = new InvalidLicenseEventArgs(CytefenResource.LicenseCheckRetryMessage.Replace("n1",(_licenseCheckCount+1).ToString()).Replace("n2","3"), "");

                InValidLicenseEvent?.Invoke(this, eventArg);
                ScheduleLicenseCheckWhenInvalidInFirstAttempt();
            }
        }
        /// <summary>
        /// The setting must hold a positive number of milliseconds. A missing setting converts to
        /// 0, and the Timer constructor rejects 0 with an exception. The same setting paces the
        /// connectivity poll.
        /// </summary>
        private void ScheduleLicenseCheckWhenInvalidInFirstAttempt()
        {
            var interval =
                Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings["InternetMonitorInterval"]);
            _licenseCheckTimer= new System.Timers.Timer(interval);
            _licenseCheckTimer.AutoReset = true;
            _licenseCheckTimer.Elapsed += _licenseCheckTimer_Elapsed;
            _licenseCheckTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread. Each tick re-checks the licence with a cache refresh. A
        /// valid result stops the timer and raises ValidLicenseEvent. Otherwise ticks 1 and 2 raise
        /// a numbered retry message and stretch the interval. Tick 3 stops the timer and raises the
        /// final no-licence message.
        /// </summary>
        private async void _licenseCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _licenseCheckCount = _licenseCheckCount + 1;

            await MagicSettingsAndSuchHandlerOutlookEdition.CheckUserLicenseAndChooseCompanyIfNeededAsync(refreshCache: true);
            if (LicenseStateHolder.LicenseState == LicenseState.Valid)
            {
                _licenseCheckTimer.Stop();
                ValidLicenseEvent?.Invoke(this, e);
            }
            else if(_licenseCheckCount < 3)
            {
                InvalidLicenseEventArgs eventArg = new InvalidLicenseEventArgs(CytefenResource.LicenseCheckRetryMessage.Replace("n1", (_licenseCheckCount + 1).ToString()).Replace("n2", "3"), "");
                InValidLicenseEvent?.Invoke(this, eventArg);
                // The interval grows by multiplication. With a 60000 ms setting, tick 1 sets
                // 120000 ms, so the next tick comes 2 minutes later. Tick 2 then sets 360000 ms
                // before the third and last check.
                _licenseCheckTimer.Interval *= _licenseCheckCount + 1;
            }
            else
            {
                _licenseCheckTimer.Stop();
                InvalidLicenseEventArgs eventArg = new InvalidLicenseEventArgs(CytefenResource.License_NoLicenses,CytefenResource.License_PurchaseLicenses);
                InValidLicenseEvent?.Invoke(this, eventArg);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Same connectivity and licence logic as LaunchAddIn, for callers that hold routed event
        /// args. Each call starts a new connectivity timer. It can also start a new licence retry
        /// timer, which reuses the shared retry count.
        /// </summary>
        public void CheckConnectivityAndLicenseValidity(RoutedEventArgs e)
        {
            bool isInternetConnected = InternetConnectivity.CheckConnection();
            if (!isInternetConnected)
            {
                InternetDisConnectedEvent?.Invoke(this, e);
            }

            MonitorInternet();
            if (LicenseStateHolder.LicenseState == LicenseState.ValidButExpired && isInternetConnected)
            {
                InvalidLicenseEventArgs eventArg = new InvalidLicenseEventArgs(CytefenResource.LicenseCheckRetryMessage.Replace("n1", (_licenseCheckCount + 1).ToString()).Replace("n2", "3"), "");

                InValidLicenseEvent?.Invoke(this, eventArg);
                ScheduleLicenseCheckWhenInvalidInFirstAttempt();
            }
        }
        /// <summary>
        /// Outlook calls this for each item added to Sent Items. Non-mail items are ignored. For a
        /// mail it counts the real attachments, records the mail in the XML once by EntryID, saves
        /// the file, and updates the notification bar on the dispatcher. Any failure, including a
        /// missing file or a Mail element without MailId, is caught and only logged.
        /// </summary>
        private void SentBoxItems_ItemAdd(object item)
        {
            try
            {
                MailItem ObjNewSendMail = item as MailItem;
                if (ObjNewSendMail != null)
                {
                    string fileDirectory = Configuration.UserAppDataFolder;

                    if (ObjNewSendMail != null)
                    {
                        // Attachments that EmailController treats as embedded, such as inline
                        // content, are left out of the stored count.
                        int AttachCount = 0;
                        foreach (Microsoft.Office.Interop.Outlook.Attachment att in ObjNewSendMail.Attachments)
                        {
                            if (!EmailController.IsEmbeddedAttachment(ObjNewSendMail, att))
                            {
                                AttachCount += 1;
                            }
                        }
                        XDocument xDoc = XDocument.Load(fileDirectory + "\\CytefenOutlookConfig.xml");
                        string uniqueMailD = ObjNewSendMail.EntryID;
                        // EntryID is the key. A mail already in the file is not added again, but
                        // the file is still saved and the notification is refreshed.
                        var xmlElement = xDoc.Descendants("Mail").FirstOrDefault(p => p.Element("MailId").Value == uniqueMailD);
                        if (xmlElement == null)
                        {
                            // SentOn is stored twice: once as culture-formatted general date text
                            // for display, and once as a DateTime value in XML date format.
                            XElement oMail = new XElement("Mail", new XElement("MailId", ObjNewSendMail.EntryID),
                            new XElement("SentTo", ObjNewSendMail.To),
                            new XElement("SentOn", ObjNewSendMail.SentOn.ToString("g")),
                            new XElement("SentOnDateTime", ObjNewSendMail.SentOn),
                            new XElement("Subject", ObjNewSendMail.Subject),
                            new XElement("AttachmentCount", AttachCount.ToString()));
                            // The root element must contain a Mails element, or Add throws and the
                            // whole update is abandoned.
                            xDoc.Root.Element("Mails").Add(oMail);
                        }

                        xDoc.Save(fileDirectory + "\\CytefenOutlookConfig.xml");

                        UnLoggedEmailCount = 0;
                        var queryNewMail = xDoc.Root.Element("Mails").Elements("Mail");
                        // The count covers every Mail element in the file, not just this session's
                        // mails. For example, 4 stored mails show "4" in the bar.
                        UnLoggedEmailCount = queryNewMail.Count();
                        // Invoke blocks the Outlook event thread until the pane is updated.
                        // TpControl is null if the forms manager has not created the pane in the
                        // current explorer.
                        Globals.ThisAddIn.Dispatcher.Invoke(() =>
                        {
                            TpControl.ObjMainWindow.ucContainer.txtNotificationLog.Text = string.Format(CytefenResource.NotificationLog, UnLoggedEmailCount.ToString());
                            TpControl.ObjMainWindow.ucContainer.txtNotificationLogClickHere.Text =
                                CytefenResource.ClickHereToLogThemNow;
                            TpControl.ShowNotificationBarStartTimer();
                        });

                        if (queryNewMail != null)
                        {
                            // The unlogged list is rebuilt from the saved file, so it includes the
                            // mail just added.
                            var unloggedMailList = NotificationController.GetUnloggedMailsXmlToList();

                            Globals.ThisAddIn.Dispatcher.Invoke(() =>
                            {
                                CytefenCommon.ReloadUnloggedMail(unloggedMailList, false);
                                if (UnLoggedEmailCount > 0)
                                {
                                    TpControl.ShowNotificationBarStartTimer();
                                }
                                else
                                {
                                    TpControl.HideNotificationBar();
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _logger?.LogError(exception, $"[{nameof(ThisAddIn)}][{nameof(LaunchAddIn)}] something went wrong");
                _logger?.LogError("[ThisAddIn][LaunchAddIn] sentBoxItems ItemAdd event failed");
            }
        }
        #region Common

        #region InternetConnection
        /// <summary>
        /// The interval comes from InternetMonitorInterval in milliseconds. AutoReset keeps the
        /// timer firing until shutdown stops it. Each call assigns a new timer to _timer.
        /// </summary>
        private void MonitorInternet()
        {
            var interval =
                Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings["InternetMonitorInterval"]);
            _timer = new System.Timers.Timer(interval);
            _timer.AutoReset = true;
            _timer.Elapsed += timer_Elapsed;
            _timer.Start();
        }
        #endregion


        #endregion

        #region Shut Down
        /// <summary>
        ///Event to be executed on quit of outlook
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            try
            {
                // The forms manager is finalized before the poll timer is stopped. An exception
                // from Finalize skips the timer stop and is only logged.
                FormsManager.Finalize(this);
                _timer?.Stop();
                _timer = null;
            }
            catch (Exception exception)
            {
                LoggerUtility.LogError(exception, nameof(ThisAddIn), nameof(ThisAddIn_Shutdown), _localFileLogger, _logger);
            }
        }

        /// <summary>
        /// Blocks the explorer close until the upload finishes. The joinable task factory runs the
        /// async upload to completion on this thread. Errors that escape the upload are logged.
        /// </summary>
        private void ExplorerClose_Event()
        {
            try
            {
                ConnectWpfAppTools.GetCurrentJoinableTaskFactory().Run(UploadOutBoxMailsToAzure);
            }
            catch (Exception exception)
            {
                LoggerUtility.LogError(exception, nameof(ThisAddIn), nameof(ExplorerClose_Event), _localFileLogger, _logger);
            }
        }

        /// <summary>
        /// Works only if the XML file exists. A file whose LastSyncStatus is "Completed" first gets
        /// its ClosedOn stamped and is saved again. The whole document is then sent as one
        /// unformatted string. Failures, such as a missing LastSyncStatus element or null
        /// UserAllCompanies, are logged and never rethrown.
        /// </summary>
        public async Task UploadOutBoxMailsToAzure()
        {
            try
            {
                string fileDirectory = Configuration.UserAppDataFolder;
                if (File.Exists(fileDirectory + "\\CytefenOutlookConfig.xml"))
                {
                    XDocument xDoc = XDocument.Load(fileDirectory + "\\CytefenOutlookConfig.xml");
                    if (xDoc.Root.Element("LastSyncStatus").Value == "Completed")
                    {
                        xDoc.Root.Element("ClosedOn").Value = DateTime.Now.ToString("g");
                        xDoc.Save(fileDirectory + "\\CytefenOutlookConfig.xml");
                    }
                    string xmlContent = xDoc.ToString(SaveOptions.DisableFormatting);
                    string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    
                    var SentMailXmlUploadVersionSupport = CytefenConnectSettings.Instance.SentMailXmlUploadVersionSupport;

                    //back compat
                    if (string.IsNullOrEmpty(SentMailXmlUploadVersionSupport))
                        SentMailXmlUploadVersionSupport = "1.0.10.0";

                    Version.TryParse(currentVersion, out var currentVer);
                    Version.TryParse(SentMailXmlUploadVersionSupport, out var maxSupportedVer);

                    if (currentVer <= maxSupportedVer)
                    {
                        await EmailController.SaveNotificationConfigAsync(xmlContent);
                    }
                    else if (UserAllCompanies.Count > 1 && CytefenConnectSettings.Instance.SentMailXmlUploadToMultiCompany)
                    {
                        foreach (var item in UserAllCompanies)
                        {
                            await NotificationsController.Instance.SaveNotificationConfigAsync(xmlContent, item.CustomerId);
                        }
                    }
                    else
                    {
                        await NotificationsController.Instance.SaveNotificationConfigAsync(xmlContent, CytefenConnectContext.Instance.ConnectedCompanyId);
                    }

                
                }
            }
            catch (Exception exception)
            {
                LoggerUtility.LogError(exception, nameof(ThisAddIn), nameof(UploadOutBoxMailsToAzure), _localFileLogger, _logger);
            }
        }

        /// <summary>
        /// Shows the count passed in, not UnLoggedEmailCount. It shows the bar for a positive count
        /// and hides it for zero. The same count goes to the view model as the sync-error total.
        /// Invoke is synchronous, and nothing happens while Dispatcher is null.
        /// </summary>
        public void GetOldMailFromConfig(int mailCount)
        {
            try
            {
                Dispatcher?.Invoke(() =>
                {
                    TpControl.ObjMainWindow.ucContainer.txtNotificationLog.Text = string.Format(CytefenResource.NotificationLog, mailCount.ToString());
                    TpControl.ObjMainWindow.ucContainer.txtNotificationLogClickHere.Text =
                        CytefenResource.ClickHereToLogThemNow;
                    if (mailCount > 0)
                    {
                        TpControl.ShowNotificationBarStartTimer();
                    }
                    else
                    {
                        TpControl.HideNotificationBar();
                    }
                    TpControl.LogNotificationViewModel.NumberOfEmailsWithSyncError = mailCount;

                });
            }
            catch (Exception exception)
            {
                LoggerUtility.LogError(exception, nameof(ThisAddIn), nameof(GetOldMailFromConfig), _localFileLogger, _logger);
                MessageBox.Show(CytefenResource.GenericErrorMessage, CytefenResource.Error);
            }
        }
        #endregion

        #region Monitor Internet connection
        /// <summary>
        ///     Periodically checks the internet connection and raises the connectivity events
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                var isInternetConnected = InternetConnectivity.CheckConnection();
                if (!isInternetConnected)
                {
                    InternetDisConnectedEvent?.Invoke(this, e);
                }
                else if (IsOfflineTriggered)
                {
                    InternetConnectedEvent?.Invoke(this, e);
                }
            }
            catch (Exception exception)
            {

                LoggerUtility.LogError(exception, nameof(ThisAddIn), nameof(timer_Elapsed), _localFileLogger, _logger);
                MessageBox.Show(CytefenResource.GenericErrorMessage, CytefenResource.Error);
            }
        }
        #endregion
        #endregion

        #region InternalStartup
        ///<summary>
        ///Method to register Startup and shutdown events of the add-in.
        ///</summary> 
        private void InternalStartup()
        {
            Startup += new System.EventHandler(ThisAddIn_Startup);
            Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        
        #endregion
        /// <summary>
        /// Office asks for ICustomTaskPaneConsumer when it loads task panes. That request is
        /// answered with the Add-in Express factory so the forms manager can host its panes. Every
        /// other service goes to the base class.
        /// </summary>
        protected override object RequestService(Guid serviceGuid)
        {
            if (serviceGuid == typeof(Microsoft.Office.Core.ICustomTaskPaneConsumer).GUID)
            {
                return AddinExpress.OL.CTPFactoryGettingTaskPane.Instance;
            }

            return base.RequestService(serviceGuid);
        }

        #region Forms Manager Event Handlers
        /// <summary>
        /// Runs when the forms manager initializes. It wires the manager's events, then builds one
        /// collection item describing the pane's layout, item types, chrome and caching, and
        /// registers it. After the item is added, the manager creates CytefenAdxOlForm instances,
        /// which TpControl then reads per explorer.
        /// </summary>
        private void FormsManager_OnInitialize()
        {
            this.FormsManager.ADXBeforeFormInstanceCreate += new AddinExpress.OL.ADXOlFormsManager.BeforeFormInstanceCreate_EventHandler(this.FormsManager_ADXBeforeFormInstanceCreate);
            this.FormsManager.ADXBeforeFolderSwitchEx += new AddinExpress.OL.ADXOlFormsManager.BeforeFolderSwitchEx_EventHandler(this.FormsManager_ADXBeforeFolderSwitchEx);
            this.FormsManager.ADXFolderSwitch += new AddinExpress.OL.ADXOlFormsManager.FolderSwitch_EventHandler(this.FormsManager_ADXFolderSwitch);
            this.FormsManager.ADXFolderSwitchEx += new AddinExpress.OL.ADXOlFormsManager.FolderSwitchEx_EventHandler(this.FormsManager_ADXFolderSwitchEx);
            this.FormsManager.ADXNewInspector += new AddinExpress.OL.ADXOlFormsManager.NewInspector_EventHandler(this.FormsManager_ADXNewInspector);
            this.FormsManager.OnError += new AddinExpress.OL.ADXOlFormsManager.Error_EventHandler(this.FormsManager_OnError);
            this.CytefenAdxOlFormItem = new AddinExpress.OL.ADXOlFormsCollectionItem();
            this.CytefenAdxOlFormItem.ExplorerLayout = (AddinExpress.OL.ADXOlExplorerLayout)203;
            this.CytefenAdxOlFormItem.ExplorerItemTypes = (AddinExpress.OL.ADXOlExplorerItemTypes)65;
            this.CytefenAdxOlFormItem.AlwaysShowHeader = false;
            this.CytefenAdxOlFormItem.ExplorerAllowedDropRegions = (AddinExpress.OL.ADXOlExplorerAllowedDropRegions)32768;
            this.CytefenAdxOlFormItem.IsMinimizedStateAllowed = false;
            this.CytefenAdxOlFormItem.IsDragDropAllowed = false;
            this.CytefenAdxOlFormItem.CloseButton = false;
            this.CytefenAdxOlFormItem.UseOfficeThemeForBackground = true;
            // The form class is set both here and in ADXBeforeFormInstanceCreate. Both must name
            // CytefenAdxOlForm.
            this.CytefenAdxOlFormItem.FormClassName = typeof(Cytefen.Connect.Outlook.VSTOAddIn.CytefenAdxOlForm).FullName;
            this.CytefenAdxOlFormItem.Cached = (AddinExpress.OL.ADXOlCachingStrategy)2;
            this.CytefenAdxOlFormItem.Splitter = (AddinExpress.OL.ADXOlSplitterBehavior)1;
            this.CytefenAdxOlFormItem.IsHiddenStateAllowed = false;
            // The item is added last, after every property is set, so the manager sees the
            // complete configuration.
            this.FormsManager.Items.Add(this.CytefenAdxOlFormItem);
        }

        private void FormsManager_ADXBeforeFormInstanceCreate(object sender, AddinExpress.OL.BeforeFormInstanceCreateEventArgs args)
        {
            // Fixes the concrete form type on every instance creation, matching FormClassName
            // above.
            args.FormClassType = typeof(Cytefen.Connect.Outlook.VSTOAddIn.CytefenAdxOlForm);
        }

        private void FormsManager_ADXBeforeFolderSwitchEx(object sender, AddinExpress.OL.BeforeFolderSwitchExEventArgs args)
        {
        }

        private void FormsManager_ADXFolderSwitch(object sender, AddinExpress.OL.FolderSwitchEventArgs args)
        {
        }

        private void FormsManager_ADXFolderSwitchEx(object sender, AddinExpress.OL.FolderSwitchExEventArgs args)
        {
        }

        private void FormsManager_ADXNewInspector(object inspectorObj)
        {
        }

        private void FormsManager_OnError(object sender, AddinExpress.OL.ErrorEventArgs args)
        {
        }
        #endregion

        #region VSTO generated code
        ///<summary>
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            // Order matters here. The Application and Globals.ThisAddIn are set before the
            // controls and components that depend on them. The forms manager is created here, but
            // it only initializes later, from InitializeFormsManager during startup.
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();

            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            // Startup handlers are attached first. OnStartup then raises Startup, which runs
            // ThisAddIn_Startup.
            this.InternalStartup();
            this.OnStartup();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            // BindToData runs between the BeginInit and EndInit calls on the add-in and the task
            // pane collection.
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            // Without a data host there is no cache. With one, cached members are filled only once
            // the host reports the cache as initialized.
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            // Forwards to the data host for this instance. Unlike InitializeCachedData, it does
            // not check DataHost for null.
            this.DataHost.StartCaching(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            // The collection's BeginInit is matched by EndInit in EndInitialization, where it is
            // closed in reverse order.
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            // Relies on Globals.Factory, which the constructor sets.
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
            this.FormsManager = new AddinExpress.OL.ADXOlFormsManager();
            // Only the OnInitialize hook is attached here. The other forms manager events are
            // wired in FormsManager_OnInitialize.
            this.FormsManager.OnInitialize += new AddinExpress.OL.ADXOlFormsManager.OnComponentInitialize_EventHandler(this.FormsManager_OnInitialize);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            ((global::System.IDisposable)(this.CustomTaskPanes)).Dispose();
            // The task pane collection is disposed before the base shutdown runs.
            base.OnShutdown();
        }

        /// <summary>
        /// Startup calls this only after a licence check that does not return reason code 103. In
        /// that case the pane is never created for the session.
        /// </summary>
        private void InitializeFormsManager()
        {
            // Forms manager initialization
            this.FormsManager.Initialize(this);
        }

        /// <summary>
        /// Writes WPF controls directly without the dispatcher, so the caller must already be on
        /// the dispatcher thread. TpControl must not be null.
        /// </summary>
        private void ShowUnloggedEmailNotification()
        {
            TpControl.ObjMainWindow.ucContainer.txtNotificationLog.Text = string.Format(CytefenResource.NotificationLog, UnLoggedEmailCount.ToString());
            TpControl.ObjMainWindow.ucContainer.txtNotificationLogClickHere.Text =
                CytefenResource.ClickHereToLogThemNow;
            TpControl.ShowNotificationBarStartTimer();
        }
        #endregion
    }
}
