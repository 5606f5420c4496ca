/*
 * Type attribute value that LocationBuilderFactory maps to SharePointLocationBuilder.
 */
namespace Cytefen.Connect.Controllers.DataSource.LocationBuilder
{
    public class BuilderTypes
    {
        public const string SharePoint = "SharePoint";
    }
}
