/*
 * Exposes an observable collection of per-mail upload view models. Replacing the collection always
 * raises a property change, while additions and removals inside it are reported by the
 * ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class MultipleEmailUploadViewModel : BaseViewModel
    {
        private ObservableCollection<UploadMailsViewModel> _uploadEMailsViewModel;

        public ObservableCollection<UploadMailsViewModel> UploadEMailsViewModel
        {
            get => _uploadEMailsViewModel;
            set
            {
                _uploadEMailsViewModel = value;
                SignalPropertyChanged("UploadEMailsViewModel");
            }
        }
    }
}
