/*
 * Describes one dialog button: its label, id, enabled state, and the command it runs on click.
 */
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.ModalPopUps
{

    public interface IDialogButtonDef
    {
        string Text { get; set; }
        string Id { get; set; }
        bool IsEnabled { get; set; }
        ICommand ClickEvent { get; }
    }
}
