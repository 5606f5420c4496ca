/*
 * A selectable option whose id and display name are read-only.
 */
namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    public interface IChoice
    {
        string Id { get; }
        string DisplayName { get; }
        bool IsSelected { get; set; }
    }
}
