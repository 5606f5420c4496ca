/*
 * Pairs a list of upload tasks, each yielding upload statuses, with the mail view models being
 * uploaded. Both lists start empty rather than null.
 */
using Cytefen.Connect.DataProvider.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class EmailUploadTask
    {
        public List<Task<List<IUploadStatus>>> UploadTasks { get; set; } = new List<Task<List<IUploadStatus>>>();
        public List<UploadMailsViewModel> UploadMails { get; set; } = new List<UploadMailsViewModel>();
    }
}
