using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Cytefen.Connect.WpfControls.SearchExplorer;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload
{
    /// <summary>
    /// The mails and attachments of the multiple-file upload panel: which are ticked, how many
    /// there are and whether the upload button can be used.
    /// </summary>
    public class MultipleFilesUploadData : IMultipleFilesUpload, INotifyPropertyChanged
    {
        private bool _selectAll;
        private bool _uploadButtonEnabled;
        private ObservableCollection<IUploadFile> _files = new ObservableCollection<IUploadFile>();
        private string _noOfItems;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Ticking or unticking "all" ticks or unticks every file.
        /// </summary>
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                _selectAll = value;
                if (_files != null)
                {
                    foreach (IUploadFile file in _files)
                    {
                        file.Selected = value;
                    }
                }

                SignalPropertyChanged();
            }
        }

        public bool UploadButtonEnabled
        {
            get => _uploadButtonEnabled;
            set
            {
                _uploadButtonEnabled = value;
                SignalPropertyChanged();
                SignalPropertyChanged(nameof(UploadButtonBackgroundColor));
            }
        }

        /// <summary>
        /// The add-in's active colour while the button can be used, grey otherwise.
        /// </summary>
        public SolidColorBrush UploadButtonBackgroundColor =>
            UploadButtonEnabled
                ? Application.Current?.TryFindResource("AddInActiveElement") as SolidColorBrush ?? Brushes.SteelBlue
                : Brushes.LightGray;

        public ObservableCollection<IUploadFile> Files
        {
            get => _files;
            set
            {
                _files = value;
                SignalPropertyChanged();
            }
        }

        public string NoOfItems
        {
            get => _noOfItems;
            set
            {
                _noOfItems = value;
                SignalPropertyChanged();
            }
        }

        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
