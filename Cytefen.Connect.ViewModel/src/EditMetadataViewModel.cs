using System.Collections.ObjectModel;
using System.Windows;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Edit metadata view model
    /// </summary>
    public class EditMetadataViewModel : BaseViewModel
    {
        #region Field
        /// <summary>
        /// Copying to all is on by default.
        /// </summary>
        private bool _copyToAll = true;
        private ObservableCollection<IEmailStatusDataContainer> _emailStatusDataContainers;
        private ObservableCollection<IMetadataObject> _metadataObjects;
        /// <summary>
        /// Defaults to Visible until assigned.
        /// </summary>
        private Visibility _copyToAllVisibility;
        #endregion
        #region Propertis
        /// <summary>
        /// Email Status Data Container
        /// </summary>
        public ObservableCollection<IEmailStatusDataContainer> EmailStatusDataContainers
        {
            get => _emailStatusDataContainers;
            set
            {
                _emailStatusDataContainers = value;
                SignalPropertyChanged(nameof(EmailStatusDataContainers));
            }
        }
        /// <summary>
        /// Metadata Object to be displayed on the column one
        /// </summary>
        public ObservableCollection<IMetadataObject> MetadataObjects
        {
            get => _metadataObjects;
            set
            {
                _metadataObjects = value;
                SignalPropertyChanged(nameof(MetadataObjects));
            }
        }
        /// <summary>
        /// Copy to all flag
        /// </summary>
        public bool CopyToAll
        {
            get => _copyToAll;
            set
            {
                _copyToAll = value;
                SignalPropertyChanged(nameof(CopyToAll));
            }
        }
        /// <summary>
        /// Visibility of the Copy to all check box
        /// </summary>
        public Visibility CopyToAllVisibility
        {
            get => _copyToAllVisibility;
            set
            {
                _copyToAllVisibility = value;
                SignalPropertyChanged(nameof(CopyToAllVisibility));
            }
        }

        #endregion
    }
}
