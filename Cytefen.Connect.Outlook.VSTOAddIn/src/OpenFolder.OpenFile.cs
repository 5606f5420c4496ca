using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class OpenFolder
    {
        /// <summary>
        /// Opens a file of the grid by its URL, with the program its file association names or
        /// else the default one (as CytefenExplorerModal.OpenFileDefault does).
        /// </summary>
        private void OpenFileDefault(IFieldValuesItem fieldValuesItem)
        {
            var locationInformation = fieldValuesItem is ISearchItem searchItem
                ? searchItem.LocationInformation
                : ((IHandlerItem)fieldValuesItem).LocationInformation;
            FileOpeningHelper.OpenFile(Globals.ThisAddIn.FileAssociations, ((SharePointLocationInformation)locationInformation).LocationUrl);
        }

        /// <summary>
        /// Saves the company's row of the favourite's list again, so that the list's item event
        /// receiver creates the company folder; the caller then waits for its URL. Returns the row
        /// (as CytefenExplorerModal.TriggerCompanyEventReceiverToCreateFolder does).
        /// </summary>
        private async Task<IHandlerItem> TriggerCompanyEventReceiverToCreateFolder(Favorite favorite, int rowId)
        {
            var listLocation = new SharePointLocationInformation(favorite.Location.Element("LocationUrl")?.Value);
            var container = await GetContainerByLocationInformationAsync(listLocation);
            var fields = await container.GetLocationHandlerFields();
            var result = await container.QueryPaged(new LocationDataQuery(new FieldFilterCriteria(fields["ID"], FilterOperator.Eq, rowId)));
            var companyItem = result.Items.First();
            await companyItem.SaveHandlerItem();
            return companyItem;
        }
    }
}
