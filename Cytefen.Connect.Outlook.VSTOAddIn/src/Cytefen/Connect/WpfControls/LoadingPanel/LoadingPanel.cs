using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.LoadingPanel
{
    /// <summary>
    /// A busy overlay: shown (covering what lies under it) while <see cref="IsLoading"/> is true,
    /// collapsed otherwise. CreateCaseModal switches it around its loads.
    /// </summary>
    public class LoadingPanel : ContentControl
    {
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register(
            nameof(IsLoading), typeof(bool), typeof(LoadingPanel),
            new PropertyMetadata(false, (d, e) => ((LoadingPanel)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public LoadingPanel()
        {
            Visibility = Visibility.Collapsed;
            Content = new TextBlock { Text = "...", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }
    }
}
