/*
 * Event data that names an email by MailId and says whether logging started from the notification
 * panel. Those two values are fixed at construction, while UploadedOnlyAttachments can be set
 * afterwards.
 */
using System;

namespace Cytefen.Connect.Outlook.VSTOAddIn.EventArguments
{
  public class EmailLogEventArgs : EventArgs
  {
    public EmailLogEventArgs(string mailId, bool isFromNotificationPanel)
    {
      MailId = mailId;
      IsFromNotificationPanel = isFromNotificationPanel;
    }

    public string MailId { get; }

    public bool IsFromNotificationPanel { get; }

    public bool UploadedOnlyAttachments { get; set; }
  }
}
