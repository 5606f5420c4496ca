/*
 * A text setting with its value, multiline and minimum-height options, and key-down and lost-focus
 * handlers.
 */
using System.Windows;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    public interface ITextBoxSettingsObject : ISettingsObject, ISettingsGroup
    {
        string TextValue { get; set; }
        bool AcceptsReturn { get; set; }
        double MinHeight { get; set; }
        /// <summary>
        /// A bool, not WPF's ScrollBarVisibility enum.
        /// </summary>
        bool VerticalScrollBarVisibility { get; set; }
        KeyEventHandler OnKeyDown { get; set; }
        RoutedEventHandler OnLostFocus { get; set; }
    }
}
