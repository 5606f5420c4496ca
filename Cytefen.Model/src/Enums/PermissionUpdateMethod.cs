/*
 * Three values: Append is 0 and the default, and RestoreInheritance is 2.
 */
namespace Cytefen.Model.Enums
{
    public enum PermissionUpdateMethod
    {
        Append,
        ClearAndAdd,
        RestoreInheritance,
    }
}
