namespace Cytefen.Restful.Shenanigans.Information.Web
{
    /// <summary>
    /// An <see cref="IWebPropertiesReader"/> that keeps the property bags it has read.
    /// </summary>
    public interface ICachedWebPropertiesReader : IWebPropertiesReader
    {
    }
}
