/*
 * Backs a WPF settings panel that lists company links and lets the user add, modify or delete
 * them. The control holds no link logic of its own. It turns button clicks and combo-box picks
 * into calls on the delegates of the bound ICompanyLinksSettingsObject, which must be set before
 * any of these handlers run. Expand and collapse clicks toggle the list locally. One
 * CreateCompanyLink window is built in the constructor and reused. Its close and create events
 * both hide it, and create also forwards to the CreateCompanyLink delegate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Cytefen.Connect.WpfControls.Settings.CompanyLinkControls;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;

namespace Cytefen.Connect.WpfControls.Settings.Templates
{
    public partial class CompanyLinksTemplate
    {
        public static readonly DependencyProperty CompanyLinksSettingsObjectProperty = DependencyProperty.Register(
            nameof(CompanyLinksSettingsObject), 
            typeof(ICompanyLinksSettingsObject),
            typeof(CompanyLinksTemplate), 
            new PropertyMetadata(null));

        public ICompanyLinksSettingsObject CompanyLinksSettingsObject
        {
            get => (ICompanyLinksSettingsObject)GetValue(CompanyLinksSettingsObjectProperty);
            set => SetValue(CompanyLinksSettingsObjectProperty, value);
        }

        public static readonly DependencyProperty ExpandCompanyLinkVisibilityProperty = DependencyProperty.Register(
            nameof(ExpandCompanyLinkVisibility),
            typeof(Visibility),
            typeof(CompanyLinksTemplate),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Backed by the registered property, so bindings see changes made through this setter.
        /// </summary>
        public Visibility ExpandCompanyLinkVisibility
        {
            get { return (Visibility)GetValue(ExpandCompanyLinkVisibilityProperty); }
            set { SetValue(ExpandCompanyLinkVisibilityProperty, value); }
        }

        private readonly CreateCompanyLink _objCreateCompanyLinkWindow;

        public CompanyLinksTemplate()
        {
            InitializeComponent();
            // Binding the XAML root to this control, rather than to an inherited DataContext, lets
            // the XAML bind to the dependency properties declared here.
            Root.DataContext = this;

            // Overrides the registered default of Visible, so each new instance starts with this
            // value Collapsed.
            ExpandCompanyLinkVisibility = Visibility.Collapsed;

            // Placed by screen fraction: on a 1920 by 1080 primary screen, Left is 1920 / 1.32 ≈
            // 1454.5 and Top is 1080 / 2.5 = 432.
            _objCreateCompanyLinkWindow = new CreateCompanyLink
            {
                WindowStartupLocation = WindowStartupLocation.Manual,
                Left = SystemParameters.PrimaryScreenWidth / 1.32,
                Top = SystemParameters.PrimaryScreenHeight / 2.5
            };
            _objCreateCompanyLinkWindow.CloseClick += BtnCloseCreateCompanyLinks_OnClick;
            _objCreateCompanyLinkWindow.CreateClick += BtnCreateCompanyLinksAdd_OnClick;
        }

        #region Visibility
        /// <summary>
        /// Hides the link list and add button and swaps which expand button shows; btnExpand_Click
        /// restores the opposite state.
        /// </summary>
        private void btnExpandMore_Click(object sender, RoutedEventArgs e)
        {
            btnExpand.Visibility = Visibility.Visible;
            btnExpandMore.Visibility = Visibility.Collapsed;
            companyLinkItemSource.Visibility = Visibility.Collapsed;
            addButton.Visibility = Visibility.Collapsed;
        }


        private void btnExpand_Click(object sender, RoutedEventArgs e)
        {
            btnExpand.Visibility = Visibility.Collapsed;
            btnExpandMore.Visibility = Visibility.Visible;
            companyLinkItemSource.Visibility = Visibility.Visible;
            addButton.Visibility = Visibility.Visible;
        }
        #endregion


        #region Combobox Events
        private void CombolistingFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected value is a ContentControl, and its Name, not its content, picks the
            // action.
            var selectedItem = (ContentControl)((Selector)sender).SelectedValue;

            // Resetting SelectedIndex to -1 at the end raises this handler again with nothing
            // selected, and this check ends that second pass. The reset also lets the user pick
            // the same item twice in a row.
            if (selectedItem == null) return;
            switch (selectedItem.Name)
            {
                case "ItemModify":
                    var selectedCompanyLink = (sender as ComboBox)?.DataContext as ICompanyLink;
                    // The edited link travels as the Source of the new args, so the shared
                    // CreateCompanyLink delegate can tell a modify from the add path, which leaves
                    // Source unset.
                    CompanyLinksSettingsObject.CreateCompanyLink?.Invoke(sender, new RoutedEventArgs(e.RoutedEvent, selectedCompanyLink));
                    break;
                case "ItemDelete":
                    CompanyLinksSettingsObject.DeleteCompanyLink?.Invoke(sender, e);
                    break;
            }

            ((Selector)sender).SelectedIndex = -1;
        }
        #endregion


        #region Events

        private void AddCompanyLinkButton_Click(object sender, RoutedEventArgs e)
        {
            CompanyLinksSettingsObject.CreateCompanyLink?.Invoke(sender, new RoutedEventArgs(e.RoutedEvent));
        }

        private void BtnCreateCompanyLinksAdd_OnClick(object sender, RoutedEventArgs e)
        {
            CloseCreateCompanyLinkPopup();
            CompanyLinksSettingsObject.CreateCompanyLink?.Invoke(sender, e);
        }

        private void BtnCloseCreateCompanyLinks_OnClick(object sender, RoutedEventArgs e)
        {
            CloseCreateCompanyLinkPopup();
        }
        #endregion

        private void CloseCreateCompanyLinkPopup()
        {
            // Hides rather than closes, so the single window built in the constructor stays
            // usable; Dispatcher.Invoke runs the change synchronously on this control's UI thread.
            this.Dispatcher.Invoke(() => { _objCreateCompanyLinkWindow.Visibility = Visibility.Collapsed; } );
        }
    }
}
