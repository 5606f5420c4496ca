namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// Kind of a quick-access entry: a location root or a pinned folder.
    /// </summary>
    public enum LocationsType
    {
        Location,
        Pinned
    }
}
