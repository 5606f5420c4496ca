/*
 * Exposes one bindable collection of ContactListing results; assigning a different collection
 * instance signals a change, while adding or removing items is reported by the
 * ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{

    public class ContactListingViewModel : BaseViewModel
    {
        private ObservableCollection<ContactListing> _contactListingResultItems;
        public ObservableCollection<ContactListing> ContactListingResultItems
        {
            get { return _contactListingResultItems; }
            set
            {
                if (Equals(_contactListingResultItems, value))
                {
                    return;
                }

                _contactListingResultItems = value;
                SignalPropertyChanged(nameof(ContactListingResultItems));
            }
        }

    }
}
