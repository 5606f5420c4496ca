/*
 * Reports a missing list item attachment through this namespace's own file-not-found type, with
 * list, item id and attachment name joined as its FileUrl.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    public class AttachmentNotFoundException: FileNotFoundException
    {
        public AttachmentNotFoundException(string listUrl, int itemId, string attachmentName, string message = null, Exception innerException = null)
            : base($"List: {listUrl}, Item: {itemId}, Attachment: {attachmentName}", message, innerException)
        {

        }
    }
}
