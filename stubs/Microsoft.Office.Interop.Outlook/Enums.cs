// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// the enumerations and values they name, with the interop library's numbers.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderDrafts = 16,
    }

    public enum OlMailRecipientType
    {
        olOriginator = 0,
        olTo = 1,
        olCC = 2,
        olBCC = 3,
    }

    public enum OlSaveAsType
    {
        olMSG = 3,
        olMSGUnicode = 9,
    }

    public enum OlAttachmentType
    {
        olByValue = 1,
        olByReference = 4,
        olEmbeddeditem = 5,
        olOLE = 6,
    }

    public enum OlSelectionContents
    {
        olConversationHeaders = 1,
    }

    public enum OlUserPropertyType
    {
        olText = 1,
    }
}
