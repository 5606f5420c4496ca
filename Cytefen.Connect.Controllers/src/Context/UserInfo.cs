namespace Cytefen.Connect.Context
{
    /// <summary>
    /// Entry ids of the Outlook folders a logged mail is moved to: the primary "send to" folder
    /// and the default archive folder.
    /// </summary>
    public class UserInfo
    {
        public string PrimarySendToFolderId { get; set; }

        public string DefaultArchiveFolderId { get; set; }
    }
}
