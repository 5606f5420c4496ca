/*
 * Describes a multi-file upload list: the files, a select-all flag, the item count stored as text,
 * and the upload button's enabled state and read-only background.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.SearchExplorer
{
    public interface IMultipleFilesUpload
    {
        bool SelectAll { get; set; }
        bool UploadButtonEnabled { get; set; }
        SolidColorBrush UploadButtonBackgroundColor { get; }
        ObservableCollection<IUploadFile> Files { get; set; }
        string NoOfItems { get; set; }
    }
}
