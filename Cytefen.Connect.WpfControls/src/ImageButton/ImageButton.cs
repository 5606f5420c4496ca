using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.ImageButton
{
    /// <summary>
    /// A button that shows an image and its text beside it (the side bar and bottom bar buttons); the add-in
    /// swaps Image and Background to mark the selected page.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            nameof(Image), typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(default(ImageSource)));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(ImageButton), new PropertyMetadata(default(string)));

        public ImageButton()
        {
            var image = new System.Windows.Controls.Image();
            image.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding(nameof(Image)) { Source = this });
            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Text)) { Source = this });
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { image, text } };
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
