/*
 * Four values numbered 0 to 3; Update is 0 and the default.
 */
namespace Cytefen.Model.Enums
{
    public enum ListItemUpdateActions
    {
        Update,
        Add,
        ClearAndAdd,
        AddWhenEmpty
    }
}
