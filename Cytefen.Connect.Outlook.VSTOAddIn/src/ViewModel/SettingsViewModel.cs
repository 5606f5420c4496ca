using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// The groups of setting rows the Settings view shows.
    /// </summary>
    public class SettingsViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<SettingsGroup> _settingsGroups;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<SettingsGroup> SettingsGroups
        {
            get => _settingsGroups;
            set
            {
                _settingsGroups = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SettingsGroups)));
            }
        }
    }

    /// <summary>
    /// One titled group of setting rows.
    /// </summary>
    public class SettingsGroup : ISettingsGroup
    {
        public string SettingGroupName { get; set; }

        public ObservableCollection<ISettingsObject> SettingsObjects { get; set; }
    }

    /// <summary>
    /// The attributes of one setting element of the user/admin settings XML, as read (text).
    /// </summary>
    public class SettingAttributes
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Group { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public string Order { get; set; }
        public string Enabled { get; set; }
        public string Invoenabled { get; set; }
        public string IsAdminSetting { get; set; }
        public string IsVisible { get; set; }
    }
}
