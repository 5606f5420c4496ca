/*
 * Holds the editable state of one company as separate bindable properties: an address with its id,
 * a role, three emails, three phones, two web addresses and one email domain, each paired with an
 * int id, plus core company data, five each of text, number, decimal and date custom fields, and a
 * collection of IFieldObject metadata. Every setter except MetaDataObjects follows one pattern. It
 * compares the new value with the stored one through object.Equals and returns early when they
 * match; otherwise it stores the value and passes the property's name to SignalPropertyChanged
 * from BaseViewModel. No property validates its value or changes another, so each one can be set
 * in any order.
 */
using System;
using System.Collections.ObjectModel;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class AddCompanyViewModel : BaseViewModel
	{
		/// <summary>
		/// The five address strings start as string.Empty from the constructor, so a bound view
		/// reads empty text rather than null until a value arrives.
		/// </summary>
		private string _address;
		private string _city;
		private string _country;
		private string _postalCode;
		private string _state;
		/// <summary>
		/// Each id beside a value (_addressId, _email1Id, _phone1Id and the rest) is an int that
		/// stays 0 until assigned from outside; nothing in this class ties an id to its value, so
		/// changing Email1 leaves Email1Id as it was.
		/// </summary>
		private int _addressId;
		/// <summary>
		/// _roleId and _statusId are strings, unlike the int id fields, and the constructor leaves
		/// them null.
		/// </summary>
		private string _roleId;
		private int _roleMappingId;
		private string _email1;
		private int _email1Id;
		private string _email2;
		private int _email2Id;
		private string _email3;
		private int _email3Id;
		private string _phone1;
		private int _phone1Id;
		private string _phone2;
		private int _phone2Id;
		private string _phone3;
		private int _phone3Id;
		private string _webAddress1;
		private int _webAddress1Id;
		private string _webAddress2;
		private int _webAddress2Id;
		private string _emailDomain1;
		private int _emailDomain1Id;
		/// <summary>
		/// _id, _parentCompanyId and _masterStatus default to 0; _organizationNumber and _notes are
		/// not touched by the constructor and start null.
		/// </summary>
		private int _id;
		private string _companyName;
		private string _organizationNumber;
		private int _parentCompanyId;
		private int _masterStatus;
		private string _statusId;
		private string _notes;
		/// <summary>
		/// The five text fields start null, not empty, because the constructor skips them.
		/// </summary>
		private string _textField1;
		private string _textField2;
		private string _textField3;
		private string _textField4;
		private string _textField5;
		/// <summary>
		/// Number fields are held as strings here, while CompanyViewModel stores its number fields
		/// as int, so moving data between the two needs a conversion by the caller; these start
		/// null.
		/// </summary>
		private string _numberField1;
		private string _numberField2;
		private string _numberField3;
		private string _numberField4;
		private string _numberField5;
		/// <summary>
		/// Decimal fields start at 0m.
		/// </summary>
		private decimal _floatField1;
		private decimal _floatField2;
		private decimal _floatField3;
		private decimal _floatField4;
		private decimal _floatField5;
		/// <summary>
		/// Date fields start at default(DateTimeOffset), the minimum value with zero offset,
		/// whereas CompanyViewModel dates start at DateTimeOffset.Now.
		/// </summary>
		private DateTimeOffset _dateField1;
		private DateTimeOffset _dateField2;
		private DateTimeOffset _dateField3;
		private DateTimeOffset _dateField4;
		private DateTimeOffset _dateField5;
		/// <summary>
		/// Starts null; no collection is created here, so readers must handle null until
		/// MetaDataObjects is assigned.
		/// </summary>
		private ObservableCollection<IFieldObject> _metadataObjects;

		/// <summary>
		/// Only the company name, email domain, address, email, phone and web address strings get
		/// string.Empty; every other string field stays null.
		/// </summary>
		public AddCompanyViewModel()
		{
			this._companyName = string.Empty;
			this._emailDomain1 = string.Empty;
			this._address = string.Empty;
			this._city = string.Empty;
			this._country = string.Empty;
			this._postalCode = string.Empty;
			this._state = string.Empty;
			this._email1 = string.Empty;
			this._email2 = string.Empty;
			this._email3 = string.Empty;
			this._phone1 = string.Empty;
			this._phone2 = string.Empty;
			this._phone3 = string.Empty;
			this._webAddress1 = string.Empty;
			this._webAddress2 = string.Empty;
		}

		/// <summary>
		/// object.Equals on strings is an ordinal, case-sensitive comparison, so "Oslo" and "oslo"
		/// differ and signal, while re-assigning identical text returns early without a signal;
		/// null and string.Empty also count as different.
		/// </summary>
		public string Address
		{
			get => this._address;
			set
			{
				if(object.Equals(this._address, value))
					return;
				this._address = value;
				this.SignalPropertyChanged(nameof (Address));
			}
		}

		public string City
		{
			get => this._city;
			set
			{
				if(object.Equals(this._city, value))
					return;
				this._city = value;
				this.SignalPropertyChanged(nameof (City));
			}
		}

		public string Country
		{
			get => this._country;
			set
			{
				if(object.Equals(this._country, value))
					return;
				this._country = value;
				this.SignalPropertyChanged(nameof (Country));
			}
		}

		public string PostalCode
		{
			get => this._postalCode;
			set
			{
				if(object.Equals(this._postalCode, value))
					return;
				this._postalCode = value;
				this.SignalPropertyChanged(nameof (PostalCode));
			}
		}

		public string State
		{
			get => this._state;
			set
			{
				if(object.Equals(this._state, value))
					return;
				this._state = value;
				this.SignalPropertyChanged(nameof (State));
			}
		}

		/// <summary>
		/// For int properties the test compares numbers, so assigning 0 to a fresh instance is
		/// ignored because 0 is already the default and nothing is signalled.
		/// </summary>
		public int AddressId
		{
			get => this._addressId;
			set
			{
				if(object.Equals(this._addressId, value))
					return;
				this._addressId = value;
				this.SignalPropertyChanged(nameof (AddressId));
			}
		}

		public string RoleId
		{
			get => this._roleId;
			set
			{
				if(object.Equals(this._roleId, value))
					return;
				this._roleId = value;
				this.SignalPropertyChanged(nameof (RoleId));
			}
		}

		public int RoleMappingId
		{
			get => this._roleMappingId;
			set
			{
				if(object.Equals(this._roleMappingId, value))
					return;
				this._roleMappingId = value;
				this.SignalPropertyChanged(nameof (RoleMappingId));
			}
		}

		/// <summary>
		/// The email, phone and web address slots are independent: setting Email2 while Email1 is
		/// empty is accepted, and nothing moves values to fill gaps.
		/// </summary>
		public string Email1
		{
			get => this._email1;
			set
			{
				if(object.Equals(this._email1, value))
					return;
				this._email1 = value;
				this.SignalPropertyChanged(nameof (Email1));
			}
		}

		public int Email1Id
		{
			get => this._email1Id;
			set
			{
				if(object.Equals(this._email1Id, value))
					return;
				this._email1Id = value;
				this.SignalPropertyChanged(nameof (Email1Id));
			}
		}

		public string Email2
		{
			get => this._email2;
			set
			{
				if(object.Equals(this._email2, value))
					return;
				this._email2 = value;
				this.SignalPropertyChanged(nameof (Email2));
			}
		}

		public int Email2Id
		{
			get => this._email2Id;
			set
			{
				if(object.Equals(this._email2Id, value))
					return;
				this._email2Id = value;
				this.SignalPropertyChanged(nameof (Email2Id));
			}
		}

		public string Email3
		{
			get => this._email3;
			set
			{
				if(object.Equals(this._email3, value))
					return;
				this._email3 = value;
				this.SignalPropertyChanged(nameof (Email3));
			}
		}

		public int Email3Id
		{
			get => this._email3Id;
			set
			{
				if(object.Equals(this._email3Id, value))
					return;
				this._email3Id = value;
				this.SignalPropertyChanged(nameof (Email3Id));
			}
		}

		public string Phone1
		{
			get => this._phone1;
			set
			{
				if(object.Equals(this._phone1, value))
					return;
				this._phone1 = value;
				this.SignalPropertyChanged(nameof (Phone1));
			}
		}

		public int Phone1Id
		{
			get => this._phone1Id;
			set
			{
				if(object.Equals(this._phone1Id, value))
					return;
				this._phone1Id = value;
				this.SignalPropertyChanged(nameof (Phone1Id));
			}
		}

		public string Phone2
		{
			get => this._phone2;
			set
			{
				if(object.Equals(this._phone2, value))
					return;
				this._phone2 = value;
				this.SignalPropertyChanged(nameof (Phone2));
			}
		}

		public int Phone2Id
		{
			get => this._phone2Id;
			set
			{
				if(object.Equals(this._phone2Id, value))
					return;
				this._phone2Id = value;
				this.SignalPropertyChanged(nameof (Phone2Id));
			}
		}

		public string Phone3
		{
			get => this._phone3;
			set
			{
				if(object.Equals(this._phone3, value))
					return;
				this._phone3 = value;
				this.SignalPropertyChanged(nameof (Phone3));
			}
		}

		public int Phone3Id
		{
			get => this._phone3Id;
			set
			{
				if(object.Equals(this._phone3Id, value))
					return;
				this._phone3Id = value;
				this.SignalPropertyChanged(nameof (Phone3Id));
			}
		}

		public string WebAddress1
		{
			get => this._webAddress1;
			set
			{
				if(object.Equals(this._webAddress1, value))
					return;
				this._webAddress1 = value;
				this.SignalPropertyChanged(nameof (WebAddress1));
			}
		}

		public int WebAddress1Id
		{
			get => this._webAddress1Id;
			set
			{
				if(object.Equals(this._webAddress1Id, value))
					return;
				this._webAddress1Id = value;
				this.SignalPropertyChanged(nameof (WebAddress1Id));
			}
		}

		public string WebAddress2
		{
			get => this._webAddress2;
			set
			{
				if(object.Equals(this._webAddress2, value))
					return;
				this._webAddress2 = value;
				this.SignalPropertyChanged(nameof (WebAddress2));
			}
		}

		public int WebAddress2Id
		{
			get => this._webAddress2Id;
			set
			{
				if(object.Equals(this._webAddress2Id, value))
					return;
				this._webAddress2Id = value;
				this.SignalPropertyChanged(nameof (WebAddress2Id));
			}
		}

		public string EmailDomain1
		{
			get => this._emailDomain1;
			set
			{
				if(object.Equals(this._emailDomain1, value))
					return;
				this._emailDomain1 = value;
				this.SignalPropertyChanged(nameof (EmailDomain1));
			}
		}

		public int EmailDomain1Id
		{
			get => this._emailDomain1Id;
			set
			{
				if(object.Equals(this._emailDomain1Id, value))
					return;
				this._emailDomain1Id = value;
				this.SignalPropertyChanged(nameof (EmailDomain1Id));
			}
		}

		public int Id
		{
			get => this._id;
			set
			{
				if(object.Equals(this._id, value))
					return;
				this._id = value;
				this.SignalPropertyChanged(nameof (Id));
			}
		}

		/// <summary>
		/// CompanyName starts as string.Empty; assigning null counts as a change and signals, after
		/// which the getter returns null.
		/// </summary>
		public string CompanyName
		{
			get => this._companyName;
			set
			{
				if(object.Equals(this._companyName, value))
					return;
				this._companyName = value;
				this.SignalPropertyChanged(nameof (CompanyName));
			}
		}

		public string OrganizationNumber
		{
			get => this._organizationNumber;
			set
			{
				if(object.Equals(this._organizationNumber, value))
					return;
				this._organizationNumber = value;
				this.SignalPropertyChanged(nameof (OrganizationNumber));
			}
		}

		public int ParentCompanyId
		{
			get => this._parentCompanyId;
			set
			{
				if(object.Equals(this._parentCompanyId, value))
					return;
				this._parentCompanyId = value;
				this.SignalPropertyChanged(nameof (ParentCompanyId));
			}
		}

		public int MasterStatus
		{
			get => this._masterStatus;
			set
			{
				if(object.Equals(this._masterStatus, value))
					return;
				this._masterStatus = value;
				this.SignalPropertyChanged(nameof (MasterStatus));
			}
		}

		public string StatusId
		{
			get => this._statusId;
			set
			{
				if(object.Equals(this._statusId, value))
					return;
				this._statusId = value;
				this.SignalPropertyChanged(nameof (StatusId));
			}
		}

		public string Notes
		{
			get => this._notes;
			set
			{
				if(object.Equals(this._notes, value))
					return;
				this._notes = value;
				this.SignalPropertyChanged(nameof (Notes));
			}
		}

		public string TextField1
		{
			get => this._textField1;
			set
			{
				if(object.Equals(this._textField1, value))
					return;
				this._textField1 = value;
				this.SignalPropertyChanged(nameof (TextField1));
			}
		}

		public string TextField2
		{
			get => this._textField2;
			set
			{
				if(object.Equals(this._textField2, value))
					return;
				this._textField2 = value;
				this.SignalPropertyChanged(nameof (TextField2));
			}
		}

		public string TextField3
		{
			get => this._textField3;
			set
			{
				if(object.Equals(this._textField3, value))
					return;
				this._textField3 = value;
				this.SignalPropertyChanged(nameof (TextField3));
			}
		}

		public string TextField4
		{
			get => this._textField4;
			set
			{
				if(object.Equals(this._textField4, value))
					return;
				this._textField4 = value;
				this.SignalPropertyChanged(nameof (TextField4));
			}
		}

		public string TextField5
		{
			get => this._textField5;
			set
			{
				if(object.Equals(this._textField5, value))
					return;
				this._textField5 = value;
				this.SignalPropertyChanged(nameof (TextField5));
			}
		}

		/// <summary>
		/// Values are compared as text, so "5" and "05" count as different and both signal even
		/// though they name the same number.
		/// </summary>
		public string NumberField1
		{
			get => this._numberField1;
			set
			{
				if(object.Equals(this._numberField1, value))
					return;
				this._numberField1 = value;
				this.SignalPropertyChanged(nameof (NumberField1));
			}
		}

		public string NumberField2
		{
			get => this._numberField2;
			set
			{
				if(object.Equals(this._numberField2, value))
					return;
				this._numberField2 = value;
				this.SignalPropertyChanged(nameof (NumberField2));
			}
		}

		public string NumberField3
		{
			get => this._numberField3;
			set
			{
				if(object.Equals(this._numberField3, value))
					return;
				this._numberField3 = value;
				this.SignalPropertyChanged(nameof (NumberField3));
			}
		}

		public string NumberField4
		{
			get => this._numberField4;
			set
			{
				if(object.Equals(this._numberField4, value))
					return;
				this._numberField4 = value;
				this.SignalPropertyChanged(nameof (NumberField4));
			}
		}

		public string NumberField5
		{
			get => this._numberField5;
			set
			{
				if(object.Equals(this._numberField5, value))
					return;
				this._numberField5 = value;
				this.SignalPropertyChanged(nameof (NumberField5));
			}
		}

		/// <summary>
		/// Decimal equality ignores trailing zeros: with FloatField1 at 1.0m, assigning 1.00m
		/// matches, so the stored value keeps scale 1 and no change is signalled.
		/// </summary>
		public decimal FloatField1
		{
			get => this._floatField1;
			set
			{
				if(object.Equals(this._floatField1, value))
					return;
				this._floatField1 = value;
				this.SignalPropertyChanged(nameof (FloatField1));
			}
		}

		public decimal FloatField2
		{
			get => this._floatField2;
			set
			{
				if(object.Equals(this._floatField2, value))
					return;
				this._floatField2 = value;
				this.SignalPropertyChanged(nameof (FloatField2));
			}
		}

		public decimal FloatField3
		{
			get => this._floatField3;
			set
			{
				if(object.Equals(this._floatField3, value))
					return;
				this._floatField3 = value;
				this.SignalPropertyChanged(nameof (FloatField3));
			}
		}

		public decimal FloatField4
		{
			get => this._floatField4;
			set
			{
				if(object.Equals(this._floatField4, value))
					return;
				this._floatField4 = value;
				this.SignalPropertyChanged(nameof (FloatField4));
			}
		}

		public decimal FloatField5
		{
			get => this._floatField5;
			set
			{
				if(object.Equals(this._floatField5, value))
					return;
				this._floatField5 = value;
				this.SignalPropertyChanged(nameof (FloatField5));
			}
		}

		/// <summary>
		/// DateTimeOffset equality compares instants, not offsets: with DateField1 at 12:00 +00:00,
		/// assigning 13:00 +01:00 matches, so the stored value keeps its +00:00 offset and no
		/// change is signalled.
		/// </summary>
		public DateTimeOffset DateField1
		{
			get => this._dateField1;
			set
			{
				if(object.Equals(this._dateField1, value))
					return;
				this._dateField1 = value;
				this.SignalPropertyChanged(nameof (DateField1));
			}
		}

		public DateTimeOffset DateField2
		{
			get => this._dateField2;
			set
			{
				if(object.Equals(this._dateField2, value))
					return;
				this._dateField2 = value;
				this.SignalPropertyChanged(nameof (DateField2));
			}
		}

		public DateTimeOffset DateField3
		{
			get => this._dateField3;
			set
			{
				if(object.Equals(this._dateField3, value))
					return;
				this._dateField3 = value;
				this.SignalPropertyChanged(nameof (DateField3));
			}
		}

		public DateTimeOffset DateField4
		{
			get => this._dateField4;
			set
			{
				if(object.Equals(this._dateField4, value))
					return;
				this._dateField4 = value;
				this.SignalPropertyChanged(nameof (DateField4));
			}
		}

		public DateTimeOffset DateField5
		{
			get => this._dateField5;
			set
			{
				if(object.Equals(this._dateField5, value))
					return;
				this._dateField5 = value;
				this.SignalPropertyChanged(nameof (DateField5));
			}
		}

		/// <summary>
		/// This setter has no equality check, so assigning the same collection again still signals;
		/// adding or removing items inside the collection is not signalled by this property.
		/// </summary>
		public ObservableCollection<IFieldObject> MetaDataObjects
		{
			get => this._metadataObjects;
			set
			{
				this._metadataObjects = value;
				this.SignalPropertyChanged(nameof (MetaDataObjects));
			}
		}
	}
}
