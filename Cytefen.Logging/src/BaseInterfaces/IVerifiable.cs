namespace Cytefen.Logging.BaseInterfaces
{
    /// <summary>
    /// A logged item that can be checked against the location it points to.
    /// </summary>
    public interface IVerifiable
    {
        string GetUrl();
    }
}
