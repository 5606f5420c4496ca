/*
 * Represents one row of a contact grid: the contact's names and email, an Outlook mail item, email
 * logging data, upload statuses and an added-indicator visibility. Only IsContactAddedVisibility
 * signals changes. The other properties are plain auto-properties, so a bound view does not see
 * later changes to them.
 */
using Cytefen.Connect.DataProvider.Base;
using Cytefen.ServiceModel.Emails;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Cytefen.Connect.ViewModel
{
    public class DataGridRowContact: BaseViewModel
    {
        /// <summary>
        /// Visibility.Visible is the enum's zero value, so a new row starts with the added
        /// indicator visible until this is set.
        /// </summary>
        private Visibility _isContactVisibility;
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string EmailId { get; set; }
        public string DisplayName { get; set; }

        public Visibility IsContactAddedVisibility
        {
            get
            {
                return _isContactVisibility;
            }
            set
            {
                if (object.Equals(_isContactVisibility, value)) return;

                _isContactVisibility = value;
                SignalPropertyChanged("IsContactAddedVisibility");
            }
        }
        public IUploadStatus EmaiUploadStatus { get; set; }
        public MailItem EmailItem { get; set; }
        public EmailLoggingData EmailLoggingData { get; set; }
        public List<IUploadStatus> ListUploadStatus { get; set; }
        public string IsCreated { get; set; }
        public List<Emails> EmailsList { get; set; }
        public bool IsDeleted { get; set; }
    }
}
