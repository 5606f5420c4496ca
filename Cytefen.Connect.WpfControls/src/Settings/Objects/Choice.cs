/*
 * One option of a radio-button setting as a bindable object. Id, DisplayName and TagName are fixed
 * at construction, and only IsSelected changes, raising PropertyChanged when it really does.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    /// <summary>
    /// One option of a radio-button setting: Id is the value saved, TagName the setting it belongs to.
    /// </summary>
    public class Choice : IChoice, INotifyPropertyChanged
    {
        private bool _isSelected;

        public Choice(string id, string displayName, string tagName)
        {
            Id = id;
            DisplayName = displayName;
            TagName = tagName;
        }

        public string Id { get; }

        public string DisplayName { get; }

        public string TagName { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Setting the same value returns early, so selecting an already selected choice
                // raises nothing.
                if (_isSelected == value)
                    return;
                _isSelected = value;
                SignalPropertyChanged();
            }
        }

        /// <summary>
        /// A control showing this object without a template shows the display name rather than the
        /// type name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
