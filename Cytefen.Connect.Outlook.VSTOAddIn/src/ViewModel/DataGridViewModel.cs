/*
 * Exposes a DataView as Data for a grid and carries handler delegates that the view can attach for
 * text changes, left-button release and selection changes.
 */
using Cytefen.Connect.WpfControls.DataGrid.Objects;
using System.Data;
using System.Windows.Controls;
using System.Windows.Input;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class DataGridViewModel : BaseViewModel, IDataSource
    {
        private DataView _dataSource;

        public DataView Data
        {
            get { return _dataSource; }
            set
            {
                // Assigning an object that Equals the current one raises nothing, so bound views
                // keep their present binding.
                if (Equals(_dataSource, value))
                {
                    return;
                }

                _dataSource = value;
                SignalPropertyChanged("Data");
            }
        }

        public TextChangedEventHandler TextBoxTextChanged { get; set; }
        public MouseButtonEventHandler OnMouseLeftButtonUp { get; set; }
        public SelectionChangedEventHandler SelectionChanged { get; set; }
    }
}
