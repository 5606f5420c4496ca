/*
 * Values 0 to 2, so an integer code casts straight across; None is 0.
 */
namespace Cytefen.Model.Enums
{
    public enum RelationshipDeleteBehaviorType
    {
        None,
        Cascade,
        Restrict,
    }
}
