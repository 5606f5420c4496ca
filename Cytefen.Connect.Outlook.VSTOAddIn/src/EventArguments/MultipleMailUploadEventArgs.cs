/*
 * Event data for uploading several mails at once: their ids, the target folder and web URLs, a
 * search text, and the EventArgs of the event that triggered it. Every property is settable and
 * starts null.
 */
using System;
using System.Collections.Generic;

namespace Cytefen.Connect.Outlook.VSTOAddIn.EventArguments
{
  public class MultipleMailUploadEventArgs : EventArgs
  {
    public string FolderUrl { get; set; }

    public string WebUrl { get; set; }

    public string SearchText { get; set; }

    public List<string> MailIds { get; set; }

    public EventArgs OriginalEventArgs { get; set; }
  }
}
