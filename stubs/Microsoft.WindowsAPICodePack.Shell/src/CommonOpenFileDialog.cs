// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Dialogs), written from this project's callers:
// the common open dialog picks a file, or a folder when IsFolderPicker is set.
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public sealed class CommonOpenFileDialog
    {
        /// <summary>Pick a folder instead of a file.</summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>The path the user picked.</summary>
        public string FileName { get; private set; }

        /// <summary>Shows the dialog modally; Ok when the user picked a path.</summary>
        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            using (var fileDialog = new OpenFileDialog())
            {
                if (fileDialog.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = fileDialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
