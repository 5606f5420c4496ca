using System;

namespace Cytefen.Connect.ViewModel.Model
{
    /// <summary>
    /// A logged file as the contacts API stores it against a contact, a company or the search
    /// index: the file, its mail's conversation and direction, and who it concerns.
    /// </summary>
    public abstract class LoggedDocument
    {
        /// <summary>
        /// Formatted customer id.
        /// </summary>
        public string ClientId { get; set; }

        public string PartitionKey { get; set; }

        public string RowKey { get; set; }

        public string DocumentUrl { get; set; }

        public string DocumentName { get; set; }

        /// <summary>
        /// File extension.
        /// </summary>
        public string DocumentType { get; set; }

        /// <summary>
        /// Incoming or outgoing mail.
        /// </summary>
        public string DocumentDirection { get; set; }

        public string ConversationId { get; set; }

        public bool HasAttachment { get; set; }

        public DateTime SentReceivedDate { get; set; }

        public string ContactName { get; set; }

        public string CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string WebUrl { get; set; }

        public string FolderUrl { get; set; }

        public string FileItemGuid { get; set; }
    }

    /// <summary>
    /// Kept under the contact (partition key = contact id).
    /// </summary>
    public class ContactDocument : LoggedDocument
    {
    }

    /// <summary>
    /// Kept under the contact's company (partition key = company id).
    /// </summary>
    public class CompanyDocument : LoggedDocument
    {
        public string ContactId { get; set; }
    }

    /// <summary>
    /// Search entry of a file (partition key = the file's URL).
    /// </summary>
    public class SearchDocument : LoggedDocument
    {
        public string ContactId { get; set; }
    }
}
