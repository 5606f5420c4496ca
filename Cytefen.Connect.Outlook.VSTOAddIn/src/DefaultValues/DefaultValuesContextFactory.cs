/*
 * Builds a DefaultValuesContext for an email. Contact details come from the first contact in the
 * list that has some name, and otherwise hold only the given contactName. Mail details always come
 * from emailLoggingData. FileDetails is never set here, so it stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Connect.ViewModel;
using Cytefen.ServiceModel.Emails;
using JetBrains.Annotations;

namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues
{
  public static class DefaultValuesContextFactory
  {
    /// <summary>
    /// emailLoggingData and its EmailData are dereferenced without checks, so both must be
    /// non-null.
    /// </summary>
    public static DefaultValuesContext Create(List<Contact> contact, EmailLoggingData emailLoggingData, String contactName, String email)
    {
        var context = new DefaultValuesContext();

        // The email argument is used only as this gate. A blank email, an empty list or a null
        // first entry skips straight to the contactName fallback.
        if (contact != null && contact.Count > 0 && !string.IsNullOrWhiteSpace(email) && contact[0] != null)
        {
            // Nulls are removed from the caller's list in place. The first entry is already known
            // to be non-null, so FirstOrDefault returns it.
            contact.RemoveAll(item => item == null);
            Contact selectedContact = null;
            
            selectedContact = contact.FirstOrDefault();
            if (selectedContact != null)
            {
                if (!String.IsNullOrWhiteSpace(selectedContact.FullName) ||
                !String.IsNullOrWhiteSpace(selectedContact.FirstName) ||
                !String.IsNullOrWhiteSpace(selectedContact.LastName))
                {
                  ContactDetails contactDetails = new ContactDetails();
                  if (!string.IsNullOrWhiteSpace(selectedContact.FullName))
                  {
                    contactDetails.ContactPerson = selectedContact.FullName;
                  }
                  else
                  {
                    // Builds "Last, First Middle" and replaces each double space with one. For
                    // example LastName "Doe", FirstName "Jane" and no middle name give "Doe, Jane
                    // ", which the Trim below turns into "Doe, Jane".
                    contactDetails.ContactPerson = (selectedContact.LastName + ", " + selectedContact.FirstName + " " + selectedContact.MiddleName).Replace(("  "), " ");
                  }

                  contactDetails.ContactPerson = contactDetails.ContactPerson.Trim();
                  contactDetails.ContactPersonId = selectedContact.ContactUid;
                  // CompanyContactMapping must be non-null. The first mapping whose Company has a
                  // non-empty CompanyUid is used, and if none does, both company fields are set to
                  // null.
                  if (selectedContact.CompanyContactMapping.Count > 0)
                  {
                    var selectedCompany = selectedContact.CompanyContactMapping.FirstOrDefault(company => !string.IsNullOrEmpty(company.Company.CompanyUid))?.Company;
                    contactDetails.ContactCompany = selectedCompany?.CompanyName;
                    contactDetails.ContactCompanyId = selectedCompany?.CompanyUid;
                  }
                  context.ContactDetails = contactDetails;
                }
            }
        }

        // The fallback sets only ContactPerson, so ContactPersonId and the company keys are absent
        // from Values.
        if (context.ContactDetails == null)
        {
          var contactDetailsTemp = new ContactDetails() { ContactPerson = contactName };
          context.ContactDetails = contactDetailsTemp;
        }

        MailDetails mailDetails = GetMailDetails(emailLoggingData, contactName);
        context.MailDetails = mailDetails;

        return context;
    }

    [NotNull]
    private static MailDetails GetMailDetails(EmailLoggingData emailLoggingData, string contactName)
    {
      // Direction is stored as the enum member's name.
      MailDetails mail = new MailDetails { Direction = emailLoggingData.EmailData.EmailDirection.ToString() };
      // Incoming mail is dated by ReceivedTime, and any other direction by SentTime.
      if (emailLoggingData.EmailData.EmailDirection == EmailDirection.Incoming)
      {
        mail.EmailDate = emailLoggingData.EmailData.ReceivedTime;
      }
      else
      {
        mail.EmailDate = emailLoggingData.EmailData.SentTime;
      }

      mail.MessageId = emailLoggingData.EmailData.MailId;
      mail.ReceiverAddresses = emailLoggingData.EmailData.ToUsers;
      mail.ReceiverCCAddresses = emailLoggingData.EmailData.CCUsers;
      mail.ReceiverBCCAddresses = emailLoggingData.EmailData.BCCUsers;
      mail.SenderAddress = emailLoggingData.EmailData.FromUser;
      mail.Name = contactName;
      mail.Title = emailLoggingData.EmailData.Subject;
      return mail;
    }
  }
}
