/*
 * Holds string names that identify location builder types.
 */
namespace Cytefen.Connect.Explorer.DataSource.LocationBuilder
{
    internal class BuilderTypes
    {
        public const string SharePoint = "SharePoint";
    }
}
