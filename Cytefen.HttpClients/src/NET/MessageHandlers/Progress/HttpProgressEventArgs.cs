/*
 * Carries upload progress. The percentage goes to the base ProgressChangedEventArgs with no user
 * state, beside the bytes sent so far and the total size.
 */
using System.ComponentModel;

namespace Cytefen.HttpClients.NET.MessageHandlers.Progress
{
    /// <summary>
    /// Progress of sending a request body.
    /// </summary>
    public class HttpProgressEventArgs : ProgressChangedEventArgs
    {
        public HttpProgressEventArgs(int progressPercentage, long bytesTransferred, long? totalBytes)
            : base(progressPercentage, null)
        {
            BytesTransferred = bytesTransferred;
            TotalBytes = totalBytes;
        }

        public long BytesTransferred { get; }

        /// <summary>
        /// Nullable, though ProgressReportingContent always supplies it.
        /// </summary>
        public long? TotalBytes { get; }
    }
}
