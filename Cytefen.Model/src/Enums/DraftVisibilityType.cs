/*
 * Declares three values, Reader, Author and Approver, numbered 0, 1 and 2.
 */
namespace Cytefen.Model.Enums
{
    public enum DraftVisibilityType
    {
        Reader,
        Author,
        Approver,
    }
}
