/*
 * Models a folder in a tree of items, holding plain child items, child folders and its own lists
 * of reader and contributor user names. The two recursive getters walk SpFolderItems depth first
 * and join the names from this folder and every nested folder, keeping duplicates, while
 * NeedsUniqueRights looks only at this folder's own lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cytefen.Model.SharePoint
{
    public class ISPFolderItem : ISPItem
    {
        /// <summary>
        /// These lists are readonly and exposed by reference, so callers fill them through
        /// ReaderUsers and ContributeUsers but can never swap in another list.
        /// </summary>
        readonly List<string> _readerUsers = new List<string>();
        readonly List<string> _contributeUsers = new List<string>();

        public ISPFolderItem()
        {
            Properties = new Dictionary<string, object>();
            SpItems = new List<ISPItem>();
            SpFolderItems = new List<ISPItem>();

        }


        public List<ISPItem> SpItems { get; set; }
        public List<ISPItem> SpFolderItems { get; set; }

        public List<string> ReaderUsers => _readerUsers;

        public List<string> ContributeUsers => _contributeUsers;

        public List<string> getContributeUsersFromThisAndAllChildren()
        {
            var users = new List<string>();
            users.AddRange(_contributeUsers);

            // Entries that are not folders, and everything in SpItems, are skipped. Example: own
            // "a" plus one child folder holding "a" and "b" gives "a", "a", "b".
            foreach (var itm in SpFolderItems.Where(itm => itm is ISPFolderItem).Cast<ISPFolderItem>())
            {
                users.AddRange(itm.getContributeUsersFromThisAndAllChildren());
            }

            return users;
        }

        public List<string> getReadUsersFromThisAndAllChildren()
        {
            var users = new List<string>();
            users.AddRange(_readerUsers);

            foreach (var itm in SpFolderItems.Where(itm => itm is ISPFolderItem).Cast<ISPFolderItem>())
            {
                users.AddRange(itm.getReadUsersFromThisAndAllChildren());
            }

            return users;
        }


        /// <summary>
        /// Returns true as soon as either of this folder's own lists holds a name.
        /// </summary>
        public bool NeedsUniqueRights()
        {
            if (_readerUsers.Count > 0 || _contributeUsers.Count > 0)
                return true;

            else
                return false;
        }
    }
}
