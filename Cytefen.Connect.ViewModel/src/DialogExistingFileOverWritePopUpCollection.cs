/*
 * Holds the list of conflicting files for the overwrite prompt and offers select-all and
 * overwrite-all toggles. Both toggles are computed from the items on every read, and when set they
 * push the value into each item. The stored _selectAll and _overwriteAll flags are never read
 * back.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// DialogExistingFileOverWritePopUpCollection
    /// </summary>
    public class DialogExistingFileOverWritePopUpCollection : BaseViewModel, IExistingFileOverWritePopUpCollection
    {
        private bool _selectAll;
        private bool _overwriteAll;
        private ObservableCollection<IExistingFileOverWritePopUp> _existingFilesCollection;
        private ICommand _checkBoxEvent;

        /// <summary>
        /// SelectAll
        /// </summary>
        public bool SelectAll
        {
            // As with All, an empty list reads as true. ExistingFilesCollection must be assigned
            // before this is read.
            get => ExistingFilesCollection.All(x => x.Selected);
            set
            {
                _selectAll = value;
                foreach (IExistingFileOverWritePopUp existingFileOverWritePopUp in ExistingFilesCollection)
                {
                    // Each item's Selected setter also sets its Overwrite, which is why
                    // OverwriteAll is signalled as well.
                    existingFileOverWritePopUp.Selected = value;
                }
                SignalPropertyChanged(nameof(SelectAll));
                SignalPropertyChanged(nameof(OverwriteAll));

            }
        }
        /// <summary>
        /// OverwriteAll
        /// </summary>
        public bool OverwriteAll
        {
            get => ExistingFilesCollection.All(x => x.Overwrite);
            set
            {
                _overwriteAll = value;
                foreach (IExistingFileOverWritePopUp existingFileOverWritePopUp in ExistingFilesCollection)
                {
                    existingFileOverWritePopUp.Overwrite = value;
                }
                SignalPropertyChanged(nameof(OverwriteAll));
            }
        }
        /// <summary>
        /// ExistingFilesCollection
        /// </summary>
        public ObservableCollection<IExistingFileOverWritePopUp> ExistingFilesCollection
        {
            get => _existingFilesCollection;
            set
            {
                _existingFilesCollection = value;
                // Assigning the collection, even the same instance, is what makes the bound
                // toggles re-read their computed values.
                SignalPropertyChanged(nameof(SelectAll));
                SignalPropertyChanged(nameof(OverwriteAll));
            }
        }
        /// <summary>
        /// Check box refresh event
        /// </summary>
        public ICommand CheckBoxEvent
        {
            get
            {
                // Created once on first read. Assigning the parameter's collection back to itself
                // only raises the two notifications, refreshing the toggles after an item checkbox
                // changes; any other parameter is ignored and the command can always run.
                return _checkBoxEvent ?? (_checkBoxEvent = new RelayCommand(parameter =>
                       {
                           if (parameter is IExistingFileOverWritePopUpCollection existingFileOverWritePopUpCollection)
                           {
                               existingFileOverWritePopUpCollection.ExistingFilesCollection = existingFileOverWritePopUpCollection.ExistingFilesCollection;
                           }
                       }, _ => true));
            }
        }
    }
}
