/*
 * Wraps an Outlook interop AddressEntry as an IAddressEntry; OutlookMapiWorkaroundExtensions
 * creates these wrappers and unwraps them again.
 */
using Cytefen.Connect.ClientInterfaces;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.OutlookEmailParser.Workarounds {
    public class AddressEntryWrapper : IAddressEntry {
        public AddressEntryWrapper(AddressEntry addressEntry) {
            // A null entry throws here, so AddressEntry is never null after construction.
            Guard.IsNotNull(addressEntry, nameof(addressEntry));

            AddressEntry = addressEntry;
        }

        public AddressEntry AddressEntry { get; }
    }
}
