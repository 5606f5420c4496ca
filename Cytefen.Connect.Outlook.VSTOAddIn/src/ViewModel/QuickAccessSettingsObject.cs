/*
 * Holds the state behind a quick-access settings view: a bindable list of check-box choices, a
 * flag for the save button's visibility, a click handler and a link list. Choices and
 * IsSaveButtonVisible return early on an unchanged value and otherwise store it and pass their own
 * name to the inherited SignalPropertyChanged. OnClick and MyLinks are plain auto-properties and
 * signal nothing when assigned.
 */
#region Usings

using System.Collections.ObjectModel;
using System.Windows;
using Cytefen.Connect.WpfControls.Settings.Objects;

#endregion Usings

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class QuickAccessSettingsObject : SettingsObject, IQuickAccessSettingsObject
    {
        #region Private Fields

        private ObservableCollection<CheckBoxItem> _choices;

        private bool _isSaveButtonVisible;


        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Nothing in this class invokes the handler; whoever sets it decides what a click does.
        /// </summary>
        public RoutedEventHandler OnClick { get; set; }

        /// <summary>
        /// The user's own links shown with the quick-access settings.
        /// </summary>
        public Cytefen.Connect.WpfControls.Settings.MyLinks.IMyLinkList MyLinks { get; set; }

        public ObservableCollection<CheckBoxItem> Choices
        {
            get { return _choices; }

            set
            {
                // Equals on the collection compares references, so assigning the same instance
                // again signals nothing, while a new instance with identical contents still
                // signals.
                if (Equals(_choices, value))
                {
                    return;
                }
                _choices = value;
                SignalPropertyChanged("Choices");
            }
        }

        public bool IsSaveButtonVisible
        {
            get { return _isSaveButtonVisible; }

            set
            {
                if (Equals(_isSaveButtonVisible, value))
                {
                    return;
                }
                _isSaveButtonVisible = value;
                SignalPropertyChanged("IsSaveButtonVisible");
            }
        }

        #endregion Public Properties
    }
}
