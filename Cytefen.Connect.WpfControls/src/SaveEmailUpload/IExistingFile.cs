/*
 * Describes one listed file for an upload choice: its path, name, type and icon, and whether it is
 * selected, overwritten or renamed.
 */
using System.Windows;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.SaveEmailUpload
{
    public interface IExistingFile
    {
        string FilePath { get; set; }
        string FileName { get; set; }
        string FileType { get; set; }
        ImageSource Icon { get; set; }
        bool Selected { get; set; }
        bool Overwrite { get; set; }
        /// <summary>
        /// OverwriteDisabled and the rename display states have only getters, so the implementation
        /// computes them.
        /// </summary>
        bool OverwriteDisabled { get; }
        string RenameText { get; set; }
        string RenameTextBackground { get; }
        bool RenameTextDisabled { get; }
        bool RenameTextEnable { get; }
        int DuplicateFileSuffix { get; set; }
    }
}
