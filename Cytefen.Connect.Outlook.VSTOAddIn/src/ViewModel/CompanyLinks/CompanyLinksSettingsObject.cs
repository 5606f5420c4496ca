using System.Windows;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.CompanyLinks
{
    /// <summary>
    /// The company-links row of the admin settings: the links, the link being created and the
    /// handlers the Settings view wires to create, delete and close.
    /// </summary>
    public class CompanyLinksSettingsObject : SettingsObject, ICompanyLinksSettingsObject
    {
        private ICompanyLinkList _companyLinks;
        private INewCompanyLink _newCompanyLink;

        public ICompanyLinkList CompanyLinks
        {
            get => _companyLinks;
            set
            {
                _companyLinks = value;
                SignalPropertyChanged();
            }
        }

        public INewCompanyLink NewCompanyLink
        {
            get => _newCompanyLink;
            set
            {
                _newCompanyLink = value;
                SignalPropertyChanged();
            }
        }

        public RoutedEventHandler CreateCompanyLink { get; set; }
        public RoutedEventHandler DeleteCompanyLink { get; set; }
        public RoutedEventHandler CloseCompanyLinkPopup { get; set; }
    }
}
