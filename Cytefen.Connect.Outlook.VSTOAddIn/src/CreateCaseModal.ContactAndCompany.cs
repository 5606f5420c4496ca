/*
 * Handles the contact and company search boxes of the create-case modal and loads the data the
 * modal needs before it can create a case. The selection handlers move a picked suggestion into
 * the search object's SelectedContacts, and the delete handlers remove one. Removing a contact
 * person also clears the related company field. All collection changes run inside
 * Dispatcher.Invoke, because the bound collections belong to the UI thread. The async helpers
 * check which case buckets can be reached, resolve a SharePoint site URL, and build a
 * DefaultValuesContext from a mail item's contacts and its sender or first named To recipient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.ClientInterfaces;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.OutlookEmailParser;
using Cytefen.Connect.OutlookEmailParser.Workarounds;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.ViewModel.Case;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.Common.Templates;
using Cytefen.Connect.WpfControls.Settings.Case;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Telerik.Windows.Controls;
using Exception = System.Exception;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using ContactSearchObject = Cytefen.Connect.ViewModel.Common.ContactSearchObject;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for CreateCaseModal.xaml
    /// </summary>
    public partial class CreateCaseModal
    {
        #region Contact search events
        /// <summary>
        /// Removes the deleted chip's contact from the company search object carried in the event
        /// args. The Contains check makes a second delete of the same contact do nothing.
        /// </summary>
        private async void CompanySearch_OnContactDeleted(object sender, ContactDeleteEventArgs e)
        {
            try
            {
                IContactSearchObject contactSearchObject = e.ContactSearchObject;
                ICytefenContact contact = e.Contact;
                // Dispatcher.Invoke runs the change synchronously on the UI thread, since
                // SelectedContacts may be bound to the view.
                Dispatcher.Invoke(() =>
                {
                    if (contactSearchObject.SelectedContacts.Contains(contact))
                    {
                        contactSearchObject.SelectedContacts.Remove(contact);
                    }
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails(nameof(CompanySearch_OnContactDeleted), 1862));
            }
        }

        /// <summary>
        /// Handles a pick in a company autocomplete box. It finds the search object through the
        /// box's DataContext and stores the picked contact in that object's SelectedContacts.
        /// </summary>
        private async void CompanytSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RadAutoCompleteBox radAutobox = (RadAutoCompleteBox)sender;
                ContactSearchTemplate contactSearchTemplate = radAutobox.DataContext as ContactSearchTemplate;
                IContactSearchObject contactSearchObject = contactSearchTemplate.ContactSearchObject;
                // Only a change that adds exactly one item is handled. A change with no added
                // items does nothing here, such as the one caused by resetting SelectedItem to
                // null below.
                if (e.AddedItems != null && e.AddedItems.Count == 1)
                {
                    ICytefenContact contactSuggestion = e.AddedItems[0] as ICytefenContact;
                    // A suggestion named NoResultsFound is a placeholder, not a real contact.
                    // Choosing it only clears the suggestion list and selects nothing.
                    if (contactSuggestion.Name == CytefenResource.NoResultsFound)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            contactSearchObject.ContactSuggestions.Clear();
                        });
                        return;
                    }
                    if (contactSuggestion != null)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            // In multi-select mode, duplicates are found by Uid, not by reference.
                            // A second result object with the same Uid as a chosen contact is
                            // ignored.
                            if (contactSearchObject.AllowMultiple)
                            {
                                if (!contactSearchObject.SelectedContacts.Any(u => u.Uid == contactSuggestion.Uid))
                                {
                                    contactSearchObject.SelectedContacts.Add(contactSuggestion);
                                }
                            }
                            else
                            {
                                // In single-select mode the new contact replaces any earlier
                                // choice, so SelectedContacts holds at most one entry.
                                contactSearchObject.SelectedContacts.Clear();
                                contactSearchObject.SelectedContacts.Add(contactSuggestion);
                            }
                            // Clearing the suggestions closes the dropdown. Setting SelectedItem
                            // to null empties the box so the next search starts fresh. The chosen
                            // contact lives only in SelectedContacts.
                            contactSearchObject.ContactSuggestions.Clear();
                            radAutobox.SelectedItem = null;
                        });
                    }
                }
                // Marks the event handled in every case that does not return early or throw.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails(nameof(CompanytSearch_SelectionChanged), 1615));
            }
        }

        /// <summary>
        /// Same as the company delete handler. It also clears every selection in the case object
        /// named _contactPersonCompanyFieldName, so the company does not stay set after its contact
        /// person is removed.
        /// </summary>
        private async void ContactSearch_OnContactDeleted(object sender, ContactDeleteEventArgs e)
        {
            try
            {
                IContactSearchObject contactSearchObject = e.ContactSearchObject;
                ICytefenContact contact = e.Contact;
                Dispatcher.Invoke(() =>
                {
                    if (contactSearchObject.SelectedContacts.Contains(contact))
                    {
                        contactSearchObject.SelectedContacts.Remove(contact);
                    }
                    // The case object is found by name and cast with as. If it is missing or is
                    // not a ContactSearchObject, the result is null and no company selection is
                    // cleared.
                    ContactSearchObject companySearchObject = ObjCaseViewModel.CaseObjects.Where(co => co.Name == _contactPersonCompanyFieldName).FirstOrDefault() as ContactSearchObject;
                    if (companySearchObject != null)
                    {
                        companySearchObject.SelectedContacts.Clear();
                    }
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails(nameof(ContactSearch_OnContactDeleted), 1843));
            }
        }

        /// <summary>
        /// Handles a pick in a contact autocomplete box. It follows the same placeholder,
        /// multi-select and single-select rules as the company handler.
        /// </summary>
        private async void ContactSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RadAutoCompleteBox radAutobox = (RadAutoCompleteBox)sender;
                ContactSearchTemplate contactSearchTemplate = radAutobox.DataContext as ContactSearchTemplate;
                IContactSearchObject contactSearchObject = contactSearchTemplate.ContactSearchObject;
                if (e.AddedItems != null && e.AddedItems.Count == 1)
                {
                    ICytefenContact contactSuggestion = e.AddedItems[0] as ICytefenContact;
                    if (contactSuggestion.Name == CytefenResource.NoResultsFound)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            contactSearchObject.ContactSuggestions.Clear();
                        });
                        return;
                    }
                    if (contactSuggestion != null)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            if (contactSearchObject.AllowMultiple)
                            {
                                if (!contactSearchObject.SelectedContacts.Any(u => u.Uid == contactSuggestion.Uid))
                                {
                                    contactSearchObject.SelectedContacts.Add(contactSuggestion);
                                }
                            }
                            else
                            {
                                contactSearchObject.SelectedContacts.Clear();
                                contactSearchObject.SelectedContacts.Add(contactSuggestion);
                            }
                            contactSearchObject.ContactSuggestions.Clear();
                            radAutobox.SelectedItem = null;
                        });
                    }
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails(nameof(ContactSearch_SelectionChanged), 1571));
            }
        }
        #endregion

        #region Asynch Task
        /// <summary>
        /// Wraps the case list URL in SharePoint location info and asks the matching data source
        /// for its container location. It returns that location's SiteUrl, or null when the
        /// location is not SharePoint location info.
        /// </summary>
        private async Task<string> GetSiteUrlAsync(string caseListUrl)
        {
            SharePointLocationInformation locationInformation = new SharePointLocationInformation(caseListUrl);
            var containerLocation = await _dataSourceProvider.GetDataSourceByLocationInformation(locationInformation).GetContainerLocation(locationInformation);
            return (containerLocation.LocationInformation as SharePointLocationInformation)?.SiteUrl;
        }

        /// <summary>
        /// Shows the loader, refreshes the case buckets through CaseController, and then tries to
        /// reach each bucket's case list container. If no bucket can be reached, or there are no
        /// buckets at all, it shows an error message and hides the parent window. The list from the
        /// global control is always returned.
        /// </summary>
        private async Task<ICaseBucketList> LoadCaseBucketAsync()
        {
            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath(nameof(LoadCaseBucketAsync), 142));
            ShowLoader();

            ICaseBucketList validCaseBucketList = new CaseBucketList();
            ICaseBucketList invalidCaseBucketList = new CaseBucketList();

            #region Load Case buckets
            LoggerNew.LogVerbose("[CreateCaseModal][LoadCaseBucketAsync] loading case buckets");
            // ConfigureAwait(false) lets the rest of the method run off the UI thread. That is why
            // the popups and window changes below go through Dispatcher.Invoke.
            await CaseController.LoadCaseBucketsAsync().ConfigureAwait(false);
            #endregion
           
            // The refresh fills the add-in's shared CaseBucketListObject, which is read back here
            // instead of being returned by the call.
            validCaseBucketList = Globals.ThisAddIn.TpControl.CaseBucketListObject;
            #region Determine Buckets with valid access level
            LoggerNew.LogVerbose("[CreateCaseModal][LoadCaseBucketAsync] checking access for case buckets");
            foreach (ICaseBucket caseBucket in validCaseBucketList)
            {
                try
                {
                    if (caseBucket?.CaseContainer?.Location is not null)
                    {
                        IDataSource caseListDataSource = CaseController.GetCaseListDataSource(caseBucket.CaseContainer.Location);

                        // CaseListDataSource is overwritten on each pass, so after the loop it
                        // holds the data source of the last bucket that has a location.
                        CaseListDataSource = caseListDataSource;
                        if (caseBucket?.CaseContainer is not null && caseBucket?.CaseContainer?.Location is not null && caseListDataSource is not null)
                        {
                            await CaseController.GetCaseListContainerAsync(caseBucket.CaseContainer.Location, caseListDataSource);
                        }
                        // A bucket is added to invalidCaseBucketList only when its location is set
                        // and the container lookup did not throw. An exception skips the add and
                        // is logged, and the loop goes on to the next bucket.
                        invalidCaseBucketList.Add(caseBucket);
                    }

                }
                catch (Exception e)
                {
                    LoggerNew.LogError(e, "Something went wrong in {MethodName}", LoggerNew.GetCallingMemberDetails(nameof(LoadCaseBucketAsync), 168));
                }
            }
            #endregion

            // Example: three buckets are loaded and every container lookup throws. The count is 3
            // and 0, so the user sees CasesNoAccess.
            if (validCaseBucketList.Count() > 0 && invalidCaseBucketList.Count() == 0)
            {
                HideLoader();
                Dispatcher.Invoke(()=>
                {
                    ModalPopUpHelper.ShowMessage(CytefenResource.CasesNoAccess, CytefenResource.CaseErrorPopup, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    HideParentWindow();
                });
            }
            else if (invalidCaseBucketList == null || invalidCaseBucketList.Count() == 0)
            {
                HideLoader();
                Dispatcher.Invoke(() =>
                {
                    ModalPopUpHelper.ShowMessage(CytefenResource.NoCaseBuckets,CytefenResource.CaseErrorPopup, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    HideParentWindow();
                });
            }

            LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath(nameof(LoadCaseBucketAsync), 196));

            return validCaseBucketList;
        }

        /// <summary>
        /// Collects the mail's contacts, parses its log data, and chooses the counterpart's address
        /// and name. These are passed to DefaultValuesContextFactory to build the defaults for a
        /// new case.
        /// </summary>
        private static async Task<DefaultValuesContext> GetDefaultValuesContext(MailItem mailItem)
        {
            List<Contact> contacts = await Controller.ContactsController.CreateOrGetContactsAsync(mailItem, true);
            
            // The parser receives delegates rather than values, so the user id, user name and MAPI
            // session are read when the parser asks for them.
            IEmailParser emailParser = new EmailParser(
                () => CytefenConnectContext.Instance.UserEmailId,
                () => CytefenConnectContext.Instance.CurrentUserName,
                () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);
            
            var emailData =  await emailParser.GetMailLogDataAsync(OutlookMapiWorkaroundExtensions.CreateMailItemWrapper(mailItem), 15);
            
            string emailFromDetails = string.Empty;
            string emailFromDetailsContactName = string.Empty;
            // For an outgoing mail, the counterpart is a recipient. For any other direction, it is
            // the sender.
            if (emailData.EmailData.EmailDirection == Cytefen.ServiceModel.Emails.EmailDirection.Outgoing)
            {
                if (mailItem.Recipients.Count > 0)
                {
                    foreach (Recipient recipient in mailItem.Recipients)
                    {
                        // Only To recipients are checked, in order, and the first one with a
                        // non-empty full name wins. If none has one, both strings stay empty.
                        if (recipient.Type == (int)OlMailRecipientType.olTo)
                        {
                            (string emailAddress, _, _, string fullName) = await emailParser.GetContactDetails(OutlookMapiWorkaroundExtensions.CreateAddressEntryWrapper(recipient.AddressEntry));
                            if (!string.IsNullOrEmpty(fullName))
                            {
                                emailFromDetails = emailAddress;
                                emailFromDetailsContactName = fullName;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                (string emailAddress, _, _, string fullName) = await emailParser.GetContactDetails(OutlookMapiWorkaroundExtensions.CreateAddressEntryWrapper(mailItem.Sender));
                // For incoming mail the sender's details are used as returned, even when the full
                // name is empty.
                emailFromDetailsContactName = fullName;
                emailFromDetails = emailAddress;
            }
            DefaultValuesContext defaultValuesContext = DefaultValuesContextFactory.Create(contacts, emailData, emailFromDetails, emailFromDetailsContactName);
            return defaultValuesContext;
        }
        #endregion
    }
}
