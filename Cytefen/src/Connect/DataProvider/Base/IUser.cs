/*
 * Describes a resolved user: numeric ID, names, email and an untyped raw item.
 */
using System;

namespace Cytefen.Connect.DataProvider.Base
{
    public interface IUser
    {
        int Id { get; set; }

        string Name { get; set; }

        string LoginName { get; set; }

        string Email { get; set; }

        Object UserItem { get; set; }
    }
}
