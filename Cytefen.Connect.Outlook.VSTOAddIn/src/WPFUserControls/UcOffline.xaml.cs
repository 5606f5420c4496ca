/*
 * Shows license and connectivity messages over the add-in's task pane. Each public mode method can
 * be called from any thread, because it runs its work through Dispatcher.Invoke. The methods
 * switch child grids and the control's own Visibility, which all the modes share. In
 * InvalidLicenseMode, the reason code in the shared context singleton picks which message grid
 * appears.
 */
using System.Configuration;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.Context;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// Interaction logic for UcOffline.xaml
    /// </summary>
    public partial class UcOffline : UserControl
    {
        public UcOffline()
        {
            InitializeComponent();

        }

        private void btnNoInternetClose_Click(object sender, RoutedEventArgs e)
        {

        }

        private void txtNoLicenseClickHere_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The URL comes from the app settings, so changing the link needs only config. The
            // value goes through the EncodeUrlForSpecialChars extension before Process.Start hands
            // it to the OS.
            string licenseUrl = ConfigurationManager.AppSettings["LicenseWebUrl"];

            Process.Start(licenseUrl?.EncodeUrlForSpecialChars());
        }


        /// <summary>
        /// Show invalid License message
        /// </summary>
        /// <param name="message1"></param>
        /// <param name="message2"></param>
        public void InvalidLicenseMode(string message1, string message2)
        {

            // Invoke is synchronous: the caller waits until the UI thread has applied the change.
            Dispatcher?.Invoke(() =>
            {

                // The reason code comes from the context singleton, not from the parameters. Only
                // the final branch uses message1 and message2. With code 104, for example, the
                // invalid-license grid shows and both messages are ignored.
                if (CytefenConnectContext.Instance.LicenseReasonCode == 102)
                {
                    this.GrdMessageInvalidLicenses.Visibility = Visibility.Hidden;
                    this.GrdMessageNoLicenses.Visibility = Visibility.Hidden;
                    this.GrdMessageLicensesExceed.Visibility = Visibility.Visible;
                    // The shown grid takes the expanded pane width so the message fills the pane.
                    GrdMessageLicensesExceed.Width = SizeController.GetExpandedTaskPaneWidth();
                }
                else if (CytefenConnectContext.Instance.LicenseReasonCode == 104 || CytefenConnectContext.Instance.LicenseReasonCode == 108)
                {
                    this.GrdMessageInvalidLicenses.Visibility = Visibility.Visible;
                    this.GrdMessageNoLicenses.Visibility = Visibility.Hidden;
                    this.GrdMessageLicensesExceed.Visibility = Visibility.Hidden;
                    GrdMessageInvalidLicenses.Width = SizeController.GetExpandedTaskPaneWidth();
                }
                else
                {
                    txtNoLicense.Text = message1;
                    txtNoLicenseClickHere.Text = message2;
                    this.GrdMessageNoLicenses.Visibility = Visibility.Visible;
                    this.GrdMessageInvalidLicenses.Visibility = Visibility.Hidden;
                    this.GrdMessageLicensesExceed.Visibility = Visibility.Hidden;
                    GrdMessageNoLicenses.Width = SizeController.GetExpandedTaskPaneWidth();
                }

                // Whatever grid a branch shows stays invisible until the control itself is shown.
                this.Visibility = Visibility.Visible;

            });

        }

        public void ValidLicenseMode()
        {

            Dispatcher?.Invoke(() =>
            {
                // This hides the whole control but leaves GridNoInternet as it is, so a later
                // InvalidLicenseMode can show the no-internet panel again.
                this.Visibility = Visibility.Hidden;

            });


        }

        /// <summary>
        /// executes on offline execution
        /// </summary>
        public void OffLineMode()
        {
            Dispatcher?.Invoke(() =>
            {
                // License grids are not reset, so a license message already shown stays visible
                // with this one.
                this.GridNoInternet.Visibility = Visibility.Visible;
                this.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// executes on onLine execution
        /// </summary>
        public void OnLineMode()
        {
            Dispatcher?.Invoke(() =>
            {
                // The no-internet panel and the whole control are hidden here.
                this.GridNoInternet.Visibility = Visibility.Hidden;
                this.Visibility = Visibility.Hidden;
            });
        }
    }
}
