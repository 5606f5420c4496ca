/*
 * Static helpers for the controllers. They format a numeric client id into a prefixed code, build
 * a UserDetail from the signed-in user's email held in the connect context, map a file extension
 * to an icon resource key, and fetch the tenant URL from the shared HTTP clients provider.
 */
using Cytefen.Connect.Context;
using Cytefen.Connect.ViewModel.Model;
using System;
using System.Web;
using Cytefen.Connect.LoggerHelp;
using Cytefen.UrlUtilities;
using Cytefen.Connect.Controllers.Authentication;
using System.Threading.Tasks;

namespace Cytefen.Connect.Controllers.Utility
{
    /// <summary>
    /// Utility functions class
    /// </summary>
    public static class UtilityFunctions
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Zero or negative ids give an empty string. Other ids are zero-padded to seven digits and
        /// prefixed with "I": 42 gives "I0000042". Longer ids are not cut, so 12345678 gives
        /// "I12345678".
        /// </summary>
        internal static string GetClientId(int clientId)
        {
            Logger.LogVerbose("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath(nameof(GetClientId)));
            string customerClientId = string.Empty;
            Logger.LogVerbose($"[{nameof(GetClientId)}] formatting client id for ClientId- {{ClientId}}", clientId);
            if (clientId <= 0)
            {
                return customerClientId;
            }
            var formatLength = 7;
            var formattedClientId = clientId.ToString().PadLeft(formatLength, '0');
            customerClientId = "I" + formattedClientId;

            Logger.LogVerbose("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath(nameof(GetClientId)));
            return customerClientId;
        }

        /// <summary>
        /// Get userdetail info
        /// </summary>
        /// <param name="currentUserEMail"></param>
        /// <returns></returns>
        public static UserDetail GetUserDetails(string currentUserEMail)
        {
            Logger.LogVerbose("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath(nameof(GetUserDetails)));
            // The argument is always overwritten by the context's email, so the value passed in
            // has no effect.
            currentUserEMail = CytefenConnectContext.Instance.UserEmailId;
            Logger.LogVerbose($"[{nameof(GetUserDetails)}] creating user detail object for email id {{EmailId}}", currentUserEMail);
            UserDetail userDetail = new UserDetail();
            if (!string.IsNullOrEmpty(currentUserEMail))
            {
                var parts = currentUserEMail.Split('@')[1].Split('.');
                userDetail.ClientId = parts[0].Trim();
                userDetail.UserId = currentUserEMail.Trim();
                // Any non-empty email marks the user as admin. An empty one returns a UserDetail
                // with default values.
                userDetail.IsAdmin = true;
            }
            Logger.LogVerbose("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath(nameof(GetUserDetails)));
            return userDetail;
        }

        /// <summary>
        /// Return the image icon for the file
        /// </summary>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static string GetIconImageSourceForFile(string fileType)
        {
            Logger.LogVerbose("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath(nameof(GetIconImageSourceForFile)));
            // Unlisted extensions keep this default key.
            string fileTypeImage = "Image-File";
            Logger.LogVerbose($"[{nameof(GetIconImageSourceForFile)}] Icon file type {{FileType}}", fileType);
            // Matching ignores case through ToLower. A null fileType throws here.
            switch (fileType.ToLower())
            {
                case "eml":
                case "msg":
                    fileTypeImage = "Image-Mail";
                    break;

                case "doc":
                case "docx":
                    fileTypeImage = "Image-Doc";
                    break;

                case "xlsx":
                    fileTypeImage = "Image-Xls";
                    break;

                case "csv":
                    fileTypeImage = "Image-Xls";
                    break;

                case "pptx":
                case "ppt":
                    fileTypeImage = "Image-Ppt";
                    break;

                case "zip":
                    fileTypeImage = "Image-Zip";
                    break;

                case "pdf":
                    fileTypeImage = "Image-Pdf";
                    break;

                case "folder":
                    fileTypeImage = "Svg-Folder";
                    break;

                case "txt":
                    fileTypeImage = "Image-Txt";
                    break;

                case "jpg":
                case "jpeg":
                case "png":
                case "jfif":
                case "gif":
                    fileTypeImage = "Image-Default";
                    break;

                default:
                    break;
            }
            Logger.LogVerbose("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath(nameof(GetIconImageSourceForFile)));
            return fileTypeImage;
        }

        public static async Task<string> GetTenantUrl()
        {
            Logger.LogVerbose("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath(nameof(GetTenantUrl)));
            CytefenConnectHttpClientsProvider cytefenConnectHttpClientsProvider = CytefenConnectHttpClientsProvider.Instance;
            Logger.LogVerbose("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath(nameof(GetTenantUrl)));
            // The exit message is logged before the provider call runs. The awaited tenant URL is
            // returned unchanged.
            return await cytefenConnectHttpClientsProvider.GetTenantUrl();
        }
    }
}
