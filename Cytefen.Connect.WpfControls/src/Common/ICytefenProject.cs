namespace Cytefen.Connect.WpfControls.Common
{
    /// <summary>
    /// A project offered or chosen in a project search field.
    /// </summary>
    public interface ICytefenProject
    {
        int Id { get; set; }

        string Name { get; set; }
    }
}
