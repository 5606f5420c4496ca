/*
 * Plain data holder with no change notification: a list of conversation items, the visibility of a
 * no-conversation message, and a continuation token.
 */
using System.Collections.Generic;
using System.Windows;
using Cytefen.Connect.WpfControls.Common;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class ConversationHistory
    {
        public List<IConversationItem> ConversationItems { get; set; }
        public Visibility NoConversationVisibility { get; set; }
        public string ContinuationToken { get; set; }
    }
}
