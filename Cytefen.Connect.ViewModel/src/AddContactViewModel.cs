/*
 * Holds the editable state of one contact as bindable properties: name parts, a postal address,
 * three email and three phone slots, two web addresses, company and job links, five each of text,
 * number, decimal and date custom fields, and a metadata collection. Every setter except
 * MetaDataObjects compares the incoming value with the stored one through object.Equals. Only when
 * they differ does it store the value and call the inherited SignalPropertyChanged with the
 * property name as a string literal. No property reads or updates another, so callers must keep
 * related values such as Email1 and Email1Id consistent themselves. The class has no load or save
 * logic; other code fills it and reads it back.
 */
using System;
using System.Collections.ObjectModel;
using Cytefen.Connect.WpfControls.Common;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Derives from BaseViewModel, and SignalPropertyChanged is the only inherited member this
    /// class calls.
    /// </summary>
    public class AddContactViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the postal address. Each is read and written only through its
        /// property, so a direct write to a field here would skip the change signal.
        /// </summary>
        private string _address;
        private string _city;
        private string _country;
        private string _postalCode;
        private string _state;
        /// <summary>
        /// These ids are ints, so an unset id reads as 0. Nothing here tells "no record" apart from
        /// a real id of 0.
        /// </summary>
        private int _addressId;
        private int _jobId;
        private int _jobMappingId;
        /// <summary>
        /// Email slots come in value and id pairs (_email1 with _email1Id, and so on). The two
        /// halves are stored independently, and no setter touches its partner.
        /// </summary>
        private string _email1;
        private int _email1Id;
        private string _email2;
        private int _email2Id;
        private string _email3;
        private int _email3Id;
        private string _phone1;
        /// <summary>
        /// _company sits among the phone fields but has nothing to do with them. The constructor
        /// does not initialise it, so Company reads null until it is set, unlike the phone strings.
        /// </summary>
        private string _company;
        private int _phone1Id;
        private string _phone2;
        private int _phone2Id;
        private string _phone3;
        private int _phone3Id;
        private string _webAddress1;
        private int _webAddress1Id;
        private string _webAddress2;
        private int _webAddress2Id;
        /// <summary>
        /// _id starts at 0 and, like every id here, is never generated by this class.
        /// </summary>
        private int _id;
        /// <summary>
        /// Name parts are stored separately, and no full name is built from them in this class.
        /// </summary>
        private string _firstName;
        private string _middleName;
        private string _lastName;
        private string _organizationNumber;
        /// <summary>
        /// _companyId and _companyMappingId are independent ints. Changing the Company text changes
        /// neither of them.
        /// </summary>
        private int _companyId;
        private int _companyMappingId;
        /// <summary>
        /// _statusId is a string, so any text is accepted, and this class does no conversion to a
        /// numeric status.
        /// </summary>
        private string _statusId;
        private string _notes;
        /// <summary>
        /// _notes and _gdprInfo hold free text with no length limit applied here.
        /// </summary>
        private string _gdprInfo;
        /// <summary>
        /// Generic custom text slots, null until set.
        /// </summary>
        private string _textField1;
        private string _textField2;
        private string _textField3;
        private string _textField4;
        private string _textField5;
        /// <summary>
        /// The number fields are held as strings. Nothing parses or checks them, so a value like
        /// "12a" is stored as given.
        /// </summary>
        private string _numberField1;
        private string _numberField2;
        private string _numberField3;
        private string _numberField4;
        private string _numberField5;
        /// <summary>
        /// The float fields are decimal, so they keep exact base-10 digits. The FloatField1 setter
        /// note explains how scale affects the equality check.
        /// </summary>
        private decimal _floatField1;
        private decimal _floatField2;
        private decimal _floatField3;
        private decimal _floatField4;
        private decimal _floatField5;
        /// <summary>
        /// Date fields start as default(DateTimeOffset), which is 0001-01-01 with a zero offset,
        /// not the current time.
        /// </summary>
        private DateTimeOffset _dateField1;
        private DateTimeOffset _dateField2;
        private DateTimeOffset _dateField3;
        private DateTimeOffset _dateField4;
        private DateTimeOffset _dateField5;
        /// <summary>
        /// Null until MetaDataObjects is assigned, because the constructor does not create a
        /// collection.
        /// </summary>
        private ObservableCollection<IFieldObject> _metadataObjects;
        /// <summary>
        /// _jobTitle is free text kept apart from the _jobId and _jobMappingId numbers.
        /// </summary>
        private string _jobTitle;
        private string _sharepointId;

        /// <summary>
        /// Only the address, name, email, phone and web-address strings are set to empty here.
        /// Company, OrganizationNumber, StatusId, Notes, GdprInfo, JobTitle, SharepointId and every
        /// TextField and NumberField stay null, so code reading them must allow for null. Ints and
        /// decimals start at 0, dates at default(DateTimeOffset) and MetaDataObjects at null. The
        /// fields are assigned directly, so no change is signalled during construction.
        /// </summary>
        public AddContactViewModel()
        {
            _address = string.Empty;
            _city = string.Empty;
            _country = string.Empty;
            _postalCode = string.Empty;
            _state = string.Empty;

            _firstName = string.Empty;
            _lastName = string.Empty;
            _middleName = string.Empty;

            _email1=string.Empty;
            _email2=string.Empty;
            _email3=string.Empty;

            _phone1=string.Empty;
            _phone2=string.Empty;
            _phone3=string.Empty;

            _webAddress1=string.Empty;
            _webAddress2=string.Empty;
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                // object.Equals compares strings by value. Assigning "Main St" over "Main St"
                // returns here without signalling, while changing "" to null, or null to "",
                // counts as a change.
                if (object.Equals(_address, value)) return;

                _address = value;
                // The literal must match the property name exactly. A misspelt name leaves bound
                // views showing the old value.
                SignalPropertyChanged("Address");
            }
        }


        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                if (object.Equals(_city, value)) return;

                _city = value;
                SignalPropertyChanged("City");
            }
        }

        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                if (object.Equals(_country, value)) return;

                _country = value;
                SignalPropertyChanged("Country");
            }
        }

        public string PostalCode
        {
            get
            {
                return _postalCode;
            }
            set
            {
                if (object.Equals(_postalCode, value)) return;

                _postalCode = value;
                SignalPropertyChanged("PostalCode");
            }
        }

        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                if (object.Equals(_state, value)) return;

                _state = value;
                SignalPropertyChanged("State");
            }
        }

        /// <summary>
        /// For int properties, object.Equals boxes both values and compares them numerically. On a
        /// fresh instance, setting AddressId to 0 raises nothing; setting it to 5 twice signals
        /// only once.
        /// </summary>
        public int AddressId
        {
            get
            {
                return _addressId;
            }
            set
            {
                if (object.Equals(_addressId, value)) return;

                _addressId = value;
                SignalPropertyChanged("AddressId");
            }
        }

        /// <summary>
        /// JobId and JobMappingId are independent. Setting one neither clears nor updates the
        /// other.
        /// </summary>
        public int JobId
        {
            get
            {
                return _jobId;
            }
            set
            {
                if (object.Equals(_jobId, value)) return;

                _jobId = value;
                SignalPropertyChanged("JobId");
            }
        }

        /// <summary>
        /// JobMappingId starts at 0 and is only changed by its own setter.
        /// </summary>
        public int JobMappingId
        {
            get
            {
                return _jobMappingId;
            }
            set
            {
                if (object.Equals(_jobMappingId, value)) return;

                _jobMappingId = value;
                SignalPropertyChanged("JobMappingId");
            }
        }

        /// <summary>
        /// Email1 accepts any string with no format check, and changing it leaves Email1Id as it
        /// was.
        /// </summary>
        public string Email1
        {
            get
            {
                return _email1;
            }
            set
            {
                if (object.Equals(_email1, value)) return;

                _email1 = value;
                SignalPropertyChanged("Email1");
            }
        }

        public int Email1Id
        {
            get
            {
                return _email1Id;
            }
            set
            {
                if (object.Equals(_email1Id, value)) return;

                _email1Id = value;
                SignalPropertyChanged("Email1Id");
            }
        }

        public string Email2
        {
            get
            {
                return _email2;
            }
            set
            {
                if (object.Equals(_email2, value)) return;

                _email2 = value;
                SignalPropertyChanged("Email2");
            }
        }

        public int Email2Id
        {
            get
            {
                return _email2Id;
            }
            set
            {
                if (object.Equals(_email2Id, value)) return;

                _email2Id = value;
                SignalPropertyChanged("Email2Id");
            }
        }

        public string Email3
        {
            get
            {
                return _email3;
            }
            set
            {
                if (object.Equals(_email3, value)) return;

                _email3 = value;
                SignalPropertyChanged("Email3");
            }
        }

        public int Email3Id
        {
            get
            {
                return _email3Id;
            }
            set
            {
                if (object.Equals(_email3Id, value)) return;

                _email3Id = value;
                SignalPropertyChanged("Email3Id");
            }
        }

        public string Phone1
        {
            get
            {
                return _phone1;
            }
            set
            {
                if (object.Equals(_phone1, value)) return;

                _phone1 = value;
                SignalPropertyChanged("Phone1");
            }
        }

        /// <summary>
        /// Company starts null, so the first assignment of "" counts as a change and is signalled.
        /// Assigning "" to Phone1 on a new instance is not, because Phone1 already holds "".
        /// </summary>
        public string Company
        {
            get
            {
                return _company;
            }
            set
            {
                if (object.Equals(_company, value)) return;

                _company = value;
                SignalPropertyChanged("Company");
            }
        }

        public int Phone1Id
        {
            get
            {
                return _phone1Id;
            }
            set
            {
                if (object.Equals(_phone1Id, value)) return;

                _phone1Id = value;
                SignalPropertyChanged("Phone1Id");
            }
        }

        public string Phone2
        {
            get
            {
                return _phone2;
            }
            set
            {
                if (object.Equals(_phone2, value)) return;

                _phone2 = value;
                SignalPropertyChanged("Phone2");
            }
        }

        public int Phone2Id
        {
            get
            {
                return _phone2Id;
            }
            set
            {
                if (object.Equals(_phone2Id, value)) return;

                _phone2Id = value;
                SignalPropertyChanged("Phone2Id");
            }
        }

        /// <summary>
        /// Phone slots are filled independently, so Phone3 may be set while Phone1 and Phone2 stay
        /// empty.
        /// </summary>
        public string Phone3
        {
            get
            {
                return _phone3;
            }
            set
            {
                if (object.Equals(_phone3, value)) return;

                _phone3 = value;
                SignalPropertyChanged("Phone3");
            }
        }

        public int Phone3Id
        {
            get
            {
                return _phone3Id;
            }
            set
            {
                if (object.Equals(_phone3Id, value)) return;

                _phone3Id = value;
                SignalPropertyChanged("Phone3Id");
            }
        }

        /// <summary>
        /// WebAddress1 is stored as raw text, and nothing checks that it is a valid URL.
        /// </summary>
        public string WebAddress1
        {
            get
            {
                return _webAddress1;
            }
            set
            {
                if (object.Equals(_webAddress1, value)) return;

                _webAddress1 = value;
                SignalPropertyChanged("WebAddress1");
            }
        }

        public int WebAddress1Id
        {
            get
            {
                return _webAddress1Id;
            }
            set
            {
                if (object.Equals(_webAddress1Id, value)) return;

                _webAddress1Id = value;
                SignalPropertyChanged("WebAddress1Id");
            }
        }

        public string WebAddress2
        {
            get
            {
                return _webAddress2;
            }
            set
            {
                if (object.Equals(_webAddress2, value)) return;

                _webAddress2 = value;
                SignalPropertyChanged("WebAddress2");
            }
        }

        public int WebAddress2Id
        {
            get
            {
                return _webAddress2Id;
            }
            set
            {
                if (object.Equals(_webAddress2Id, value)) return;

                _webAddress2Id = value;
                SignalPropertyChanged("WebAddress2Id");
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (object.Equals(_id, value)) return;

                _id = value;
                SignalPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Names are stored as typed, with no trimming or case folding. "Ann" and "ann" are
        /// different values, and switching between them is signalled.
        /// </summary>
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (object.Equals(_firstName, value)) return;

                _firstName = value;
                SignalPropertyChanged("FirstName");
            }
        }

        public string MiddleName
        {
            get
            {
                return _middleName;
            }
            set
            {
                if (object.Equals(_middleName, value)) return;

                _middleName = value;
                SignalPropertyChanged("MiddleName");
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (object.Equals(_lastName, value)) return;

                _lastName = value;
                SignalPropertyChanged("LastName");
            }
        }

        /// <summary>
        /// OrganizationNumber starts null and is kept as text, so leading zeros survive.
        /// </summary>
        public string OrganizationNumber
        {
            get
            {
                return _organizationNumber;
            }
            set
            {
                if (object.Equals(_organizationNumber, value)) return;

                _organizationNumber = value;
                SignalPropertyChanged("OrganizationNumber");
            }
        }

        /// <summary>
        /// CompanyId and CompanyMappingId are compared as ints and are never derived from Company
        /// or OrganizationNumber.
        /// </summary>
        public int CompanyId
        {
            get
            {
                return _companyId;
            }
            set
            {
                if (object.Equals(_companyId, value)) return;

                _companyId = value;
                SignalPropertyChanged("CompanyId");
            }
        }

        public int CompanyMappingId
        {
            get
            {
                return _companyMappingId;
            }
            set
            {
                if (object.Equals(_companyMappingId, value)) return;

                _companyMappingId = value;
                SignalPropertyChanged("CompanyMappingId");
            }
        }

        public string StatusId
        {
            get
            {
                return _statusId;
            }
            set
            {
                if (object.Equals(_statusId, value)) return;

                _statusId = value;
                SignalPropertyChanged("StatusId");
            }
        }

        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                if (object.Equals(_notes, value)) return;

                _notes = value;
                SignalPropertyChanged("Notes");
            }
        }

        /// <summary>
        /// GdprInfo starts null and is stored exactly as assigned.
        /// </summary>
        public string GdprInfo
        {
            get
            {
                return _gdprInfo;
            }
            set
            {
                if (object.Equals(_gdprInfo, value)) return;

                _gdprInfo = value;
                SignalPropertyChanged("GdprInfo");
            }
        }

        /// <summary>
        /// TextField1 to TextField5 follow the string pattern above but start null, not empty.
        /// </summary>
        public string TextField1
        {
            get
            {
                return _textField1;
            }
            set
            {
                if (object.Equals(_textField1, value)) return;

                _textField1 = value;
                SignalPropertyChanged("TextField1");
            }
        }

        public string TextField2
        {
            get
            {
                return _textField2;
            }
            set
            {
                if (object.Equals(_textField2, value)) return;

                _textField2 = value;
                SignalPropertyChanged("TextField2");
            }
        }

        public string TextField3
        {
            get
            {
                return _textField3;
            }
            set
            {
                if (object.Equals(_textField3, value)) return;

                _textField3 = value;
                SignalPropertyChanged("TextField3");
            }
        }

        public string TextField4
        {
            get
            {
                return _textField4;
            }
            set
            {
                if (object.Equals(_textField4, value)) return;

                _textField4 = value;
                SignalPropertyChanged("TextField4");
            }
        }

        public string TextField5
        {
            get
            {
                return _textField5;
            }
            set
            {
                if (object.Equals(_textField5, value)) return;

                _textField5 = value;
                SignalPropertyChanged("TextField5");
            }
        }

        /// <summary>
        /// Because NumberField1 is a string, "1" and "01" are different values, and switching
        /// between them is signalled.
        /// </summary>
        public string NumberField1
        {
            get
            {
                return _numberField1;
            }
            set
            {
                if (object.Equals(_numberField1, value)) return;

                _numberField1 = value;
                SignalPropertyChanged("NumberField1");
            }
        }

        public string NumberField2
        {
            get
            {
                return _numberField2;
            }
            set
            {
                if (object.Equals(_numberField2, value)) return;

                _numberField2 = value;
                SignalPropertyChanged("NumberField2");
            }
        }

        public string NumberField3
        {
            get
            {
                return _numberField3;
            }
            set
            {
                if (object.Equals(_numberField3, value)) return;

                _numberField3 = value;
                SignalPropertyChanged("NumberField3");
            }
        }

        public string NumberField4
        {
            get
            {
                return _numberField4;
            }
            set
            {
                if (object.Equals(_numberField4, value)) return;

                _numberField4 = value;
                SignalPropertyChanged("NumberField4");
            }
        }

        public string NumberField5
        {
            get
            {
                return _numberField5;
            }
            set
            {
                if (object.Equals(_numberField5, value)) return;

                _numberField5 = value;
                SignalPropertyChanged("NumberField5");
            }
        }

        /// <summary>
        /// decimal.Equals ignores scale. With 1.0m stored, assigning 1.00m compares equal, so the
        /// setter returns early and the stored value keeps its old scale, still formatting as
        /// "1.0". The same holds for every FloatField.
        /// </summary>
        public decimal FloatField1
        {
            get
            {
                return _floatField1;
            }
            set
            {
                if (object.Equals(_floatField1, value)) return;

                _floatField1 = value;
                SignalPropertyChanged("FloatField1");
            }
        }

        public decimal FloatField2
        {
            get
            {
                return _floatField2;
            }
            set
            {
                if (object.Equals(_floatField2, value)) return;

                _floatField2 = value;
                SignalPropertyChanged("FloatField2");
            }
        }

        public decimal FloatField3
        {
            get
            {
                return _floatField3;
            }
            set
            {
                if (object.Equals(_floatField3, value)) return;

                _floatField3 = value;
                SignalPropertyChanged("FloatField3");
            }
        }

        public decimal FloatField4
        {
            get
            {
                return _floatField4;
            }
            set
            {
                if (object.Equals(_floatField4, value)) return;

                _floatField4 = value;
                SignalPropertyChanged("FloatField4");
            }
        }

        public decimal FloatField5
        {
            get
            {
                return _floatField5;
            }
            set
            {
                if (object.Equals(_floatField5, value)) return;

                _floatField5 = value;
                SignalPropertyChanged("FloatField5");
            }
        }

        /// <summary>
        /// DateTimeOffset.Equals compares only the UTC instant. With 12:00 +00:00 stored, assigning
        /// 13:00 +01:00 counts as equal, so nothing is stored and the old offset remains. The same
        /// holds for every DateField.
        /// </summary>
        public DateTimeOffset DateField1
        {
            get
            {
                return _dateField1;
            }
            set
            {
                if (object.Equals(_dateField1, value)) return;

                _dateField1 = value;
                SignalPropertyChanged("DateField1");
            }
        }

        public DateTimeOffset DateField2
        {
            get
            {
                return _dateField2;
            }
            set
            {
                if (object.Equals(_dateField2, value)) return;

                _dateField2 = value;
                SignalPropertyChanged("DateField2");
            }
        }

        public DateTimeOffset DateField3
        {
            get
            {
                return _dateField3;
            }
            set
            {
                if (object.Equals(_dateField3, value)) return;

                _dateField3 = value;
                SignalPropertyChanged("DateField3");
            }
        }

        public DateTimeOffset DateField4
        {
            get
            {
                return _dateField4;
            }
            set
            {
                if (object.Equals(_dateField4, value)) return;

                _dateField4 = value;
                SignalPropertyChanged("DateField4");
            }
        }

        public DateTimeOffset DateField5
        {
            get
            {
                return _dateField5;
            }
            set
            {
                if (object.Equals(_dateField5, value)) return;

                _dateField5 = value;
                SignalPropertyChanged("DateField5");
            }
        }

        /// <summary>
        /// Unlike every other setter here, this one has no equality check, so assigning the same
        /// collection again still signals MetaDataObjects. Adding or removing items inside the
        /// collection does not pass through this setter; those changes show up only in the
        /// collection's own change events.
        /// </summary>
        public ObservableCollection<IFieldObject> MetaDataObjects
        {
            get
            {
                return _metadataObjects;
            }
            set
            {
                _metadataObjects = value;
                SignalPropertyChanged("MetaDataObjects");
            }
        }

        /// <summary>
        /// Setting JobTitle does not touch JobId or JobMappingId.
        /// </summary>
        public string JobTitle
        {
            get
            {
                return _jobTitle;
            }
            set
            {
                if (object.Equals(_jobTitle, value)) return;

                _jobTitle = value;
                SignalPropertyChanged("JobTitle");
            }
        }

        /// <summary>
        /// SharepointId is a string that starts null and is stored as given.
        /// </summary>
        public string SharepointId
        {
            get
            {
                return _sharepointId;
            }
            set
            {
                if (object.Equals(_sharepointId, value)) return;

                _sharepointId = value;
                SignalPropertyChanged("SharepointId");
            }
        }
    }
}
