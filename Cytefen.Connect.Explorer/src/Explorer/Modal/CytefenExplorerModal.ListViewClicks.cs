/*
 * Opens a storage location when the user releases the left mouse button over an entry in either
 * the company links list or the personal links list. Each handler reads the runtime type name of
 * the element actually hit and takes that element's DataContext as a link item. It copies the
 * link's fields into a new Favorite and awaits OpenContainer with the link's LocationUrl value.
 * Afterwards it shows the search result grid, collapses the open-folder panel and calls
 * HideLoader, while exceptions are logged through _loggerOld instead of being rethrown.
 */
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.Controllers.DataSource.LocationResolvers;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Settings;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.LocationData.Abstraction;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.VisualStudio.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.Explorer.Modal;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources;
using System.Diagnostics.Eventing.Reader;

namespace Cytefen.Connect.Explorer.Modal
{
  /// <summary>
  /// Interaction logic for CytefenExplorerModal.xaml
  /// </summary>
  public partial class CytefenExplorerModal : UserControl
  {

    /// <summary>
    /// Runs on every left-button release in the company links list. The async void handler returns
    /// to WPF at the first await, so the rest runs later on the UI thread. An exception from
    /// OpenContainer or from a null Location is caught and logged in this method.
    /// </summary>
    private async void SearchExplorerListView_PreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
    {
      try
      {
      // Dispatches on the short type name of the visual element under the pointer, not on the list
      // item. A click on an element type not listed here, or on a subclass whose Name differs,
      // falls to default and opens nothing, yet the code after the try still switches panels and
      // hides the loader.
      switch (e.OriginalSource.GetType().Name)
      {
        case "TextBlock":
          // The as-cast combined with the pattern skips elements whose DataContext is not an
          // ICompanyLink, so no Favorite is built for them.
          if ((((System.Windows.Controls.TextBlock)e.OriginalSource).DataContext as ICompanyLink) is ICompanyLink textblockclick)
          {
            // The sixth constructor argument is null in every branch; the other values come
            // straight from the clicked link.
            var favorite = new Favorite(textblockclick.Title, textblockclick.Icon, textblockclick.Location, textblockclick.Settings, textblockclick.Type, null, textblockclick.ShowSitesType);
            // When Location has no LocationUrl element, the ?. operator passes null as the URL to
            // OpenContainer rather than throwing here.
            await OpenContainer(textblockclick.Location.Element("LocationUrl")?.Value, textblockclick.Title, favorite);
          }
          break;
        case "Grid":
          if ((((System.Windows.Controls.Grid)e.OriginalSource).DataContext as ICompanyLink) is ICompanyLink gridclick)
          {
            var favorite = new Favorite(gridclick.Title, gridclick.Icon, gridclick.Location, gridclick.Settings, gridclick.Type, null, gridclick.ShowSitesType);
            await OpenContainer(gridclick.Location.Element("LocationUrl")?.Value, gridclick.Title, favorite);
          }
          break;
        case "Path":
          if ((((System.Windows.Shapes.Path)e.OriginalSource).DataContext as ICompanyLink) is ICompanyLink pathclick)
          {
            var favorite = new Favorite(pathclick.Title, pathclick.Icon, pathclick.Location, pathclick.Settings, pathclick.Type, null, pathclick.ShowSitesType);
            await OpenContainer(pathclick.Location.Element("LocationUrl")?.Value, pathclick.Title, favorite);
          }
          break;
        case "Border":
          if ((((System.Windows.Controls.Border)e.OriginalSource).DataContext as ICompanyLink) is ICompanyLink Borderclick)
          {
            var favorite = new Favorite(Borderclick.Title, Borderclick.Icon, Borderclick.Location, Borderclick.Settings, Borderclick.Type, null, Borderclick.ShowSitesType);
            await OpenContainer(Borderclick.Location.Element("LocationUrl")?.Value, Borderclick.Title, favorite);
          }
            break;
        case "Image":
          if ((((Image)e.OriginalSource).DataContext as ICompanyLink) is ICompanyLink companystyleitem)
          {
            var favorite = new Favorite(companystyleitem.Title, companystyleitem.Icon, companystyleitem.Location, companystyleitem.Settings, companystyleitem.Type,null , companystyleitem.ShowSitesType);
            await OpenContainer(companystyleitem.Location.Element("LocationUrl")?.Value, companystyleitem.Title, favorite);
          }
          break;
        default:
          break;
      }
      }
      catch (Exception ex)
      {
        // ex.ToString() records the exception type, message, stack trace and any inner exceptions
        // in one entry.
        _loggerOld.LogError(ex.ToString());
      }

      // Sits after the try/catch, so the panel switch runs whether OpenContainer succeeded, threw
      // a caught exception, or no case matched.
      grdSearchExplorerResult.Visibility = Visibility.Visible;
      openFolderPart.Visibility = Visibility.Collapsed;
      // Removes the loading indicator. An exception from OpenContainer is logged above, so this
      // line is still reached.
      HideLoader();
    }

    /// <summary>
    /// Same lookup as the company links handler, but for IMyLink items and written as an if/else
    /// chain where only the first matching element type is handled. Unlike that handler, the panel
    /// switch sits inside the try and HideLoader sits in finally.
    /// </summary>
    private async void MyLinksListView_PreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
    {
      try
      {
        // The type name is tested before the cast, and && short-circuits, so the cast only runs on
        // an element of that name. If the name matches but the DataContext is not an IMyLink, the
        // remaining branches test other names, so nothing opens.
        if (e.OriginalSource.GetType().Name == "TextBlock" && (((System.Windows.Controls.TextBlock)e.OriginalSource).DataContext as IMyLink) is IMyLink textblockclick)
        {
          var favorite = new Favorite(textblockclick.Title, textblockclick.Icon, textblockclick.Location, textblockclick.Settings, textblockclick.Type, null, textblockclick.ShowSitesType);
          await OpenContainer(textblockclick.Location.Element("LocationUrl")?.Value, textblockclick.Title, favorite);
        }
        else if (e.OriginalSource.GetType().Name == "Grid" && (((System.Windows.Controls.Grid)e.OriginalSource).DataContext as IMyLink) is IMyLink gridclick)
        {
          var favorite = new Favorite(gridclick.Title, gridclick.Icon, gridclick.Location, gridclick.Settings, gridclick.Type, null, gridclick.ShowSitesType);
          await OpenContainer(gridclick.Location.Element("LocationUrl")?.Value, gridclick.Title, favorite);
        }
        else if (e.OriginalSource.GetType().Name == "Path" && (((System.Windows.Shapes.Path)e.OriginalSource).DataContext as IMyLink) is IMyLink pathclick)
        {
          var favorite = new Favorite(pathclick.Title, pathclick.Icon, pathclick.Location, pathclick.Settings, pathclick.Type, null, pathclick.ShowSitesType);
          await OpenContainer(pathclick.Location.Element("LocationUrl")?.Value, pathclick.Title, favorite);
        }
        
        else if (e.OriginalSource.GetType().Name == "Border" && (((System.Windows.Controls.Border)e.OriginalSource).DataContext as IMyLink) is IMyLink Borderclick)
        {
          var favorite = new Favorite(Borderclick.Title, Borderclick.Icon, Borderclick.Location, Borderclick.Settings, Borderclick.Type,null , Borderclick.ShowSitesType);
          await OpenContainer(Borderclick.Location.Element("LocationUrl")?.Value, Borderclick.Title, favorite);
        }
        else if (e.OriginalSource.GetType().Name == "Image" && (((System.Windows.Controls.Image)e.OriginalSource).DataContext as IMyLink) is IMyLink companystyleitem)
        {
          var favorite = new Favorite(companystyleitem.Title, companystyleitem.Icon, companystyleitem.Location, companystyleitem.Settings, companystyleitem.Type, null, companystyleitem.ShowSitesType);
          await OpenContainer(companystyleitem.Location.Element("LocationUrl")?.Value, companystyleitem.Title, favorite);
        }

        // Inside the try, so an exception from OpenContainer skips these two assignments and
        // leaves the panels as they were. A click that matches no branch still reaches them.
        grdSearchExplorerResult.Visibility = Visibility.Visible;
        openFolderPart.Visibility = Visibility.Collapsed;
      }
      catch (Exception ex)
      {
        _loggerOld.LogError(ex.ToString());
      }
      finally
      {
        // finally runs after success, after a logged exception and after no branch matched, so the
        // loader is removed in each of these cases.
        this.HideLoader();
      }
    }
  }
}
