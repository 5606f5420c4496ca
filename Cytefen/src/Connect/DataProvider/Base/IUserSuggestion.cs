/*
 * One people-search result: names, email and an untyped raw item.
 */
using System;

namespace Cytefen.Connect.DataProvider.Base
{
    public interface IUserSuggestion
    {
        string Name { get; set; }
        string LoginName { get; set; }
        string Email { get; set; }
        Object UserItem { get; set; }
    }
}
