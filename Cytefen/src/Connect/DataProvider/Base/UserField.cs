/*
 * Field subclass holding selected users and the selection settings from IUserField.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.DataProvider.Base
{
    public class UserField : Field, IUserField
    {
        public List<IUser> Users { get; set; }
        public bool AllowMultiple { get; set; }
        public int UserSelectionScope { get; set; }
        public int UserSelectionMode { get; set; }
    }
}
