/*
 * User control that shows a sent-on DateTime, with bindings resolving against the control itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.UnloggedNotification
{
    /// <summary>
    /// Interaction logic for SentOnDate.xaml
    /// </summary>
    public partial class SentOnDate : UserControl
    {
        /// <summary>
        /// Registered under the name SentOnDateTime, which is the name XAML bindings must use. The
        /// default(DateTime) default equals DateTime.MinValue.
        /// </summary>
        public static readonly DependencyProperty SentOnProperty = DependencyProperty.Register(
            "SentOnDateTime", typeof(DateTime), typeof(SentOnDate),
            new PropertyMetadata(default(DateTime)));

        public SentOnDate()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        public DateTime SentOnDateTime
        {
            get => (DateTime) GetValue(SentOnProperty);
            set => SetValue(SentOnProperty, value);
        }
    }
}
