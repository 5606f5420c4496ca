using Cytefen.SharePoint.Abstractions.Services.Properties;

namespace Cytefen.Restful.Shenanigans.Information.Web
{
    /// <summary>
    /// Reads the property bag of the web that holds a path.
    /// </summary>
    public interface IWebPropertiesReader : IPropertiesReader
    {
    }
}
