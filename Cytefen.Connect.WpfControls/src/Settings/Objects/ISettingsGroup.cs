/*
 * A named group of settings objects kept in an observable collection, so additions and removals
 * raise change notifications.
 */
using System.Collections.ObjectModel;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    public interface ISettingsGroup
    {
        string SettingGroupName { get; set;}
        ObservableCollection<ISettingsObject> SettingsObjects { get; set; }
    }
}
