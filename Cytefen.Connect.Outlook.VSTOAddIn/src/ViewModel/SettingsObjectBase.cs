using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// Common part of the settings rows (toggle, radio, text box, quick access) that the Settings view
    /// builds from the user/admin settings XML.
    /// </summary>
    public class SettingsObject : ISettingsObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public string TagName { get; set; }
        public int Order { get; set; }
        public bool IsToggleVisible { get; set; }
        public bool IsToggleEnabled { get; set; }
        public RoutedEventHandler ToggleOnChecked { get; set; }
        public RoutedEventHandler ToggleUnChecked { get; set; }
        public string SettingGroupName { get; set; }
        public ObservableCollection<ISettingsObject> SettingsObjects { get; set; }

        protected void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
