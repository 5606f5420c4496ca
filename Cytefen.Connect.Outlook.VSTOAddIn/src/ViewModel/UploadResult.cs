namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    using Cytefen.Connect.DataProvider.Base;

    /// <summary>
    /// Contains information about the result of the upload logging process 
    /// </summary>
    public class UploadResult
    {
        /// <summary>
        /// Gets or sets the upload status.
        /// </summary>
        /// <value>
        /// The upload status.
        /// </value>
        public IUploadStatus UploadStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the email was log checked with analytics.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [analytics reported ok]; otherwise, <c>false</c>.
        /// </value>
        public bool AnalyticsReportedOk { get; set; }
    }
}
