using System.Windows.Input;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Represents the definition of a dialog button, including its identifier, display text, enabled state, and click
    /// event.
    /// </summary>
    /// <remarks>Use this class to configure buttons for dialogs, controlling their appearance, behavior,
    /// and responses to user actions. The ClickEvent property allows assignment of custom commands or actions that
    /// execute when the button is pressed. The IsEnabled property can be used to enable or disable the button based on
    /// application state.</remarks>
    public class DialogButtonDef : BaseViewModel, Cytefen.Connect.WpfControls.ModalPopUps.IDialogButtonDef
    {
        /// <summary>
        /// Gets or sets the text label displayed for the button.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the button.
        /// </summary>
        public string Id { get; set; }

        private bool _isEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether the button is enabled for user interaction.
        /// </summary>
        /// <remarks>Setting this property updates the enabled state of the button and notifies any
        /// dependent commands to re-evaluate their execution status. UI elements bound to this property will reflect
        /// changes immediately.</remarks>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                // The property is signalled first so that bindings update before the commands
                // re-query.
                SignalPropertyChanged(nameof(IsEnabled));
                // WPF does not re-check CanExecute on its own when this flag changes. This call
                // asks the CommandManager to re-query every command, so a button whose command
                // reads IsEnabled refreshes its state.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Command that will be invoked when the dialog button is clicked.
        /// </summary>
        public ICommand ClickEvent { get; set; }
    }

}
