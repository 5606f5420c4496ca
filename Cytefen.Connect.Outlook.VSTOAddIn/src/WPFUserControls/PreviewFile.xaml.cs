/*
 * A WPF user control that hands close requests to its host by raising CloseEvent instead of
 * closing anything itself.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// Interaction logic for PreviewFile.xaml
    /// </summary>
    public partial class PreviewFile : UserControl
    {
        public event EventHandler CloseEvent;
        private int _companyId;
        private static string _serviceApiUrl = string.Empty;

        public PreviewFile()
        {
            InitializeComponent();
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the closing keeps the window open.
            e.Cancel = true;
        }


        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            // With no subscriber, the null-conditional call raises nothing, so the click has no
            // effect.
            CloseEvent?.Invoke(this, e);
        }
    }
}
