namespace Cytefen.Connect.WpfControls.Common
{
    /// <summary>
    /// One choice of a lookup field.
    /// </summary>
    public interface IChoiceObject
    {
        string Id { get; }

        string DisplayName { get; }

        bool IsSelected { get; set; }
    }
}
