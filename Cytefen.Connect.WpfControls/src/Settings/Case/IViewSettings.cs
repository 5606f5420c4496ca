/*
 * A default view name plus the fields that view hides.
 */
namespace Cytefen.Connect.WpfControls.Settings.Case
{
    public interface IViewSettings
{
    IHideFields HideFields { get; set; }
    string DefaultView { get; set; }
}
}
