/*
 * Adds a group of three buttons to Outlook's built-in mail tab in explorer and mail-reading
 * windows. One toggles the add-in's task pane. One opens a modal case-creation dialog that, when a
 * case number comes back, chains into a second modal showing it with a link. One restores and
 * focuses a separate desktop process, starting it from the add-in's own folder when none is
 * running. Load enables the case button only when exactly one mail item is selected, and both
 * dialogs receive the current Outlook window handle from the task pane control.
 */
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUps;
using 
Cytefen.Connect.Outlook.VSTOAddIn.ADXTools;
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Cytefen.Connect.Resources;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public class CytefenRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        // SW_RESTORE
        public const int SwRestore = 9;

        /// <summary>
        /// Designer container; stays null unless components are added, so Dispose checks it first.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabMail;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup cytefenGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnShowHideCytefenTaskPane;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCreateCase;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCytefenExplorer;

        /// <summary>
        /// Static so the static dialog methods below can log through it.
        /// </summary>
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        public CytefenRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        private void CytefenRibbon_Load(object sender, Microsoft.Office.Tools.Ribbon.RibbonUIEventArgs e)
        {
            var selecteditems = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
            if (selecteditems != null)
            {
                // Outlook collections are 1-based, so [1] is the sole item; the && keeps the index
                // from being read unless exactly one item is selected.
                if (selecteditems.Count == 1 && selecteditems[1] is Microsoft.Office.Interop.Outlook.MailItem)
                {
                    btnCreateCase.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Used with SwRestore (9), the SW_RESTORE command, to un-minimise a window before it is
        /// brought forward.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(HandleRef hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr windowHandle);

        private void btnShowHideCytefenTaskPane_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            ShowAddIn();
        }

        private void btnCreateCase_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            ShowCreateCasePopup();
        }

        private static void ShowAddIn()
        {
            Globals.ThisAddIn.TpControl
                .ToggleFormVisibilityThreadSafe();
        }

        private static void ShowCreateCasePopup()
        {
            Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            // Declared null before the button lambdas so they capture the variable and see the
            // dialog assigned further down.
            ModalDialog dialog = null;
            IDialogModel modalViewModel = new DialogModel
            {
                ShowLogo = false,
                WindowHeader = Resources.Resources.CytefenResource.CreateCase
            };
            CreateCaseModal userControl = new CreateCaseModal();
            modalViewModel.UserControl = userControl;
            // Create hands the work to the control's own btnCreate_Click, which returns a case
            // number and a URL, and its enabled check follows userControl.IsButtonsVisible.
            modalViewModel.PrimaryButton = ModalPopUpHelper.CreateModalButton("Create",  async parameter =>
            {
                var (caseNumber, navigationUrl) = await ((parameter as DialogModel).UserControl as CreateCaseModal).btnCreate_Click(null, null);
                // With a case number the dialog closes and the success modal opens; without one it
                // closes only when the URL is also empty, otherwise it stays open.
                if (!string.IsNullOrEmpty(caseNumber))
                {
                    dialog?.Close();
                    CaseCreationSuccessMessage(navigationUrl, caseNumber);
                }
                else
                {
                    if(string.IsNullOrEmpty(navigationUrl))
                    {
                        dialog?.Close();
                    }
                }
            },
              _ => userControl.IsButtonsVisible );

            modalViewModel.SecondaryButton = ModalPopUpHelper.CreateModalButton("Cancel",  _ =>
            {
                dialog?.Close();
            }, null);
            modalViewModel.PrimaryButton.IsEnabled = false;
            dialog = ModalPopUpHelper.CreateModalDialogObject(modalViewModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();

            Logger.LogInformation("Exited the {Method}", Logger.GetCallingMemberDetailsWithFilePath());
        }

        /// <summary>
        /// Opens the modal pop up for the created case number
        /// </summary>
        /// <param name="navigateUrl">Navigate URL to the case</param>
        /// <param name="caseNumber">Case number to display to the modal</param>
        private static void CaseCreationSuccessMessage(string navigateUrl , string caseNumber)
        {
            Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            ModalDialog dialog = null;
            IDialogModel modalViewModel = new DialogModel
            {
                ShowLogo = false,
                WindowHeader = Resources.Resources.CytefenResource.CaseCreatedTitle
            };

            // CaseNavigate closes the dialog first and opens the URL only when one was supplied;
            // Dismiss just closes.
            modalViewModel.PrimaryButton = ModalPopUpHelper.CreateModalButton("CaseNavigate",  _ =>
            {
                dialog?.Close();
                if (!string.IsNullOrEmpty(navigateUrl))
                {
                    System.Diagnostics.Process.Start(navigateUrl.EncodeUrlForSpecialChars());
                }
            }, null);
            modalViewModel.SecondaryButton = ModalPopUpHelper.CreateModalButton("Dismiss",  _ =>
            {
                dialog?.Close();
            }, null);
            var userControl = new CreateCaseSuccessPopUp
            {
                CaseNumber = caseNumber
            };
            modalViewModel.UserControl = userControl;
            dialog = ModalPopUpHelper.CreateModalDialogObject(modalViewModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();
            // Runs after ShowDialog returns, so with no URL the case number is still shown first
            // and the error message follows.
            if(string.IsNullOrEmpty(navigateUrl))
            {
                ModalPopUpHelper.ShowMessage(Resources.Resources.CytefenResource.CreateCaseErrorMessage, Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            }
            Logger.LogInformation("Exited the {Method}", Logger.GetCallingMemberDetailsWithFilePath());
        }

        private void btnCytefenExplorer_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            FocusProcess("Cytefen.Connect.Explorer");
        }

        private void FocusProcess(string procName)
        {
            Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            // Matches by process name without the .exe extension; with several matches only the
            // first is restored and focused.
            var processes = System.Diagnostics.Process.GetProcessesByName(procName);
            if (processes.Length != 0)
            {
                IntPtr winHandle = IntPtr.Zero;
                winHandle = processes[0].MainWindowHandle;
                // ShowWindowAsync posts the restore without waiting for it, then
                // SetForegroundWindow brings the window to the front.
                ShowWindowAsync(new HandleRef(null, winHandle), SwRestore);
                SetForegroundWindow(processes[0].MainWindowHandle);
            }
            else
            {
                // With none running, the executable is started from the add-in's own folder and
                // the method calls itself so the new process goes through the lookup and focus
                // branch.
                System.Diagnostics.Process.Start(AssemblyDirectory() + @"\Cytefen.Connect.Explorer.exe");
                FocusProcess(procName);
            }
        }

        public string AssemblyDirectory()
        {
            var codeBase = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            var path = Uri.UnescapeDataString(codeBase.Path);
            return System.IO.Path.GetDirectoryName(path);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the group inside the built-in TabMail tab, found by Office control id, rather
        /// than adding a new tab. RibbonType limits the ribbon to Outlook explorer and mail-read
        /// windows. Create Case starts disabled and hidden; Load changes only Enabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabMail = this.Factory.CreateRibbonTab();
            this.cytefenGroup = this.Factory.CreateRibbonGroup();
            this.btnShowHideCytefenTaskPane = this.Factory.CreateRibbonButton();
            this.btnCreateCase = this.Factory.CreateRibbonButton();
            this.btnCytefenExplorer = this.Factory.CreateRibbonButton();
            this.tabMail.SuspendLayout();
            this.cytefenGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMail
            // 
            this.tabMail.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tabMail.ControlId.OfficeId = "TabMail";
            this.tabMail.Groups.Add(this.cytefenGroup);
            this.tabMail.Label = "TabMail";
            this.tabMail.Name = "tabMail";
            // 
            // cytefenGroup
            // 
            this.cytefenGroup.Items.Add(this.btnShowHideCytefenTaskPane);
            this.cytefenGroup.Items.Add(this.btnCreateCase);
            this.cytefenGroup.Items.Add(this.btnCytefenExplorer);
            this.cytefenGroup.Label = "Cytefen Group";
            this.cytefenGroup.Name = "cytefenGroup";
            // 
            // btnShowHideCytefenTaskPane
            // 
            this.btnShowHideCytefenTaskPane.Image = global::Cytefen.Connect.Outlook.VSTOAddIn.Properties.Resources.CytefenConnect;
            this.btnShowHideCytefenTaskPane.Label = "Cytefen Connect";
            this.btnShowHideCytefenTaskPane.Name = "btnShowHideCytefenTaskPane";
            this.btnShowHideCytefenTaskPane.ShowImage = true;
            this.btnShowHideCytefenTaskPane.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnShowHideCytefenTaskPane_Click);
            // 
            // btnCreateCase
            // 
            this.btnCreateCase.Enabled = false;
            this.btnCreateCase.Image = global::Cytefen.Connect.Outlook.VSTOAddIn.Properties.Resources.CytefenCase;
            this.btnCreateCase.Label = "Create Case";
            this.btnCreateCase.Name = "btnCreateCase";
            this.btnCreateCase.ShowImage = true;
            this.btnCreateCase.Visible = false;
            this.btnCreateCase.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCreateCase_Click);
            // 
            // btnCytefenExplorer
            // 
            this.btnCytefenExplorer.Image = global::Cytefen.Connect.Outlook.VSTOAddIn.Properties.Resources.CytefenConnect_explorer;
            this.btnCytefenExplorer.Label = "Cytefen Explorer";
            this.btnCytefenExplorer.Name = "btnCytefenExplorer";
            this.btnCytefenExplorer.ShowImage = true;
            this.btnCytefenExplorer.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCytefenExplorer_Click);
            // 
            // CytefenRibbon
            // 
            this.Name = "CytefenRibbon";
            this.RibbonType = "Microsoft.Outlook.Explorer, Microsoft.Outlook.Mail.Read";
            this.Tabs.Add(this.tabMail);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.CytefenRibbon_Load);
            this.tabMail.ResumeLayout(false);
            this.tabMail.PerformLayout();
            this.cytefenGroup.ResumeLayout(false);
            this.cytefenGroup.PerformLayout();
            this.ResumeLayout(false);
        }
    }

    partial class ThisRibbonCollection
    {
        /// <summary>
        /// Typed accessor that returns this ribbon's instance through GetRibbon.
        /// </summary>
        internal CytefenRibbon CytefenRibbon
        {
            get { return this.GetRibbon<CytefenRibbon>(); }
        }
    }
}
