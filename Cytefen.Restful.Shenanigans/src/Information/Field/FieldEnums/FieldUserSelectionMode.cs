/*
 * User picker modes, implicitly numbered PeopleOnly 0 and PeopleAndGroups 1.
 */
namespace Cytefen.Restful.Shenanigans.Information.Field.FieldEnums;

internal enum FieldUserSelectionMode
{
    PeopleOnly,
    PeopleAndGroups
}
