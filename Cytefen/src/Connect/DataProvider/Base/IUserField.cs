/*
 * A field holding users, plus flags and numbers that shape how they are picked.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.DataProvider.Base
{
    public interface IUserField : IField
    {
        List<IUser> Users { get; set; }
        bool AllowMultiple { get; set; }
        int UserSelectionScope { get; set; }
        int UserSelectionMode { get; set; }
    }
}
