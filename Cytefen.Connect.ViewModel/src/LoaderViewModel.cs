/*
 * Exposes a single IsLoading flag that a WPF view can bind to, raising PropertyChanged only when
 * the flag actually flips.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Cytefen.Connect.WpfControls;

namespace Cytefen.Connect.ViewModel
{
    public class LoaderViewModel : INotifyPropertyChanged
    {
        private bool _isLoading;
        public bool IsLoading {
            get => _isLoading;
            set
            {
                // An unchanged value returns early, so setting true twice raises one event.
                if (object.Equals(_isLoading, value))
                    return;
                _isLoading = value;
                SignalPropertyChanged();
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
