/*
 * Exposes a replaceable collection of UnloggedEmails rows and raises PropertyChanged when a
 * different collection is assigned.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
public class UnloggedEmailsViewModel : INotifyPropertyChanged
{
        private ObservableCollection<UnloggedEmails> _unloggedEmailObservableCollection;
        
        public ObservableCollection<UnloggedEmails> UnloggedEmailObservableCollection
        {
            get => _unloggedEmailObservableCollection;
            set
            {
                // ObservableCollection keeps reference equality, so reassigning the same instance
                // raises nothing; adding or removing items is reported by the collection itself,
                // not by this event.
                if (Equals(_unloggedEmailObservableCollection, value)) return;
                _unloggedEmailObservableCollection = value;
                SignalPropertyChanged();
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
