/*
 * Describes a modal dialog: its header, an optional logo, the hosted UserControl, primary,
 * secondary and extra buttons, and a busy flag with its message.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.ModalPopUps
{
    public interface IDialogModel
    {
        bool ShowLogo { get; set; }
        UserControl UserControl { get; set; }
        IDialogButtonDef PrimaryButton { get; set; }
        IDialogButtonDef SecondaryButton { get; set; }
        IList<IDialogButtonDef> AdditionalButtons { get; set; }
        string WindowHeader { get; set; }
        bool IsBusy { get; set; }
        string BusyContent { get; set; }
    }
}
