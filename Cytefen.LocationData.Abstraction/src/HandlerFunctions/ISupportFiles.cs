namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// Listed in SupportedFunctions by handlers whose items can be files.
    /// </summary>
    public interface ISupportFiles
    {
    }
}
