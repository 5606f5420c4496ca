/*
 * Wraps an Outlook interop MailItem as an IMailItem; OutlookMapiWorkaroundExtensions creates and
 * unwraps these wrappers.
 */
using Cytefen.Connect.ClientInterfaces;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.OutlookEmailParser.Workarounds {
    public class MailItemWrapper : IMailItem {
        public MailItemWrapper(MailItem mailItem) {
            // Rejecting null here means MailItem is never null once constructed.
            Guard.IsNotNull(mailItem, nameof(mailItem));

            MailItem = mailItem;
        }

        public MailItem MailItem { get; }
    }
}
