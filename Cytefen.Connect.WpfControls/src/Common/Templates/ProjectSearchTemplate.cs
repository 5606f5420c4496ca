using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Common.Templates
{
    /// <summary>
    /// A project search field of a form (case). The search box's DataContext is this template, so the host reaches the field through
    /// ProjectSearchObject.
    /// </summary>
    public class ProjectSearchTemplate : UserControl
    {
        public static readonly DependencyProperty ProjectSearchObjectProperty = DependencyProperty.Register(
            nameof(ProjectSearchObject), typeof(IProjectSearchObject), typeof(ProjectSearchTemplate), new PropertyMetadata(default(IProjectSearchObject)));

        public ProjectSearchTemplate()
        {
            Content = new Telerik.Windows.Controls.RadAutoCompleteBox { DataContext = this };
        }

        public IProjectSearchObject ProjectSearchObject
        {
            get => (IProjectSearchObject)GetValue(ProjectSearchObjectProperty);
            set => SetValue(ProjectSearchObjectProperty, value);
        }
    }
}
