/*
 * Bindable record describing one filed email or document: contact and company, email and
 * conversation ids, the sent or received date, an attachment flag, document name, type and URLs, a
 * file item GUID string and a client id. Every setter compares through object.Equals, returns when
 * the value is unchanged, and otherwise stores it and passes the property name to
 * SignalPropertyChanged. No property affects another.
 */
using System;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class ContactFileDetails : BaseViewModel
	{
		/// <summary>
		/// No constructor is defined, so all string fields start null, _sentReceivedDate starts at
		/// DateTime.MinValue and _hasAttachment at false.
		/// </summary>
		private string _contactName;
		private string _emailId;
		private string _conversationId;
		private DateTime _sentReceivedDate;
		private bool _hasAttachment;
		private string _documentUrl;
		private string _documentType;
		/// <summary>
		/// The company id is a string here, while the company types in this namespace use an int
		/// Id.
		/// </summary>
		private string _companyId;
		private string _companyName;
		private string _documentName;
		private string _folderUrl;
		private string _webUrl;
		/// <summary>
		/// The GUID is held and compared as text, so upper- and lower-case forms of the same GUID
		/// count as a change and signal.
		/// </summary>
		private string _fileItemGuid;
		private string _clientId;

		public string ContactName
		{
			get => this._contactName;
			set
			{
				if(object.Equals(this._contactName, value))
					return;
				this._contactName = value;
				this.SignalPropertyChanged(nameof (ContactName));
			}
		}

		public string EmailId
		{
			get => this._emailId;
			set
			{
				if(object.Equals(this._emailId, value))
					return;
				this._emailId = value;
				this.SignalPropertyChanged(nameof (EmailId));
			}
		}

		public string ConversationId
		{
			get => this._conversationId;
			set
			{
				if(object.Equals(this._conversationId, value))
					return;
				this._conversationId = value;
				this.SignalPropertyChanged(nameof (ConversationId));
			}
		}

		/// <summary>
		/// DateTime equality compares ticks only and ignores Kind, so replacing a Local value with
		/// a Utc value of the same ticks counts as no change and the stored Kind stays as it was.
		/// </summary>
		public DateTime SentReceivedDate
		{
			get => this._sentReceivedDate;
			set
			{
				if(object.Equals(this._sentReceivedDate, value))
					return;
				this._sentReceivedDate = value;
				this.SignalPropertyChanged(nameof (SentReceivedDate));
			}
		}

		/// <summary>
		/// The boxed bools compare by value, so setting false on a new instance is ignored.
		/// </summary>
		public bool HasAttachment
		{
			get => this._hasAttachment;
			set
			{
				if(object.Equals(this._hasAttachment, value))
					return;
				this._hasAttachment = value;
				this.SignalPropertyChanged(nameof (HasAttachment));
			}
		}

		public string DocumentUrl
		{
			get => this._documentUrl;
			set
			{
				if(object.Equals(this._documentUrl, value))
					return;
				this._documentUrl = value;
				this.SignalPropertyChanged(nameof (DocumentUrl));
			}
		}

		public string DocumentType
		{
			get => this._documentType;
			set
			{
				if(object.Equals(this._documentType, value))
					return;
				this._documentType = value;
				this.SignalPropertyChanged(nameof (DocumentType));
			}
		}

		public string CompanyId
		{
			get => this._companyId;
			set
			{
				if(object.Equals(this._companyId, value))
					return;
				this._companyId = value;
				this.SignalPropertyChanged(nameof (CompanyId));
			}
		}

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

		public string DocumentName
		{
			get => this._documentName;
			set
			{
				if(object.Equals(this._documentName, value))
					return;
				this._documentName = value;
				this.SignalPropertyChanged(nameof (DocumentName));
			}
		}

		public string FolderUrl
		{
			get => this._folderUrl;
			set
			{
				if(object.Equals(this._folderUrl, value))
					return;
				this._folderUrl = value;
				this.SignalPropertyChanged(nameof (FolderUrl));
			}
		}

		public string WebUrl
		{
			get => this._webUrl;
			set
			{
				if(object.Equals(this._webUrl, value))
					return;
				this._webUrl = value;
				this.SignalPropertyChanged(nameof (WebUrl));
			}
		}

		public string FileItemGuid
		{
			get => this._fileItemGuid;
			set
			{
				if(object.Equals(this._fileItemGuid, value))
					return;
				this._fileItemGuid = value;
				this.SignalPropertyChanged(nameof (FileItemGuid));
			}
		}

		public string ClientId
		{
			get => this._clientId;
			set
			{
				if(object.Equals(this._clientId, value))
					return;
				this._clientId = value;
				this.SignalPropertyChanged(nameof (ClientId));
			}
		}
	}
}
