/*
 * Contract for the storage back end: raw REST reads, rebuilding locations after a file rename, and
 * searching for or resolving users by web URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cytefen.Connect.DataProvider.Base
{
    public interface IDataProvider
    {
        Task<string> GetresultsFromSharepointAsync(string restUrl, string tenantUrl);

        Task<IUploadStatus> GetLocationsAfterRenameFile(string rootUrl, string oldFileNameWithPath, string newFileNameWithPath);

        Task<List<IUserSuggestion>> SearchUsers(string webUrl, string searchText, int principalType = 13, int userSelectionScopeId = 0);

        Task<IUser> GetUserByLoginName(string webUrl, string loginName);
    }
}
