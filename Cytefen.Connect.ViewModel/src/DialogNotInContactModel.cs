using Cytefen.Connect.WpfControls.ModalPopUpUserControl;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// DialogNotInContactModel
    /// </summary>
    public class DialogNotInContactModel : INotInContactPopUp
    {
        /// <summary>
        /// AddContact
        /// </summary>
        public IAddContactPopUp AddContact { get; set; }
        /// <summary>
        /// Full name
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// IsAdded
        /// </summary>
        public bool IsAdded { get; set; }
        /// <summary>
        /// IsDeletedData
        /// </summary>
        public bool IsDeletedData { get; set; }
    }
}
