/*
 * Records the outcome of adding an attachment. The exception constructor sets Success false and
 * copies the message, while the attachment constructor requires a non-null attachment and sets
 * Success true. Properties for the other outcome stay null.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Attachment.Objects
{
    public class AddAttachmentResult : IFailableResult
    {
        public AddAttachmentResult( Exception exception )
        {
            Success = false;
            Exception = exception;
            ErrorMessage = exception?.Message;
        }

        public AddAttachmentResult( [NotNull] Attachment attachment )
        {
            Attachment = attachment ?? throw new ArgumentNullException( nameof(attachment) );
            Success = true;
        }

        public bool Success { get; }
        public string ErrorMessage { get; }

        public Exception Exception { get; }

        [CanBeNull]
        public Attachment Attachment { get; }
    }
}
