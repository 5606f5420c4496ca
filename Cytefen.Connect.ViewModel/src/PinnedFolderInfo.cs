using Cytefen.Connect.WpfControls;
using Cytefen.ServiceModel.Emails;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// The pin record behind a folder tile: the pinned-folder data of the e-mail tracking service,
    /// exposed to the WPF controls as IPinnedFolderInfo.
    /// </summary>
    public class PinnedFolderInfo : PinnedFolderData, IPinnedFolderInfo
    {
    }
}
