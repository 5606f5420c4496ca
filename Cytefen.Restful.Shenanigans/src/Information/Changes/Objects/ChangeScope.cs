/*
 * Four change query scopes, implicitly numbered 0 to 3 from DataBase to List.
 */
namespace Cytefen.Restful.Shenanigans.Information.Changes.Objects;

internal enum ChangeScope
{
    DataBase,
    Site,
    Web,
    List
}
