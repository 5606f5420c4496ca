/*
 * A modal for renaming a pinned folder: PinName seeds the text box on load, and the rename button
 * sets DialogResult true only when the name holds something besides spaces.
 */
using System;
using System.Windows;

namespace Cytefen.Connect.WpfControls.PinnedFolder
{
    public partial class RenamePinModal
    {
        public RenamePinModal()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        public static readonly DependencyProperty PinNameProperty =
            DependencyProperty.Register(
                "PinName",
                typeof(string),
                typeof(RenamePinModal));

        public string PinName
        {
            get { return (string)GetValue(PinNameProperty); }
            set { SetValue(PinNameProperty, value); }
        }

        private void RenameLocation_Click(object sender, RoutedEventArgs e)
        {
            // Only space characters are stripped, so "   " keeps the dialog open while " a " is
            // accepted; the value checked is PinName, not the text box.
            if (string.IsNullOrEmpty(PinName.Replace(" ", "")))
                return;
            DialogResult = true;
            Hide();

        }

        private void CancelRename_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Hide();
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() => this.Visibility = Visibility.Collapsed);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtBoxNewName.Text = PinName;
            // Puts the caret after the last character with nothing selected, e.g. at index 7 for
            // "Reports".
            txtBoxNewName.Select(PinName.Length, 0);
            txtBoxNewName.Focus();
        }
    }
}
