namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Windows;
    using Cytefen.Connect.WpfControls.EditMetadata.Objects;
    using Cytefen.Connect.ViewModel;
    using Cytefen.ServiceModel.Emails;
    using Cytefen.UrlUtilities;
    using Cytefen.Connect.WpfControls.Common;
    using Cytefen.Connect.Context;

    /// <summary>
    /// Email Status data for log status
    /// </summary>
    public class EmailStatusData : BaseViewModel, IEmailStatusData
    {
        /// <summary>
        /// The email data items
        /// </summary>
        private readonly List<EmailLoggingData> _emailDataItems;
        
        /// <summary>
        /// The email data item
        /// </summary>
        private readonly EmailLoggingData _emailDataItem;

        private string _loglocationName;
        private string _rootFolderName;
        private string _initials;
        private string _rootFolderInitials;
        private string _loglocationPath;
        private List<string> _locations;
        private List<ILocation> _locationObjects;
        private string _emailFilelocationPath;
        private string _rootFolderPath;
        private string _logTime;
        private string _logUserEmail;
        private string _logUserName;
        private int _attachmentsCount;
        private string _conversationTopic;
        private string _subject;
        private DateTime _logTimeDate;
        private string _fromUser;
        private string _attachmentsNames;
        private List<string> _attachmentsUrls;
        private string _toUsers;
        private string _contact;
        private EmailDirection _emailDirection;
        

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailStatusData"/> class.
        /// </summary>
        /// <param name="emailDataItem">The email data item.</param>
        /// <param name="emailDataItems">The email data items.</param>
        public EmailStatusData(EmailLoggingData emailDataItem, List<EmailLoggingData> emailDataItems = null)
        {
            // SetData reads both fields, so they must be assigned before it runs; a null
            // emailDataItem leaves every property at its default.
            _emailDataItems = emailDataItems;
            _emailDataItem = emailDataItem;
            SetData();
        }

        /// <summary>
        /// Gets the name of the log location.
        /// </summary>
        /// <value>
        /// The name of the log location.
        /// </value>
        public string LogLocationName
        {
            get => _loglocationName;
            set
            {
                // Null or whitespace becomes an empty string, so Tools.GetInitials below never
                // receives null from this setter.
                if (String.IsNullOrWhiteSpace(value))
                {
                    _loglocationName = "";
                }
                else
                {
                    _loglocationName = value;
                }

                // Initials is recomputed from the normalized name each time, so it stays in step
                // with LogLocationName without a separate update.
                Initials = Tools.GetInitials(LogLocationName);

                SignalPropertyChanged(nameof(LogLocationName));
            }
        }

        /// <summary>
        /// Gets the name of the root folder.
        /// </summary>
        /// <value>
        /// The name of the root folder.
        /// </value>
        public string RootFolderName
        {
            get => _rootFolderName;
            set
            {
                if (String.IsNullOrWhiteSpace(value))
                {
                    _rootFolderName = "";
                }
                else
                {
                    _rootFolderName = value;
                }

                // RootFolderInitials follows RootFolderName the same way; setting the name is the
                // only place here that derives them.
                RootFolderInitials = Tools.GetInitials(RootFolderName);

                SignalPropertyChanged(nameof(RootFolderName));
            }
        }

        /// <summary>
        /// Gets or sets the initials.
        /// </summary>
        /// <value>
        /// The initials.
        /// </value>
        public string Initials
        {
            get => _initials;
            set
            {
                _initials = value;
                SignalPropertyChanged(nameof(Initials));
            }
        }

        /// <summary>
        /// Gets or sets the root folder initials.
        /// </summary>
        /// <value>
        /// The root folder initials.
        /// </value>
        public string RootFolderInitials
        {
            get => _rootFolderInitials;
            set
            {
                _rootFolderInitials = value;
                SignalPropertyChanged(nameof(RootFolderInitials));
            }
        }

        /// <summary>
        /// Gets or sets the loglocation path.
        /// </summary>
        /// <value>
        /// The loglocation path.
        /// </value>
        public string LoglocationPath
        {
            get => _loglocationPath;
            set
            {
                _loglocationPath = value;
                SignalPropertyChanged(nameof(LoglocationPath));
            }
        }

        /// <summary>
        /// Gets or sets the locations.
        /// </summary>
        /// <value>
        /// The locations.
        /// </value>
        public List<string> Locations
        {
            get => _locations;
            set
            {
                _locations = value;
                SignalPropertyChanged(nameof(Locations));
                // MultipleLocationsVisibility depends on Locations, so it is raised here;
                // replacing the list is the only change the UI hears about, not edits made to it
                // in place.
                SignalPropertyChanged(nameof(MultipleLocationsVisibility));
            }
        }

        /// <summary>
        /// Gets or sets the location paths.
        /// </summary>
        /// <value>
        /// The location paths.
        /// </value>
        public List<ILocation> LocationObjects
        {
            get => _locationObjects;
            set
            {
                _locationObjects = value;
                SignalPropertyChanged(nameof(LocationObjects));
            }
        }

        /// <summary>
        /// Gets the Multiple locations visibility.
        /// </summary>
        /// <value>
        /// The Multiple locations visibility.
        /// </value>
        public Visibility MultipleLocationsVisibility => Locations != null && Locations.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the email filelocation path.
        /// </summary>
        /// <value>
        /// The email filelocation path.
        /// </value>
        public string EmailFilelocationPath
        {
            get => _emailFilelocationPath;
            set
            {
                _emailFilelocationPath = value;
                SignalPropertyChanged(nameof(EmailFilelocationPath));
            }
        }


        /// <summary>
        /// Gets or sets the root folder path.
        /// </summary>
        /// <value>
        /// The root folder path.
        /// </value>
        public string RootFolderPath
        {
            get => _rootFolderPath;
            set
            {
                _rootFolderPath = value;
                SignalPropertyChanged(nameof(RootFolderPath));
            }
        }

        /// <summary>
        /// Gets or sets the log time string.
        /// </summary>
        /// <value>
        /// The log time string.
        /// </value>
        public string LogTime
        {
            get => _logTime;
            set
            {
                _logTime = value;
                SignalPropertyChanged(nameof(LogTime));
            }
        }

        /// <summary>
        /// Gets or sets the log user email.
        /// </summary>
        /// <value>
        /// The log user email.
        /// </value>
        public string LogUserEmail
        {
            get => _logUserEmail;
            set
            {
                _logUserEmail = value;
                SignalPropertyChanged(nameof(LogUserEmail));
            }
        }

        /// <summary>
        /// Gets or sets the name of the log user.
        /// </summary>
        /// <value>
        /// The name of the log user.
        /// </value>
        public string LogUserName
        {
            get => _logUserName;
            set
            {
                _logUserName = value;
                SignalPropertyChanged(nameof(LogUserName));
            }
        }

        /// <summary>
        /// Gets or sets the attachments count.
        /// </summary>
        /// <value>
        /// The attachments count.
        /// </value>
        public int AttachmentsCount
        {
            get => _attachmentsCount;
            set
            {
                _attachmentsCount = value;
                SignalPropertyChanged(nameof(AttachmentsCount));
                // AttachmentVisibility is derived from the count, so it has to be refreshed
                // whenever the count changes.
                SignalPropertyChanged(nameof(AttachmentVisibility));
            }
        }

        /// <summary>
        /// Gets or sets the conversation topic.
        /// </summary>
        /// <value>
        /// The conversation topic.
        /// </value>
        public string ConversationTopic
        {
            get => _conversationTopic;
            set
            {
                _conversationTopic = value;
                SignalPropertyChanged(nameof(ConversationTopic));
            }
        }

        /// <summary>
        /// Gets or sets the subject.
        /// </summary>
        /// <value>
        /// The subject.
        /// </value>
        public string Subject
        {
            get => _subject;
            set
            {
                _subject = value;
                SignalPropertyChanged(nameof(Subject));
            }
        }

        /// <summary>
        /// Gets or sets the log time date time.
        /// </summary>
        /// <value>
        /// The log time date time.
        /// </value>
        public DateTime LogTimeDate
        {
            get => _logTimeDate;
            set
            {
                _logTimeDate = value;
                // This raises LogTime rather than LogTimeDate, so bindings to LogTimeDate get no
                // change notice from this setter.
                SignalPropertyChanged("LogTime");
            }
        }

        /// <summary>
        /// Gets or sets the email from.
        /// </summary>
        /// <value>
        /// The email from.
        /// </value>
        public string FromUser
        {
            get => _fromUser;
            set
            {
                _fromUser = value;
                SignalPropertyChanged(nameof(FromUser));
            }
        }

        /// <summary>
        /// Gets or sets the names of the attachments.
        /// </summary>
        /// <value>
        /// The names of the attachments.
        /// </value>
        public string AttachmentsNames
        {
            get => _attachmentsNames;
            set
            {
                _attachmentsNames = value;
                SignalPropertyChanged(nameof(AttachmentsNames));
            }
        }

        /// <summary>
        /// Gets or sets the attachments urls.
        /// </summary>
        /// <value>
        /// The attachments urls.
        /// </value>
        public List<string> AttachmentsUrls
        {
            get => _attachmentsUrls;
            set
            {
                _attachmentsUrls = value;
                SignalPropertyChanged(nameof(AttachmentsUrls));
            }
        }

        /// <summary>
        /// Gets or sets the email to users.
        /// </summary>
        /// <value>
        /// The email to users.
        /// </value>
        public string ToUsers
        {
            get => _toUsers;
            set
            {
                _toUsers = value;
                SignalPropertyChanged(nameof(ToUsers));
            }
        }

        /// <summary>
        /// Gets the contact.
        /// </summary>
        /// <value>
        /// The contact.
        /// </value>
        public string Contact => EmailDirection == EmailDirection.Outgoing ? ToUsers : FromUser;

        /// <summary>
        /// Gets the attachment visibility.
        /// </summary>
        /// <value>
        /// The attachment visibility.
        /// </value>
        public Visibility AttachmentVisibility => AttachmentsCount > 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the email direction.
        /// </summary>
        /// <value>
        /// The email direction.
        /// </value>
        public EmailDirection EmailDirection
        {
            get => _emailDirection;
            set
            {
                _emailDirection = value;
                // Both icon visibilities are derived from the direction and are refreshed
                // together, so exactly one of them is Visible only when the direction is Incoming
                // or Outgoing.
                SignalPropertyChanged("EmailDirection");
                SignalPropertyChanged(nameof(IncomingIconVisibility));
                SignalPropertyChanged(nameof(OutgoingIconVisibility));
            }
        }

        /// <summary>
        /// Gets the incoming icon visibility.
        /// </summary>
        /// <value>
        /// The incoming icon visibility.
        /// </value>
        public Visibility IncomingIconVisibility => EmailDirection == EmailDirection.Incoming ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Gets the outgoing icon visibility.
        /// </summary>
        /// <value>
        /// The outgoing icon visibility.
        /// </value>
        public Visibility OutgoingIconVisibility => EmailDirection == EmailDirection.Outgoing ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Sets the data.
        /// </summary>
        public void SetData()
        {
            // A null item leaves the view model empty; everything below assumes the item and its
            // EmailData are present.
            if (_emailDataItem != null)
            {
                var emailLogData = _emailDataItem;
                // A null Location gives an empty list, and locationInfos[0] further down would
                // then throw, so a location chain is required here.
                var locationInfos = this.GetLocationInfos(emailLogData.Location);

                var logLocationPath = emailLogData.LogLocation;
                // The last path segment is cut off, so "/sites/a/Docs/mail.msg" becomes
                // "/sites/a/Docs"; a LogLocation with no '/' makes LastIndexOf return -1 and
                // Substring throw.
                logLocationPath = logLocationPath.Substring(0, logLocationPath.LastIndexOf('/'));

                var pathSplit = logLocationPath.TrimEnd('/').Split('/');
                // This is the fallback name: the last segment of the folder path, "Docs" in the
                // example above.
                var logLocationName = pathSplit[pathSplit.Length - 1];

                // This compares against the full LogLocation, not the shortened folder path, with
                // trailing slashes ignored on both sides, so a match replaces the fallback name
                // with the location's display name.
                var locationInfo = locationInfos.FirstOrDefault(loc => loc.Url.TrimEnd('/') == emailLogData.LogLocation.TrimEnd('/'));
                
                if(locationInfo != null)
                {
                    logLocationName = locationInfo.DisplayName;
                }

                // The first entry is always the root, because GetLocationInfos adds the root
                // before any sub-location.
                var rootFolderInfo = locationInfos[0];

                this.EmailFilelocationPath = emailLogData.LogLocation;
                this.LoglocationPath = logLocationPath;
                this.LogLocationName = logLocationName;
                this.RootFolderName = rootFolderInfo.DisplayName;
                this.RootFolderPath = rootFolderInfo.Url;
                // The distinct set of log locations across all items; it stays null when no item
                // list was passed, which collapses the multiple-locations indicator.
                this.Locations = _emailDataItems?.Select(edi => edi.LogLocation).Distinct().ToList();
                this.LocationObjects = locationInfos;
                this.LogTime = Utility.DateTimeFormat(emailLogData.LogTime, CytefenConnectSettings.Instance.TimeFormatSetting, true);
                this.LogUserEmail = emailLogData.LogUserEmail;
                this.LogUserName = emailLogData.LogUserName;
                // A null attachment list counts as zero here, and the names and URLs below treat
                // it as empty.
                this.AttachmentsCount = emailLogData.Attachments?.Count ?? 0;
                this.ConversationTopic = emailLogData.EmailData.ConversationTopic;
                this.Subject = emailLogData.EmailData.Subject;
                this.FromUser = emailLogData.EmailData.FromUser;
                // The display string above is built from the raw LogTime, while LogTimeDate keeps
                // a local-time copy.
                this.LogTimeDate = emailLogData.LogTime.ToLocalTime();
                this.AttachmentsNames = this.GetAttachmentsName(emailLogData.Attachments ?? new List<EmailAttachment>());
                this.AttachmentsUrls = emailLogData.Attachments?.Select(attachment => attachment.Url).ToList() ?? new List<string>();
                this.EmailDirection = emailLogData.EmailData.EmailDirection;
                // ToUsers is set after EmailDirection, so Contact resolves against the final
                // values only once both are assigned.
                this.ToUsers = this.GetToUsers(emailLogData.EmailData.ToUsers);
            }
        }
        
        /// <summary>
        /// Gets the location infos.
        /// </summary>
        /// <param name="loc">The loc.</param>
        /// <returns></returns>
        public List<ILocation> GetLocationInfos(Cytefen.Location.LocationObject loc)
        {
            // This flattens the linked SubLocation chain into a list, root first, then each nested
            // folder in order of depth.
            var locationInfos = new List<ILocation>();
            if (loc == null)
            {
                return locationInfos;
            }
            // Only the root entry is typed RootFolder, and it leaves the LocationType string
            // unset, unlike the folder entries below.
            var rootLocationInfo = new Cytefen.Connect.ViewModel.Location() { DisplayName = loc.DisplayName, Url = loc.Url, Type = LocationType.RootFolder };
            locationInfos.Add(rootLocationInfo);

            loc = loc.SubLocation;

            while (loc != null)
            {
                // Each step moves one level deeper, so a chain of root, A and B gives three
                // entries: root, A, B.
                locationInfos.Add(new Cytefen.Connect.ViewModel.Location() { DisplayName = loc.DisplayName, Url = loc.Url, Type = LocationType.Folder, LocationType = LocationType.Folder.ToString() });
                loc = loc.SubLocation;
            }
        
            return locationInfos;
        }

        /// <summary>
        /// Gets the name of the attachments.
        /// </summary>
        /// <param name="attachments">The attachments.</param>
        /// <returns></returns>
        private string GetAttachmentsName(List<EmailAttachment> attachments)
        {
            var attachmentsNames = System.String.Empty;
            // Each name is followed by a newline, including the last, so two attachments "a.pdf"
            // and "b.doc" give "a.pdf\nb.doc\n".
            if (attachments.Any())
            {
                foreach (var attachment in attachments)
                {
                    attachmentsNames = attachmentsNames + attachment.Name + Environment.NewLine;
                }
            }
            else
            {
                attachmentsNames = System.String.Empty;
            }
            return attachmentsNames;
        }

        /// <summary>
        /// Gets to users.
        /// </summary>
        /// <param name="emails">The emails.</param>
        /// <returns></returns>
        private string GetToUsers(string emails)
        {
            var toUsers = System.String.Empty;
            // Commas and semicolons are both treated as separators, so "x, y;z" splits into three
            // entries.
            emails = emails.Replace(',', ';');
            var split = emails.Split(';');
            if (split.Length > 1)
            {
                // The first recipient gets "..." appended, and every entry, including the first,
                // is trimmed and put on its own line; for "x;y" that gives "x...\ny\n".
                var abreviation = split[0] + "...";
                toUsers = toUsers + abreviation.Trim() + Environment.NewLine;
                for (int i = 1; i < split.Length; i++)
                {
                    abreviation = split[i];
                    toUsers = toUsers + abreviation.Trim() + Environment.NewLine;
                }
            }
            else
            {
                // A single recipient is returned exactly as given, untrimmed and with no trailing
                // newline; a null input throws at the Replace above.
                toUsers = emails;
            }

            return toUsers;
        }
    }
}
