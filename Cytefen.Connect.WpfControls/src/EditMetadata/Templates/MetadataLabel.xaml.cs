/*
 * Shows the text held in the Label dependency property, which defaults to null. Root's DataContext
 * is the control, so the XAML binds to Label.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.EditMetadata.Templates
{
    public partial class MetadataLabel : UserControl
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label),
                typeof(string),
                typeof(MetadataLabel),
                new PropertyMetadata(null));

        public MetadataLabel()
        {
            InitializeComponent();

            Root.DataContext = this;
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);

            set => SetValue(LabelProperty, value);
        }
    }
}
