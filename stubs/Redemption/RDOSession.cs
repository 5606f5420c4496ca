// Stand-in for Redemption (namespace Redemption), written from this project's callers:
// the session, opened on the Outlook stand-in's MAPI session that MAPIOBJECT hands over.
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
    public static class RedemptionLoader
    {
        public static RDOSession new_RDOSession() => new RDOSessionClass();
    }

    public interface IRDOSession
    {
        /// <summary>The MAPI session to work on: Outlook's NameSpace.MAPIOBJECT.</summary>
        object MAPIOBJECT { get; set; }

        /// <summary>Opens the message anew each call; changes reach the store on Save. Unknown IDs throw.</summary>
        RDOMail GetMessageFromID(string EntryID, object EntryIDStore = null, object Flags = null);

        RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType);
    }

    public interface RDOSession : IRDOSession
    {
    }

    internal class RDOSessionClass : RDOSession
    {
        public object MAPIOBJECT { get; set; }

        public RDOMail GetMessageFromID(string EntryID, object EntryIDStore = null, object Flags = null)
        {
            if (!(Store.GetItemFromID(EntryID) is MailItemClass mail))
            {
                throw new COMException($"Entry ID '{EntryID}' is not a message.");
            }

            return new RDOMailClass(mail);
        }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType) =>
            new RDOFolderClass((FolderClass)Store.GetDefaultFolder((OlDefaultFolders)(int)FolderType));

        private NameSpaceClass Store =>
            MAPIOBJECT as NameSpaceClass ?? throw new COMException("The session is not logged on: set MAPIOBJECT first.");
    }
}
