/*
 * Code-behind for a WPF form that collects a new company link. The link model is held in the
 * NewCompanyLink dependency property, and two combo boxes write the installation language and
 * module name into it. Selecting a link type or module shows the matching groups of fields and
 * resizes the control to fit them. Each text change and each link-type change reruns IsFormValid,
 * which enables the create button and, as a side effect, resets the ShowSites choices from the
 * model's ActionName. The control saves nothing itself: the buttons only raise CloseClick or
 * CreateClick for the host to handle, and NewCompanyLink must be assigned before the user types or
 * picks anything, since the handlers read it without a null check.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinkControls
{
    /// <summary>
    /// Interaction logic for CreateCompanyLink.xaml
    /// </summary>
    public partial class CreateCompanyLink
    {
        /// <summary>
        /// Fills the four combo boxes from fixed lists; ShowSites starts with only the default type
        /// and is widened to all types later, when ActionName is not Create.
        /// </summary>
        public CreateCompanyLink()
        {
            InitializeComponent();
            // Makes the control its own data context under Root, so bindings inside Root resolve
            // against properties such as NewCompanyLink.
            this.Root.DataContext = this;
            this.LinkTypeComboBox.ItemsSource = CompanyLinkUiTypes.AllTypes;
            this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.OnlyDefaultType;
            this.CytefenModulesComboBox.ItemsSource = CytefenModuleTypes.AllTypes;
            this.IstallationLanguageComboBox.ItemsSource = InstallationLanguages.AllTypes;
            this.txtTitle.Focus();
        }

        /// <summary>
        /// Backing store for NewCompanyLink; it defaults to null, so the host has to assign a model
        /// before any handler below runs.
        /// </summary>
        public static readonly DependencyProperty NewCompanyLinkProperty =
            DependencyProperty.Register("NewCompanyLink", typeof(INewCompanyLink), typeof(CreateCompanyLink), new PropertyMetadata(null));

        public INewCompanyLink NewCompanyLink
        {
            set
            {
                SetValue(NewCompanyLinkProperty, value);
            }
            get
            {
                return (INewCompanyLink)GetValue(NewCompanyLinkProperty);
            }
        }

        /// <summary>
        /// Reshapes the form for the selected link type. Linklist shows both SharePoint grids (URL
        /// fields plus location lookup) at height 450, and SharePoint shows only the SharePoint
        /// grid at 375. Any other type falls through to the module layout, where the choice between
        /// 365 (Contact, with the second module row and the companies title) and 325 (a single row)
        /// depends on the module combo, not on the link type.
        /// </summary>
        private void LinkTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LinkTypeComboBox.SelectedItem?.ToString() == CompanyLinkUiTypes.Linklist)
            {
                this.gridSharePointLookup.Visibility = Visibility.Visible;
                this.SharePointGrid.Visibility = Visibility.Visible;
                this.CytefenModuleGrid.Visibility = Visibility.Collapsed;
                this.Height = 450;
                // In Create mode only the default show-sites type may be picked; when editing, all
                // types are offered.
                if(this.NewCompanyLink.ActionName == Cytefen.Connect.Resources.Resources.CytefenResource.Create)
                {
                    this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.OnlyDefaultType;
                }
                else
                {
                    this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.AllTypes;
                }
            }
            else if (LinkTypeComboBox.SelectedItem?.ToString() == CompanyLinkUiTypes.SharePoint)
            {
                this.SharePointGrid.Visibility = Visibility.Visible;
                this.gridSharePointLookup.Visibility = Visibility.Collapsed;
                this.CytefenModuleGrid.Visibility = Visibility.Collapsed;
                this.Height = 375;
                if (this.NewCompanyLink.ActionName == Cytefen.Connect.Resources.Resources.CytefenResource.Create)
                {
                    this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.OnlyDefaultType;
                }
                else
                {
                    this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.AllTypes;
                }
            }
            else if (this.CytefenModulesComboBox.SelectedItem?.ToString() == CytefenModuleTypes.Contact)
            {
                // Contact needs the second module row and its label, and the first label switches
                // to the companies title.
                this.SharePointGrid.Visibility = Visibility.Collapsed;
                this.gridSharePointLookup.Visibility = Visibility.Collapsed;
                this.CytefenModuleGrid.Visibility = Visibility.Visible;
                this.CytefenModuleGrid2.Visibility = Visibility.Visible;
                this.CytefenModuleGridL2.Visibility = Visibility.Visible;
                this.CytefenModuleGridL1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.CompanyLink_TitleForCompanies;
                this.Height = 365;
            }
            else
            {
                // Every other module uses one row with the plain title, so the second row and its
                // label are collapsed.
                this.SharePointGrid.Visibility = Visibility.Collapsed;
                this.gridSharePointLookup.Visibility = Visibility.Collapsed;
                this.CytefenModuleGrid.Visibility = Visibility.Visible;
                this.CytefenModuleGrid2.Visibility = Visibility.Collapsed;
                this.CytefenModuleGridL2.Visibility = Visibility.Collapsed;

                this.CytefenModuleGridL1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.CompanyLink_Title;
                this.Height = 325;
            }

            // Revalidates after the layout switch so the create button state follows the new
            // selection.
            ValidateForm();
        }

        /// <summary>
        /// Raised by both the cancel and the close button with the original sender and arguments;
        /// the host decides what closing means.
        /// </summary>
        public event RoutedEventHandler CloseClick;

        /// <summary>
        /// Raised by the create button; building and saving the link is left to the host.
        /// </summary>
        public event RoutedEventHandler CreateClick;

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseClick?.Invoke(sender, e);
        }
        private void BtnCloseCreateCompanyLink_OnClick(object sender, RoutedEventArgs e)
        {
            CloseClick?.Invoke(sender, e);
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            CreateClick?.Invoke(sender, e);
        }

        /// <summary>
        /// Each text handler moves the caret to the end and scrolls as far right as the box allows,
        /// so the end of a long value stays in view, then reruns validation. The URL, location
        /// lookup, postfix and query XML handlers below follow the same pattern.
        /// </summary>
        private void TxtTitle_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtTitle.CaretIndex = this.txtTitle.Text.Length;
            this.txtTitle.ScrollToHorizontalOffset(Double.MaxValue);
            ValidateForm();
        }

        private void TxtUrl_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtUrl.CaretIndex = this.txtUrl.Text.Length;
            this.txtUrl.ScrollToHorizontalOffset(Double.MaxValue);
            ValidateForm();
        }

        private void TxtLocationLookup_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtLocationLookup.CaretIndex = this.txtLocationLookup.Text.Length;
            this.txtLocationLookup.ScrollToHorizontalOffset(Double.MaxValue);
            ValidateForm();
        }

        private void TxtPostFixValue_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtPostFixValue.CaretIndex = this.txtPostFixValue.Text.Length;
            this.txtPostFixValue.ScrollToHorizontalOffset(Double.MaxValue);
            ValidateForm();
        }

        private void TxtQueryXML_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtQueryXML.CaretIndex = this.txtQueryXML.Text.Length;
            this.txtQueryXML.ScrollToHorizontalOffset(Double.MaxValue);
            ValidateForm();
        }

        /// <summary>
        /// Ties the create button's IsEnabled to IsFormValid; it runs after text and link-type
        /// changes, not on submit.
        /// </summary>
        private void ValidateForm()
        {
            if (IsFormValid())
            {
                this.createButton.IsEnabled = true;
            }
            else
            {
                this.createButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns whether the create button may be enabled, and also refreshes the ShowSites list
        /// and its enabled state. Checks depend on NewCompanyLink.Type: SharePoint needs a matching
        /// URL and a title, Linklist needs a location lookup value, and any other type passes with
        /// no field check.
        /// </summary>
        private bool IsFormValid()
        {
            // A CytefenModule value of "true", in any letter case, skips every field check.
            if (NewCompanyLink.CytefenModule != null &&
                NewCompanyLink.CytefenModule.ToLower() == "true")
            {
                return true;
            }

            // The ShowSites list is reset on every validation from ActionName, so it follows the
            // model even if ActionName changes after the layout handler ran.
            if (NewCompanyLink.Type == CompanyLinkUiTypes.SharePoint)
            {
                if (NewCompanyLink.ActionName == Cytefen.Connect.Resources.Resources.CytefenResource.Create)
                {
                    this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.OnlyDefaultType;
                }
                else
                {
                    this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.AllTypes;
                }
                // The regex has to match the whole text: an optional scheme, a dotted host name with
                // any ending, an optional port and an optional path, query or fragment.
                MatchCollection url = Regex.Matches(this.txtUrl.Text, @"^(http|http(s)?://)?([\w-]+\.)+[\w-]+(:\d+)?([/?#].*)?$");
                // Example: "portal.local:8080/sites/a" matches (host parts "portal." and "local",
                // port ":8080", path "/sites/a"), while "localhost" gives no match because the
                // host pattern needs at least one dot.
                if (string.IsNullOrEmpty(this.txtUrl.Text) || url.Count == 0)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(this.txtTitle.Text))
                {
                    return false;
                }
                
            }

            if (NewCompanyLink.Type == CompanyLinkUiTypes.Linklist)
            {
                if (NewCompanyLink.ActionName == Cytefen.Connect.Resources.Resources.CytefenResource.Create)
                {
                    this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.OnlyDefaultType;
                }
                else
                {
                    this.ShowSitesComboBox.ItemsSource = ShowSitesTypes.AllTypes;
                }
                // Linklist needs only the location lookup here; URL and title are not checked for
                // this type.
                if (string.IsNullOrEmpty(this.txtLocationLookup.Text))
                {
                    return false;
                }
            }

            // Reached only when every check passes, so the ShowSites combo's enabled state changes
            // only on a valid form: enabled in Create mode, disabled otherwise.
            if (NewCompanyLink.ActionName == Cytefen.Connect.Resources.Resources.CytefenResource.Create)
            {
                this.ShowSitesComboBox.IsEnabled = true;
            }
            else
            {
                this.ShowSitesComboBox.IsEnabled = false;
            }
            return true;
        }

        /// <summary>
        /// Shows the query XML grid for every show-sites choice except DocumentCenter, including
        /// when nothing is selected, since a null selection differs from the DocumentCenter string.
        /// </summary>
        private void ShowSitesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.ShowSitesComboBox.SelectedItem?.ToString() != ShowSitesTypes.DocumentCenter)
            {
                this.GrdQueryXML.Visibility = Visibility.Visible;
            }
            else
            {
                this.GrdQueryXML.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies the chosen language text into the model; clearing the selection stores null.
        /// </summary>
        private void IstallationLanguageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.NewCompanyLink.InstallationLanguage = this.IstallationLanguageComboBox.SelectedItem?.ToString();
        }

        /// <summary>
        /// Repeats the link-type layout so either combo can drive it, but without resetting
        /// ShowSites or revalidating.
        /// </summary>
        private void CytefenModulesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LinkTypeComboBox.SelectedItem?.ToString() == CompanyLinkUiTypes.Linklist)
            {
                this.gridSharePointLookup.Visibility = Visibility.Visible;
                this.SharePointGrid.Visibility = Visibility.Visible;
                this.CytefenModuleGrid.Visibility = Visibility.Collapsed;
                this.Height = 450;
            }
            else if (LinkTypeComboBox.SelectedItem?.ToString() == CompanyLinkUiTypes.SharePoint)
            {
                this.SharePointGrid.Visibility = Visibility.Visible;
                this.gridSharePointLookup.Visibility = Visibility.Collapsed;
                this.CytefenModuleGrid.Visibility = Visibility.Collapsed;
                this.Height = 375;
            }
            else
            {
                // The module name reaches the model only here, when the link type is neither
                // Linklist nor SharePoint; with those types the module choice is not recorded.
                this.NewCompanyLink.CytefenModuleName = this.CytefenModulesComboBox.SelectedItem?.ToString();

                if (this.CytefenModulesComboBox.SelectedItem?.ToString() == CytefenModuleTypes.Contact)
                {
                    this.SharePointGrid.Visibility = Visibility.Collapsed;
                    this.gridSharePointLookup.Visibility = Visibility.Collapsed;
                    this.CytefenModuleGrid.Visibility = Visibility.Visible;
                    this.CytefenModuleGrid2.Visibility = Visibility.Visible;
                    this.CytefenModuleGridL2.Visibility = Visibility.Visible;

                    this.CytefenModuleGridL1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.CompanyLink_TitleForCompanies;
                    this.Height = 365;
                }
                else
                {
                    this.SharePointGrid.Visibility = Visibility.Collapsed;
                    this.gridSharePointLookup.Visibility = Visibility.Collapsed;
                    this.CytefenModuleGrid.Visibility = Visibility.Visible;
                    this.CytefenModuleGrid2.Visibility = Visibility.Collapsed;
                    this.CytefenModuleGridL2.Visibility = Visibility.Collapsed;

                    this.CytefenModuleGridL1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.CompanyLink_Title;
                    this.Height = 325;
                }
            }
        }
    }
}
