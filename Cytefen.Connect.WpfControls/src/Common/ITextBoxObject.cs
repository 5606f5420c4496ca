namespace Cytefen.Connect.WpfControls.Common
{
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// The field object.
    /// </summary>
    public interface ITextBoxObject : IFieldObject
    {
        /// <summary>
        /// Gets or sets the height of the minimum.
        /// </summary>
        /// <value>The height of the minimum.</value>
        double MinHeight { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        double Width { get; set; }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        double FontSize { get; set; }

        /// <summary>
        /// Gets or sets the foreground.
        /// </summary>
        /// <value>The foreground.</value>
        Brush Foreground { get; set; }

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        /// <value>The color of the border.</value>
        Brush BorderBrush { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether acceptsreturn.
        /// </summary>
        /// <value><c>true</c> if acceptsreturn; otherwise, <c>false</c>.</value>
        bool AcceptsReturn { get; set; }

        /// <summary>
        /// Gets or sets the on key down.
        /// </summary>
        /// <value>The on key down.</value>
        KeyEventHandler OnKeyDown { get; set; }

        /// <summary>
        /// Gets or sets the on key up.
        /// </summary>
        /// <value>The on key up.</value>
        KeyEventHandler OnKeyUp { get; set; }

        /// <summary>
        /// Gets or sets the on got focus.
        /// </summary>
        /// <value>The on got focus.</value>
        System.Windows.RoutedEventHandler OnGotFocus { get; set; }

        /// <summary>
        /// Gets or sets the on lost focus.
        /// </summary>
        /// <value>The on lost focus.</value>
        System.Windows.RoutedEventHandler OnLostFocus { get; set; }

        /// <summary>
        /// Gets or sets the preview text input.
        /// </summary>
        /// <value>The preview text input.</value>
        TextCompositionEventHandler PreviewTextInput { get; set; }
    }
}
