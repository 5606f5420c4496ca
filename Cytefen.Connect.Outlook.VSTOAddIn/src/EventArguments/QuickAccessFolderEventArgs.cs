/*
 * Event data naming a folder URL, its web URL and the ids of the mails meant for it. Every
 * property is settable and starts null.
 */
using System;
using System.Collections.Generic;

namespace Cytefen.Connect.Outlook.VSTOAddIn.EventArguments
{
  public class QuickAccessFolderEventArgs : EventArgs
  {
    public string FolderUrl { get; set; }

    public string WebUrl { get; set; }

    public List<string> MailIds { get; set; }
  }
}
