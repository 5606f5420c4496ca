// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// recipients, address entries and Exchange directory users.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public interface Recipients : IEnumerable
    {
        int Count { get; }

        /// <summary>1-based, as all Outlook collections.</summary>
        Recipient this[object Index] { get; }
    }

    public interface Recipient
    {
        string Name { get; }

        string Address { get; }

        /// <summary>An <see cref="OlMailRecipientType"/> value.</summary>
        int Type { get; }

        AddressEntry AddressEntry { get; }

        PropertyAccessor PropertyAccessor { get; }
    }

    public class RecipientsClass : Recipients
    {
        private readonly List<Recipient> _recipients = new List<Recipient>();

        public int Count => _recipients.Count;

        public Recipient this[object Index] => _recipients[Convert.ToInt32(Index) - 1];

        /// <summary>A new To recipient; a name holding "@" is taken as its SMTP address.</summary>
        public Recipient Add(string Name)
        {
            var address = Name.Contains("@") ? Name : string.Empty;
            var recipient = new RecipientClass(new AddressEntryClass(Name, address, "SMTP"), OlMailRecipientType.olTo);
            _recipients.Add(recipient);
            return recipient;
        }

        /// <summary>Adds a recipient for an existing address entry (e.g. an Exchange user).</summary>
        public Recipient Add(AddressEntry entry, OlMailRecipientType type)
        {
            var recipient = new RecipientClass(entry, type);
            _recipients.Add(recipient);
            return recipient;
        }

        public IEnumerator GetEnumerator() => _recipients.ToArray().GetEnumerator();
    }

    public class RecipientClass : Recipient
    {
        internal RecipientClass(AddressEntry entry, OlMailRecipientType type)
        {
            AddressEntry = entry;
            Type = (int)type;
            PropertyAccessor = new PropertyAccessorClass(ReadDerivedProperty);
        }

        public string Name => AddressEntry.Name;

        public string Address => AddressEntry.Address;

        public int Type { get; }

        public AddressEntry AddressEntry { get; }

        public PropertyAccessor PropertyAccessor { get; }

        private bool ReadDerivedProperty(string key, out object value)
        {
            // PR_SMTP_ADDRESS
            value = key == PropertyAccessorClass.Key("http://schemas.microsoft.com/mapi/proptag/0x39FE001E")
                ? AddressEntryClass.SmtpAddressOf(AddressEntry)
                : null;
            return value != null;
        }
    }

    public interface AddressEntry
    {
        string ID { get; }

        string Name { get; }

        /// <summary>For an Exchange entry ("EX") the X.500 address, else the SMTP address.</summary>
        string Address { get; }

        /// <summary>"SMTP" or "EX".</summary>
        string Type { get; }

        /// <summary>Null unless the entry is an Exchange user.</summary>
        ExchangeUser GetExchangeUser();
    }

    public interface ExchangeUser
    {
        string Name { get; }

        string FirstName { get; }

        string LastName { get; }

        string PrimarySmtpAddress { get; }
    }

    public class AddressEntryClass : AddressEntry
    {
        private readonly ExchangeUser _exchangeUser;

        /// <summary>An SMTP entry, or with type "EX" an entry that <see cref="ExchangeUserClass"/> describes.</summary>
        public AddressEntryClass(string name, string address, string type)
        {
            ID = "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
            Name = name;
            Address = address;
            Type = type;
        }

        public AddressEntryClass(ExchangeUserClass exchangeUser)
            : this(exchangeUser.Name, exchangeUser.LegacyExchangeDN, "EX")
        {
            _exchangeUser = exchangeUser;
        }

        public string ID { get; }

        public string Name { get; }

        public string Address { get; }

        public string Type { get; }

        public ExchangeUser GetExchangeUser() => _exchangeUser;

        internal static string SmtpAddressOf(AddressEntry entry) =>
            entry.Type == "EX" ? entry.GetExchangeUser()?.PrimarySmtpAddress : entry.Address;
    }

    public class ExchangeUserClass : ExchangeUser
    {
        public ExchangeUserClass(string firstName, string lastName, string primarySmtpAddress, string name = null)
        {
            FirstName = firstName;
            LastName = lastName;
            PrimarySmtpAddress = primarySmtpAddress;
            Name = name ?? (firstName + " " + lastName).Trim();
        }

        public string Name { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public string PrimarySmtpAddress { get; }

        /// <summary>The X.500 address an Exchange entry shows as its Address.</summary>
        internal string LegacyExchangeDN => "/o=ExchangeLabs/ou=Exchange Administrative Group/cn=Recipients/cn=" + PrimarySmtpAddress;
    }
}
