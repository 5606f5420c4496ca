/*
 * Holds a collection of existing files along with SelectAll and OverwriteAll flags.
 */
using System.Collections.ObjectModel;

namespace Cytefen.Connect.WpfControls.SaveEmailUpload
{
    public interface ISaveEmailUpload
    {
        bool SelectAll { get; set; }
        bool OverwriteAll { get; set; }
        ObservableCollection<IExistingFile> ExistingFiles { get; set; }
    }
}
