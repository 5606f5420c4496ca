/*
 * Code-behind for a text box template bound to an ITextBoxMetadataObject, whose delegates receive
 * the text box's key, focus and text input events. TextBoxMetadataObject must be set before the
 * text box raises events, because each handler reads it directly.
 */
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.EditMetadata.Templates
{
    /// <summary>
    /// Interaction logic for TextBoxTemplate.xaml
    /// </summary>
    public partial class TextBoxTemplate
    {
        public static readonly DependencyProperty TextBoxMetadataObjectProperty = DependencyProperty.Register(
            "TextBoxMetadataObject", typeof(ITextBoxMetadataObject), typeof(TextBoxTemplate), new PropertyMetadata(default(ITextBoxMetadataObject)));

        public ITextBoxMetadataObject TextBoxMetadataObject
        {
            get
            {
                return (ITextBoxMetadataObject)GetValue(TextBoxMetadataObjectProperty);
            }
            set
            {

                SetValue(TextBoxMetadataObjectProperty, value);
            }
        }
        public TextBoxTemplate()
    {
            this.InitializeComponent();
            // Only the inner Root binds to this control, which leaves the control's own data
            // context to the parent.
            Root.DataContext = this;
        }

        private void TextBox_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.TextBoxMetadataObject.OnKeyDown?.Invoke(sender, e);
        }

        private void TextBox_OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.TextBoxMetadataObject.OnKeyUp?.Invoke(sender, e);
        }

        private void TextBox_OnGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.TextBoxMetadataObject.OnGotFocus?.Invoke(sender, e);
        }

        /// <summary>
        /// On focus loss the selection is collapsed to the start before the callback runs, so the
        /// box keeps no highlighted text and the callback sees no selection.
        /// </summary>
        private void TextBox_OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ((TextBox)sender).Select(0,0);
            this.TextBoxMetadataObject.OnLostFocus?.Invoke(sender, e);
        }

        private void TextBox_OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            this.TextBoxMetadataObject.PreviewTextInput?.Invoke(sender, e);
        }
    }
}
