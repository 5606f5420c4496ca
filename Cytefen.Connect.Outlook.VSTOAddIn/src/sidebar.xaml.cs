/*
 * Code-behind for a WPF sidebar control in the add-in. It exposes view models and a blur flag as
 * dependency properties for XAML binding, and turns button clicks into events that a host
 * subscribes to. Most click handlers first write a source tag string to the add-in's task pane
 * control and then raise ExpandTaskPaneEvent. Subscribers can read that tag to pick the view to
 * show, so the tag must be written before the event is raised. The navigate button raises
 * NavigateEvent with mail upload arguments instead, and loading the control switches the loader
 * view model into its loading state.
 */
using JetBrains.Annotations;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Cytefen.Connect.Lormenex.Logging;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.WpfControls.ImageButton;
using Cytefen.Connect.WpfControls.LoadingPanel;
using Cytefen.Connect.WpfControls.Notification;
using Microsoft.Extensions.Logging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for SideBar.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "UnnecessaryXamlBehaviorNamespace", Justification = "This namespace is required.")]
    public partial class SideBar : UserControl
    {
        /// <summary>
        /// The default is null, so nothing is shown until a binding or the host supplies a view
        /// model.
        /// </summary>
        [NotNull]
        public static readonly DependencyProperty SyncErrorNotificationViewModelProperty = DependencyProperty.Register(nameof(SyncErrorNotificationViewModel), typeof(SyncErrorNotificationViewModel), typeof(SideBar), new PropertyMetadata(null));
        /// <summary>
        /// Registered with the same view model type as the sync error property, matching its
        /// wrapper, so SetValue rejects values of any other type.
        /// </summary>
        [NotNull]
        public static readonly DependencyProperty LogNotificationViewModelProperty = DependencyProperty.Register(nameof(LogNotificationViewModel), typeof(SyncErrorNotificationViewModel), typeof(SideBar), new PropertyMetadata(null));
        [NotNull]
        public static readonly DependencyProperty SettingsToolTipViewModelProperty = DependencyProperty.Register(nameof(SettingsToolTipViewModel), typeof(SettingsToolTipViewModel), typeof(SideBar), new PropertyMetadata(null));
        /// <summary>
        /// The default is null, which is why UserControl_Loaded checks for null before using it.
        /// </summary>
        public static readonly DependencyProperty LoaderViewModelProperty = DependencyProperty.Register(nameof(LoaderViewModel), typeof(LoaderViewModel), typeof(SideBar), new PropertyMetadata(null));
        public static readonly DependencyProperty ShowBlurProperty = DependencyProperty.Register(nameof(ShowBlur), typeof(bool), typeof(SideBar), new UIPropertyMetadata(false));

        /// <summary>
        /// Times InitializeComponent, which builds the XAML tree and wires the click and mouse
        /// handlers below, and logs the start time and elapsed milliseconds to the file logger.
        /// </summary>
        public SideBar()
        {
            var timer = Stopwatch.StartNew();
            LocalFileLogger.LogInformation($"SideBar page begun at {DateTime.Now} .");
            InitializeComponent();
            LocalFileLogger.LogInformation($"SideBar page finished at {DateTime.Now} and took {timer.ElapsedMilliseconds} ms.");
            timer.Stop();
        }

        /// <summary>
        /// A single static logger is shared by every instance, and it is ready before the first
        /// constructor runs.
        /// </summary>
        private static readonly ILogger LocalFileLogger =
            FileLoggerCreator.CreateFileLogger<SideBar>(null);
        /// <summary>
        /// Each event is raised with this control as sender, except NavigateEvent, which passes the
        /// clicked element. A null-conditional invoke makes raising with no subscribers a no-op.
        /// </summary>
        public event EventHandler ExpandTaskPaneEvent;
        public event EventHandler ShowSearchPaneEvent;
        public event EventHandler LoadHistoryEvent;
        public event EventHandler LoadSettingsEvent;
        public event EventHandler LoadContactsEvent;
        public event EventHandler ShowContactPaneEvent;
        public event EventHandler NavigateEvent;
        public SyncErrorNotificationViewModel SyncErrorNotificationViewModel
        {
            get => (SyncErrorNotificationViewModel)GetValue(SyncErrorNotificationViewModelProperty);
            set => SetValue(SyncErrorNotificationViewModelProperty, value);
        }

        public SyncErrorNotificationViewModel LogNotificationViewModel
        {
            get => (SyncErrorNotificationViewModel)GetValue(LogNotificationViewModelProperty);
            set => SetValue(LogNotificationViewModelProperty, value);
        }

        public SettingsToolTipViewModel SettingsToolTipViewModel
        {
            get => (SettingsToolTipViewModel)GetValue(SettingsToolTipViewModelProperty);
            set => SetValue(SettingsToolTipViewModelProperty, value);
        }

        public LoaderViewModel LoaderViewModel
        {
            get => (LoaderViewModel)GetValue(LoaderViewModelProperty);
            set => SetValue(LoaderViewModelProperty, value);
        }

        public bool ShowBlur
        {
            get => (bool)GetValue(ShowBlurProperty);
            set => SetValue(ShowBlurProperty, value);
        }

        /// <summary>
        /// Virtual, so a derived control can change how the expand request is raised. The click's
        /// RoutedEventArgs are passed on unchanged.
        /// </summary>
        protected virtual void ExpandTaskPane(EventArgs e)
        {
            ExpandTaskPaneEvent?.Invoke(this, e);
        }

        private void btnSideBarExpand_Click(object sender, RoutedEventArgs e)
        {
            // The tag is written before the event so that a handler reading it sees which button
            // caused the expand.
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "expand";
            ExpandTaskPane(e);
        }

        private void btnSideBarSearch_Click(object sender, RoutedEventArgs e)
        {
            ShowSearchPane(e);
        }

        protected virtual void ShowSearchPane(EventArgs e)
        {
            ShowSearchPaneEvent?.Invoke(this, e);
        }

        private void BtnSideBarNotification_Click(object sender, RoutedEventArgs e)
        {
            
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "sidebarnotification";
            ExpandTaskPane(e);
        }

        private void BtnHome_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "home";
            ExpandTaskPane(e);
        }

        private void BtnSideBarHistory_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "history";
            ExpandTaskPane(e);
        }

        private void BtnSideBarContact_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "contact";
            ExpandTaskPane(e);
        }

        private void BtnSideBarSetting_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "setting";
            ExpandTaskPane(e);
        }

        private void BtnSideBarNavigate_Click(object sender, RoutedEventArgs e)
        {
            // Looks through the main window into the notification panel. The pending mail ids are
            // attached only while the unlogged email grid is visible.
            if (Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail.Visibility == Visibility.Visible)
            {
                // Both URLs are empty strings, and MailIds carries the task pane control's list of
                // unlogged mail ids.
                NavigateEvent?.Invoke(sender, new MultipleMailUploadEventArgs { FolderUrl = "", WebUrl = "", MailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds });
            }
            else
            {
                // MailIds is not set here, so subscribers get whatever default the argument type
                // gives it.
                NavigateEvent?.Invoke(sender, new MultipleMailUploadEventArgs { FolderUrl = "", WebUrl = "" });
            }
        }

        /// <summary>
        /// Raises LoadHistoryEvent with this control as sender. LoadContacts and LoadSettings below
        /// follow the same pattern.
        /// </summary>
        protected void LoadHistory(EventArgs e)
        {
            LoadHistoryEvent?.Invoke(this, e);
        }

        protected void LoadContacts(EventArgs e)
        {
            LoadContactsEvent?.Invoke(this, e);
        }

        protected void LoadSettings(EventArgs e)
        {
            LoadSettingsEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Uses the same "home" tag as BtnHome, so a subscriber cannot tell these two clicks apart.
        /// </summary>
        private void BtnNotSynced_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "home";
            ExpandTaskPane(e);
        }

        private void BtnSynced_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "sidebarmaillogged";


            ExpandTaskPane(e);
        }

        private void BtnSyncError_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.ExpandEventSourceProperty = "sidebarerrormetadata";
            ExpandTaskPane(e);
        }

        /// <summary>
        /// Attaches the shared tooltip to the settings button and opens it on hover. MouseLeave
        /// closes the same instance.
        /// </summary>
        private void btnSideBarSetting_MouseEnter(object sender, MouseEventArgs e)
        {
            btnSideBarSetting.ToolTip = _tooltip;
            _tooltip.IsOpen = true;
        }

        private void btnSideBarSetting_MouseLeave(object sender, MouseEventArgs e)
        {
            _tooltip.IsOpen = false;
        }
        /// <summary>
        /// One tooltip instance is reused for every hover instead of being created per event.
        /// </summary>
        private readonly ToolTip _tooltip = new ToolTip { Content = "My Tooltip" };
        /// <summary>
        /// Joins the localized settings label, a space, a newline, " Connected to: " and the
        /// connected company name. For example, a label of "Settings" and a company of "X" give
        /// "Settings ", a new line, then " Connected to: X".
        /// </summary>
        public string SettingsTooltip()
        {
            return CytefenResource.Settings + " " + Environment.NewLine + " Connected to: " + Context.CytefenConnectContext.Instance.ConnectedCompany;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded already runs on the UI thread, so Dispatcher.Invoke runs this delegate at
            // once and synchronously.
            this.Dispatcher.Invoke(new Action(() =>
            { 
                if(LoaderViewModel != null) {
                    LoaderViewModel.IsLoading = true;
                }
                
            }));
        }
    }
}
