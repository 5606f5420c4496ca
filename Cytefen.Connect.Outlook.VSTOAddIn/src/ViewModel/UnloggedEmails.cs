/*
 * Represents one email row for display, with text fields for recipient, subject, attachment count
 * and send time, plus the send time as a DateTime. Each setter compares the new value with the
 * stored one and only then stores it and raises PropertyChanged, so bound views refresh only on
 * real changes. The event carries the property's own name, which SignalPropertyChanged takes from
 * the calling setter.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class UnloggedEmails : INotifyPropertyChanged
    {
        private string _mailId;
        private string _sentTo;
        private string _subject;
        private string _attachmentCount;
        private string _sentOn;
        private DateTime _sentOnDateTime;
        
        public string MailId
        {
            get => _mailId;
            set
            {
                // Equals(object, object) compares strings by value and treats null equal to null,
                // so assigning equal text, or null over null, raises no event.
                if (Equals(_mailId, value)) return;
                _mailId = value;
                SignalPropertyChanged();
            }
        }
        
        public string SentTo
        {
            get => _sentTo;
            set
            {
                if (Equals(_sentTo, value)) return;
                _sentTo = value;
                SignalPropertyChanged();
            }
        }

        public string Subject
        {
            get => _subject;
            set
            {
                if (Equals(_subject, value)) return;
                _subject = value;
                SignalPropertyChanged();
            }
        }

        /// <summary>
        /// Kept as text, so it holds whatever was assigned; no count is parsed or checked here.
        /// </summary>
        public string AttachmentCount
        {
            get => _attachmentCount;
            set
            {
                if (Equals(_attachmentCount, value)) return;
                _attachmentCount = value;
                SignalPropertyChanged();
            }
        }

        public string SentOn
        {
            get => _sentOn;
            set
            {
                if (Equals(_sentOn, value)) return;
                _sentOn = value;
                SignalPropertyChanged();
            }
        }

        public DateTime SentOnDateTime
        {
            get => _sentOnDateTime;
            set
            {
                // DateTime equality compares ticks only, so two values with the same ticks but a
                // different Kind count as equal and raise no event.
                if (Equals(_sentOnDateTime, value)) return;
                _sentOnDateTime = value;
                SignalPropertyChanged();
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling setter's name, so setting Subject raises the event
        /// with "Subject".
        /// </summary>
        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
