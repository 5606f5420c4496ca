/*
 * Decides whether a URL points at the OneDrive host by comparing lowercased authorities. The
 * OneDrive URL is fetched from OneDriveController once and cached in static fields.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Connect.Common;

namespace Cytefen.Connect.Controllers.UtilityFunctions
{
    public static class OneDriveUrlVerifier
    {
        private static string _oneDriveUrl;

        private static string _oneDriveUriAuthority;

        public static async Task<bool> IsOneDriveUrl(string locationUrl)
        {
            bool isValidUri = Uri.TryCreate(locationUrl, UriKind.Absolute, out Uri uri);
            if (!isValidUri)
            {
                return isValidUri;
            }

            string locationAuthority = uri.Authority.ToLower();

            // The fetched URL is kept once it is non-empty, even if it does not parse; in that
            // case _oneDriveUriAuthority stays null and later calls return false. The authority
            // includes any non-default port.
            if (string.IsNullOrEmpty(_oneDriveUrl))
            {
                _oneDriveUrl = await OneDriveController.Instance.GetOneDriveUrlAsync();

                isValidUri = Uri.TryCreate(_oneDriveUrl, UriKind.Absolute, out Uri uriOneDrive);
                if (!isValidUri)
                {
                    return isValidUri;
                }

                _oneDriveUriAuthority = uriOneDrive.Authority.ToLower();
            }
            return locationAuthority.Equals(_oneDriveUriAuthority);
        }
    }
}
