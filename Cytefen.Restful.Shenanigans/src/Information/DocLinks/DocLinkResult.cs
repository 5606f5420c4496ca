using System;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;

namespace Cytefen.Restful.Shenanigans.Information.DocLinks
{
    /// <summary>
    /// <see cref="DocLinkResult"/>
    /// </summary>
    public class DocLinkResult
    {
        /// <summary>
        /// <see cref="DocLinkResult"/>
        /// </summary>
        public DocLinkResult(SetMetadataResult updatedTargetDocLinkItemResult)
        {
            // Success, Exception and ErrorMessage are copied from the update result, so a failed
            // update still gives a result without an exception here.
            UpdatedTargetDocLinkItemResult = updatedTargetDocLinkItemResult;

            Exception = updatedTargetDocLinkItemResult.Exception;
            ErrorMessage = updatedTargetDocLinkItemResult.ErrorMessage;
            Success = updatedTargetDocLinkItemResult.Success;
        }

        /// <summary>
        /// <see cref="DocLinkResult"/>
        /// </summary>
        public DocLinkResult(Exception ex)
        {
            // Success stays false and UpdatedTargetDocLinkItemResult stays null on this path; ex
            // must not be null, since its Message is read.
            Exception = ex;
            ErrorMessage = ex.Message;
        }

        /// <summary>
        /// The result of updating the item in sharepoint
        /// </summary>
        public SetMetadataResult UpdatedTargetDocLinkItemResult { get; }

        /// <summary>
        /// Whether the operation succeeded
        /// </summary>
        public bool Success { get; }
        
        /// <summary>
        /// The exception that might have been thrown if Success = <see langword="false"/>
        /// </summary>
        public Exception Exception { get; }
        
        /// <summary>
        /// The intended error message if there was an exception
        /// </summary>
        public string ErrorMessage { get; }
    }
}
