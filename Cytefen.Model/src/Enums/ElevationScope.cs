/*
 * Declares two values: User is 0, the default, and App is 1.
 */
namespace Cytefen.Model.Enums
{
    public enum ElevationScope
    {
        User,
        App
    }
}
