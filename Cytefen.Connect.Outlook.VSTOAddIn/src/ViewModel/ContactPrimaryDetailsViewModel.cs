/*
 * Holds a contact's summary fields (name, email, city, company, phone) and a count for each kind
 * of detail, for a view that binds to them. Each setter raises SignalPropertyChanged from
 * BaseViewModel with the property's name as a literal string, so renaming a property means
 * updating that string too. Every setter except EmailId skips the notification when the new value
 * equals the stored one. EmailId instead turns blank input into an empty string and notifies on
 * every assignment.
 */
using Cytefen.Connect.ViewModel;
namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class ContactPrimaryDetailsViewModel : BaseViewModel
    {
        private string _contactName;
        /// <summary>
        /// Starts as an empty string, unlike the other text fields, which start null; the EmailId
        /// setter keeps it non-null from then on.
        /// </summary>
        private string _emailId = string.Empty;
        private string _addressCity;
        private string _companyName;
        private string _phoneNumber;

        /// <summary>
        /// The counts start at 0 until a caller sets them.
        /// </summary>
        private int _phoneNumberCount;
        private int _emailCount;
        private int _companyCount;
        private int _addressCount;

        public string ContactName
        {
            get => _contactName;
            set
            {
                // Equals on two strings compares their text, so assigning the same name again
                // raises no notification.
                if (Equals(_contactName, value))
                {
                    return;
                }

                _contactName = value;
                SignalPropertyChanged("ContactName");
            }
        }

        public string EmailId
        {
            get => _emailId;
            set
            {
                // Null, "" or "  " is stored as an empty string. This setter has no equality
                // check, so it raises EmailId even when the value does not change.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _emailId = string.Empty;
                }
                else
                {
                    _emailId = value;
                }
                SignalPropertyChanged("EmailId");
            }
        }

        public string AddressCity
        {
            get => _addressCity;
            set
            {
                if (Equals(_addressCity, value))
                {
                    return;
                }

                _addressCity = value;
                SignalPropertyChanged("AddressCity");
            }
        }

        public string CompanyName
        {
            get => _companyName;
            set
            {
                if (Equals(_companyName, value))
                {
                    return;
                }

                _companyName = value;
                SignalPropertyChanged("CompanyName");
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (Equals(_phoneNumber, value))
                {
                    return;
                }

                _phoneNumber = value;
                SignalPropertyChanged("PhoneNumber");
            }
        }

        public int PhoneNumberCount
        {
            get => _phoneNumberCount;
            set
            {
                // Equals(object, object) boxes both ints and compares their values, so setting 3
                // over 3 returns early.
                if (Equals(_phoneNumberCount, value))
                {
                    return;
                }

                _phoneNumberCount = value;
                SignalPropertyChanged("PhoneNumberCount");
            }
        }

        public int EmailCount
        {
            get => _emailCount;
            set
            {
                if (Equals(_emailCount, value))
                {
                    return;
                }

                _emailCount = value;
                SignalPropertyChanged("EmailCount");
            }
        }

        public int CompanyCount
        {
            get => _companyCount;
            set
            {
                if (Equals(_companyCount, value))
                {
                    return;
                }

                _companyCount = value;
                SignalPropertyChanged("CompanyCount");
            }
        }

        public int AddressCount
        {
            get => _addressCount;
            set
            {
                if (Equals(_addressCount, value))
                {
                    return;
                }

                _addressCount = value;
                SignalPropertyChanged("AddressCount");
            }
        }
    }
}
