/*
 * Holds the three values of the mail status text: header, description and icon. Each setter stores
 * its value and then raises PropertyChanged with that property's name, so a bound view refreshes
 * whenever the pane assigns one. Setting a value equal to the current one still raises the event.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// The status text shown above the log actions for the selected mail (not logged, logged,
    /// several mails selected, select a mail).
    /// </summary>
    public class EmailStatusTextViewModel : INotifyPropertyChanged
    {
        private string _header;
        private string _description;
        private ImageSource _mailIcon;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Header
        {
            get => _header;
            set
            {
                _header = value;
                SignalPropertyChanged();
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                SignalPropertyChanged();
            }
        }

        public ImageSource MailIcon
        {
            get => _mailIcon;
            set
            {
                _mailIcon = value;
                SignalPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, for example "Description"
        /// when called from that setter. The null-conditional invoke skips raising when nothing has
        /// subscribed.
        /// </summary>
        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
