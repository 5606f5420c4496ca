using System.Linq;
using Cytefen.Connect.WpfControls.SearchExplorer;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload
{
    /// <summary>
    /// Keeps the multiple-file upload panel of the open-folder view in step with its rows: the
    /// number of ticked rows, and the upload button usable while a ticked row is still to be
    /// uploaded. Run on the UI thread whenever the rows or their ticks change.
    /// </summary>
    public static class UploadFilesStatusManager
    {
        public static void CalculateCanUploadAllFiles()
        {
            IMultipleFilesUpload upload = Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.MultipleFileUploadViewModel;
            var selectedFiles = upload.Files?.Where(file => file.Selected).ToList();
            upload.NoOfItems = (selectedFiles?.Count ?? 0).ToString();
            upload.UploadButtonEnabled = selectedFiles != null && selectedFiles.Any(file => file.UploadStatus != UploadStatus.Success);
        }
    }
}
