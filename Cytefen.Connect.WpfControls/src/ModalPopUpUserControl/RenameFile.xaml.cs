/*
 * Backs a rename form: NewName is edited through FileRenameRoot's data context, and each set makes
 * WPF requery commands so that command-bound buttons can react to the typed name. CurrentFileName
 * and FileExtension are plain properties filled by the host, and two static strings give the XAML
 * a name pattern and a JSON string.
 */
using Cytefen.Restful.Shenanigans.Tools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// Interaction logic for RenameFile.xaml
    /// </summary>
    public partial class RenameFile : UserControl
    {
        private string _newName;

        public string NewName
        {
            get => _newName;
            set
            {
                _newName = value;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public string CurrentFileName { get; set; }
        
        public string FileExtension { get; set; }

        /// <summary>
        /// This is read from the sanitation class on every access.
        /// </summary>
        public static string RegexExpression => SharePointOnlineFileFolderNameSanitation.IllegalNameRegexPattern;

        public static string RegexReplaceJson => "[{\"Key\":\"{Regex}\",\"Value\":\":*?/<>|\\\"\\\\\"}]";

        public RenameFile()
        {
            InitializeComponent();
            FileRenameRoot.DataContext = this;
        }
    }
}
