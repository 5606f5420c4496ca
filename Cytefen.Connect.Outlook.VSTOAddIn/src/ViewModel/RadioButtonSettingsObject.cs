/*
 * Settings object that presents a list of choices as radio buttons. Each instance gets a new GUID
 * as its group name, so its buttons form their own group, separate from any other instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class RadioButtonSettingsObject : SettingsObject, IRadioButtonSettingsObject
    {
        private ObservableCollection<Choice> _choices;

        public RadioButtonSettingsObject()
        {
            // The "D" format gives 32 hex digits separated by hyphens.
            RadioGroupName = Guid.NewGuid().ToString("D");
        }

        public string RadioGroupName { get; set; }
        public RoutedEventHandler OnClick { get; set; }
        public RoutedEventHandler OnChecked { get; set; }
        public RoutedEventHandler UnChecked { get; set; }

        public ObservableCollection<Choice> Choices
        {
            get => _choices;
            set
            {
                // Assigning the same collection instance raises no notification.
                if (Equals(_choices, value))
                {
                    return;
                }

                _choices = value;
                SignalPropertyChanged("Choices");
            }
        }
    }
}
