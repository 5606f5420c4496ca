/*
 * Holds a case's field objects, its number and a folder URL for binding. The first two signal
 * changes; CaseFolderUrl does not.
 */
using System.Collections.ObjectModel;
using Cytefen.Connect.WpfControls.Common;

namespace Cytefen.Connect.ViewModel
{
    public class CaseViewModel : BaseViewModel
    {

        private ObservableCollection<IFieldObject> _caseObjects;
        private string _caseNo;
        public ObservableCollection<IFieldObject> CaseObjects
        {
            get
            {
                return _caseObjects;
            }
            set
            {
                // Neither this setter nor CaseNo's has an equality check, so reassigning the same
                // value still signals.
                _caseObjects = value;
                SignalPropertyChanged("CaseObjects");
            }
        }

        public string CaseNo
        {
            get
            {
                return _caseNo;
            }
            set
            {
                _caseNo = value;
                SignalPropertyChanged("CaseNo");
            }
        }

        public string CaseFolderUrl { get; set; }
    }
}
