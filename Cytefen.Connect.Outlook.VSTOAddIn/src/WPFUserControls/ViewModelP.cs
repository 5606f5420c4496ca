/*
 * View model that holds the list of companies, a multi-selection and a single selected company.
 * Each setter raises property-changed only when the new value differs from the stored one, by
 * reference for the collections.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Cytefen.Connect.ViewModel;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    public class ViewModelP : ViewModelBase
    {
        private ObservableCollection<Company> _companies;
        public ObservableCollection<Company> Companies
        {
            get
            {
                return _companies;
            }
            set
            {
                // Assigning the same collection instance raises nothing; adds and removes inside
                // it are reported by ObservableCollection itself, not by this property.
                if (_companies != value)
                {
                    _companies = value;
                    // The lambda gives ViewModelBase the property name, so the notification
                    // follows a rename of the property.
                    this.OnPropertyChanged(() => this.Companies);
                }
            }
        }

        private ObservableCollection<Company> _selectedCompanies;
        public ObservableCollection<Company> SelectedCompanies
        {
            get
            {
                return _selectedCompanies;
            }
            set
            {
                if (_selectedCompanies != value)
                {
                    _selectedCompanies = value;
                    // Bound controls see a new selection set only when a different collection is
                    // assigned here.
                    this.OnPropertyChanged(() => this.SelectedCompanies);
                }
            }
        }

        private Company _selectedCompany;
        public Company SelectedCompany
        {
            get
            {
                return _selectedCompany;
            }
            set
            {
                if (_selectedCompany != value)
                {
                    _selectedCompany = value;
                    // Raised after the field is stored, so handlers that read SelectedCompany get
                    // the new value.
                    this.OnPropertyChanged(() => this.SelectedCompany);
                }
            }
        }
    }
}
