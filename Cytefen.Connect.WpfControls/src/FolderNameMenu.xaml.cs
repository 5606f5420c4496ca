/*
 * Folder context-menu control whose XAML menu items call private click handlers, which re-raise
 * each click as a public event. Folder details, the pin or unpin label and the menu visibility are
 * dependency properties. The XAML reads them because Root's DataContext is the control itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls
{
    /// <summary>
    /// Interaction logic for FolderNameMenu.xaml
    /// </summary>
    public partial class FolderNameMenu : UserControl
    {
        public static readonly DependencyProperty FolderNameDetailsProperty = DependencyProperty.Register(
            "FolderNameDetails", typeof(IFolderName), typeof(FolderNameMenu),
            new PropertyMetadata(null));

        /// <summary>
        /// Text shown for the pin item, so one menu item can read as pin or unpin.
        /// </summary>
        public static readonly DependencyProperty PinnedOrUnpinnedMenuProperty = DependencyProperty.Register(
            "PinnedOrUnpinnedMenu", typeof(string), typeof(FolderNameMenu),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to Visible, so the menu shows unless a binding or setter hides it.
        /// </summary>
        public static readonly DependencyProperty MenuVisibilityProperty = DependencyProperty.Register(
            "MenuVisibility", typeof(Visibility), typeof(FolderNameMenu),
            new PropertyMetadata(Visibility.Visible));

        public FolderNameMenu()
        {
            InitializeComponent();
            // Without this, bindings in the XAML would resolve against the inherited DataContext
            // instead of these properties.
            Root.DataContext = this;
        }

        public IFolderName FolderNameDetails
        {
            get => (IFolderName) GetValue(FolderNameDetailsProperty);
            set => SetValue(FolderNameDetailsProperty, value);
        }

        public string PinnedOrUnpinnedMenu
        {
            get => (string) GetValue(PinnedOrUnpinnedMenuProperty);
            set => SetValue(PinnedOrUnpinnedMenuProperty, value);
        }

        public Visibility MenuVisibility
        {
            get => (Visibility) GetValue(MenuVisibilityProperty);
            set => SetValue(MenuVisibilityProperty, value);
        }

        /// <summary>
        /// Each event passes on the menu item's original sender and arguments, not this control, so
        /// subscribers get the clicked item.
        /// </summary>
        public event RoutedEventHandler FolderOpenClick;

        public event RoutedEventHandler CopyFolderPathClick;

        public event RoutedEventHandler FolderOpenInBrowserClick;

        public event RoutedEventHandler FolderPinnedClick;

        public event RoutedEventHandler FolderRenamePinClick;

        /// <summary>
        /// With no subscriber, a click does nothing.
        /// </summary>
        private void FolderOpen_Click(object sender, RoutedEventArgs e)
        {
            FolderOpenClick?.Invoke(sender, e);
        }

        private void CopyFolderPath_Click(object sender, RoutedEventArgs e)
        {
            CopyFolderPathClick?.Invoke(sender, e);
        }

        private void FolderOpenInBrowser_Click(object sender, RoutedEventArgs e)
        {
            FolderOpenInBrowserClick?.Invoke(sender, e);
        }

        private void FolderPinned_Click(object sender, RoutedEventArgs e)
        {
            FolderPinnedClick?.Invoke(sender, e);
        }

        private void FolderRenamePin_Click(object sender, RoutedEventArgs e)
        {
            FolderRenamePinClick?.Invoke(sender, e);
        }
    }
}
