/*
 * A settings entry for company links, combining the link list, a new-link object, and handlers for
 * creating and deleting links and closing the popup.
 */
using System.Windows;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinks
{
    public interface ICompanyLinksSettingsObject : ISettingsObject, ISettingsGroup
    {
        ICompanyLinkList CompanyLinks { get; set; }
        INewCompanyLink NewCompanyLink { get; set; }
        RoutedEventHandler CreateCompanyLink { get; set; }
        RoutedEventHandler DeleteCompanyLink { get; set; }
        RoutedEventHandler CloseCompanyLinkPopup { get; set; }
    }
}
