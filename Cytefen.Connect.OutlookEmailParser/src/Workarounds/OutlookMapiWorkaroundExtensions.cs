/*
 * Converts between Outlook interop MailItem and AddressEntry objects and the IMailItem and
 * IAddressEntry interfaces. The Create methods wrap an interop object, and the TryGet methods
 * unwrap it again. Unwrapping works only on the wrappers from this namespace; any other
 * implementation throws NotSupportedException rather than returning null.
 */
using Cytefen.Connect.ClientInterfaces;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.OutlookEmailParser.Workarounds {
    public static class OutlookMapiWorkaroundExtensions {
        public static MailItem TryGetMailItem(this IMailItem mailItemAbstraction) {
            Guard.IsNotNull(mailItemAbstraction, nameof(mailItemAbstraction));

            // Any other IMailItem implementation fails this type check and reaches the throw
            // below.
            if (mailItemAbstraction is MailItemWrapper wrapper) {
                return wrapper.MailItem;
            }

            ThrowHelper.ThrowNotSupportedException($"{nameof(OutlookMapiWorkaroundExtensions)}.{nameof(TryGetMailItem)} only supports {nameof(MailItemWrapper)}");

            // Never reached, because the throw helper always throws; the return only satisfies the
            // compiler's every-path rule.
            return default;
        }

        public static IMailItem CreateMailItemWrapper(this MailItem mailItem) {
            Guard.IsNotNull(mailItem, nameof(mailItem));

            return new MailItemWrapper(mailItem);
        }

        public static AddressEntry TryGetAddressEntry(this IAddressEntry addressEntryAbstraction) {
            Guard.IsNotNull(addressEntryAbstraction, nameof(addressEntryAbstraction));

            if (addressEntryAbstraction is AddressEntryWrapper wrapper) {
                return wrapper.AddressEntry;
            }

            // An IAddressEntry that is not an AddressEntryWrapper is rejected the same way.
            ThrowHelper.ThrowNotSupportedException($"{nameof(OutlookMapiWorkaroundExtensions)}.{nameof(TryGetAddressEntry)} only supports {nameof(AddressEntryWrapper)}");

            return default;
        }

        public static IAddressEntry CreateAddressEntryWrapper(this AddressEntry addressEntry) {
            Guard.IsNotNull(addressEntry, nameof(addressEntry));

            return new AddressEntryWrapper(addressEntry);
        }
    }
}
