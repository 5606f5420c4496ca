/*
 * Holds one tooltip string for data binding and raises PropertyChanged only when a set actually
 * changes it, so a bound view refreshes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class SettingsToolTipViewModel : INotifyPropertyChanged
    {

        private string _settingsToolTip;



        public string SettingsToolTip
        {
            get { return _settingsToolTip; }
            set
            {
                // Assigning an equal string, or null while already null, returns here without
                // raising the event.
                if (Equals(_settingsToolTip, value))
                    return;
                _settingsToolTip = value;
                SignalPropertyChanged();
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name.
        /// </summary>
        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
