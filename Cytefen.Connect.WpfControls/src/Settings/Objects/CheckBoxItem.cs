/*
 * Holds one quick-access check box option as a bindable object. The constructor sets the initial
 * state without raising events, and the two setters raise PropertyChanged only when the value
 * really changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    /// <summary>
    /// One quick-access option: Key identifies it (and is its resource key), Name is the text shown.
    /// </summary>
    public class CheckBoxItem : ICheckBoxItem, INotifyPropertyChanged
    {
        private bool _isChecked;
        private string _name;

        public CheckBoxItem(string name, bool isChecked, string key)
        {
            _name = name;
            _isChecked = isChecked;
            Key = key;
        }

        /// <summary>
        /// Key is fixed once constructed, unlike Name and IsChecked.
        /// </summary>
        public string Key { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // Writing back an unchanged value returns here, so a two-way binding raises no
                // event.
                if (_isChecked == value)
                    return;
                _isChecked = value;
                SignalPropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (_name == value)
                    return;
                _name = value;
                SignalPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property, e.g. "IsChecked" when called from that
        /// setter.
        /// </summary>
        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
