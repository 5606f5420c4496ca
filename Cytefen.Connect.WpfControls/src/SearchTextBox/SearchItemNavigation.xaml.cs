/*
 * A user control that holds two bindable strings, a folder name and a parameter for opening that
 * folder, and passes a button click's sender and arguments unchanged to subscribers of a public
 * event.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.SearchTextBox
{
  public partial class SearchItemNavigation : UserControl
  {
    /// <summary>
    /// Both properties default to null, so bound text stays empty until a value is set.
    /// </summary>
    public static readonly DependencyProperty FolderNameProperty =
      DependencyProperty.Register("FolderName", typeof (string), typeof (SearchItemNavigation),
                                       new PropertyMetadata(null));

    public static readonly DependencyProperty OpenFolderParameterProperty =
      DependencyProperty.Register("OpenFolderParameter", typeof (string),
                                       typeof (SearchItemNavigation), new PropertyMetadata(null));

    public SearchItemNavigation()
    {
      InitializeComponent();
    }

    public string FolderName
    {
      get { return (string) GetValue(FolderNameProperty); }
      set { SetValue(FolderNameProperty, value); }
    }

    public string OpenFolderParameter
    {
      get { return (string) GetValue(OpenFolderParameterProperty); }
      set { SetValue(OpenFolderParameterProperty, value); }
    }

    public event RoutedEventHandler OpenFolderNavigationButtonClick;

    private void OpenFolderNavigationButton_Click(object sender, RoutedEventArgs e)
    {
      // Copying the delegate first keeps it from turning null between the check and the call; with
      // no subscribers the click is ignored.
      var handler = OpenFolderNavigationButtonClick;
      handler?.Invoke(sender, e);
    }
  }
}
