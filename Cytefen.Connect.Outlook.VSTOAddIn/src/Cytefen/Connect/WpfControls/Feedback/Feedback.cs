using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Feedback
{
    /// <summary>
    /// The feedback form the settings view keeps (Settings.xaml.cs); the feedback dialog itself is
    /// shown through FeedbackModalPopUp.
    /// </summary>
    public class Feedback : UserControl
    {
    }
}
