/*
 * Exposes one bindable collection of DataGridRowContact rows for binding.
 */
using System;
using Cytefen.Connect.WpfControls.Common;
using System.Collections.ObjectModel;

namespace Cytefen.Connect.ViewModel
{
    public class CanCreateContactViewModel: BaseViewModel
    {
        private ObservableCollection<DataGridRowContact> _notExistContactResults;

        public ObservableCollection<DataGridRowContact> NotExistContactResults
        {
            get
            {
                return _notExistContactResults;
            }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check.
                // Assigning the same instance is ignored, while a new instance with identical rows
                // is signalled.
                if (object.Equals(_notExistContactResults, value)) return;

                _notExistContactResults = value;
                SignalPropertyChanged("NotExistContactResults");
            }
        }
    }
}
