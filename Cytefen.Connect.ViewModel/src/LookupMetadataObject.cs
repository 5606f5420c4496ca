/*
 * Extends a text-box metadata field with a set of choices to pick from. Each setter returns early
 * when the value is unchanged, so repeated assignments raise no PropertyChanged. Picking a choice
 * writes its Id into the inherited Value.
 */
using System.Collections.ObjectModel;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Lookup metadata implimentation
    /// </summary>
    public class LookupMetadataObject : TextBoxMetadataObject, ILookupMetadataObject
    {
        private ObservableCollection<IChoiceMetadataObject> _choices;
        private IChoiceMetadataObject _selectedChoice;
        private string _text;

        /// <summary>
        /// Collection of the Choices
        /// </summary>
        public ObservableCollection<IChoiceMetadataObject> Choices
        {
            get => _choices;
            set
            {
                // The collection is compared by reference, so assigning the same instance again is
                // ignored even if its contents changed.
                if (Equals(_choices, value))
                {
                    return;
                }

                _choices = value;
                SignalPropertyChanged(nameof(Choices));
            }
        }

        /// <summary>
        /// Selected Choice
        /// </summary>
        public IChoiceMetadataObject SelectedChoice
        {
            get => _selectedChoice;
            set
            {
                if (Equals(_selectedChoice, value))
                {
                    return;
                }

                _selectedChoice = value;
                // Writes the choice's Id into the inherited Value, or null when the selection is
                // cleared. Changing Value elsewhere does not update SelectedChoice.
                Value = _selectedChoice?.Id;
                SignalPropertyChanged(nameof(SelectedChoice));
            }
        }

        /// <summary>
        /// Text
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                // Text is separate from Value, so setting it neither picks nor clears a choice.
                if (Equals(_text, value))
                {
                    return;
                }

                _text = value;
                SignalPropertyChanged(nameof(Text));
            }
        }
    }
}
