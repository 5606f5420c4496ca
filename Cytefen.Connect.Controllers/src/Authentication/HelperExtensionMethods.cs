/*
 * Creates the MSAL cache helper that persists tokens in the file at the given path, for
 * registration on client token caches.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;

//https://github.com/microsoftgraph/microsoft-authentication-library-for-dotnet/wiki/Token-cache-serialization#example-using-msalcachehelper-with-custom-serialization
//https://github.com/microsoftgraph/msgraph-sdk-dotnet/blob/dev/docs/deep-dive/authentication.md
namespace Cytefen.Connect.Controllers.Authentication
{
    public static class HelperExtensionMethods
    {
        public static MsalCacheHelper CreateMsalCacheHelper(string cacheFilePath)
        {
            // The storage builder takes the folder and the name separately. A bare file name gives
            // an empty folder.
            var cacheFileFolder = Path.GetDirectoryName(cacheFilePath);
            var cacheFileName = Path.GetFileName(cacheFilePath);
            // Windows keeps its protected store; a platform without a keyring keeps the file unprotected.
            var storageCreationProperties = new StorageCreationPropertiesBuilder(cacheFileName, cacheFileFolder)
                .WithLinuxUnprotectedFile()
                .Build();

            // The async factory is blocked on through Result, so failures surface wrapped in an
            // AggregateException.
            var cacheHelper = Task.Run(() => MsalCacheHelper.CreateAsync(storageCreationProperties)).Result;

            return cacheHelper;
        }
    }
}
