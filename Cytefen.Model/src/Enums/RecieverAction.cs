/*
 * Three values: Add is 0 and the default, and RemoveAndAdd is 2.
 */
namespace Cytefen.Model.Enums
{
    public enum RecieverAction
    {
        Add,
        Remove,
        RemoveAndAdd
    }
}
