using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.ImageButton
{
    /// <summary>
    /// A button that shows an image (the side bar and bottom bar buttons); the add-in swaps Image
    /// and Background to mark the selected page.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            nameof(Image), typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(default(ImageSource)));

        public ImageButton()
        {
            var image = new System.Windows.Controls.Image();
            image.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding(nameof(Image)) { Source = this });
            Content = image;
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
    }
}
