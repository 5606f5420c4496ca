/*
 * Builds one JSON body from the user detail and the two ratings and texts. It posts the body to
 * the settings API's SaveFeedback route for the connected company and reduces the reply to a
 * yes/no result.
 */
using System.Threading.Tasks;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel.Model;
using Newtonsoft.Json;

namespace Cytefen.Connect.Controllers
{
    /// <summary>
    /// Sends the user's product and support ratings and comments from the settings pane to the
    /// settings API.
    /// </summary>
    public static class FeedbackController
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Returns whether the API accepted the feedback.
        /// </summary>
        public static async Task<bool> SubmitFeedbackValueAsync(UserDetail userDetail, int productRating, int supportRating, string suggestions, string comments)
        {
            // userDetail may be null; the null-conditional then logs and sends ClientId and UserId
            // as null instead of throwing.
            Logger.LogVerbose("[FeedbackController][SubmitFeedbackValueAsync] sending feedback for {UserId}", userDetail?.UserId);

            var bodyContent = JsonConvert.SerializeObject(new
            {
                userDetail?.ClientId,
                userDetail?.UserId,
                ProductRating = productRating,
                SupportRating = supportRating,
                Suggestions = suggestions,
                Comments = comments
            });

            var response = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.Settings, "api/Feedback/SaveFeedback", CytefenConnectContext.Instance.ConnectedCompanyId)
                .PostResponseAsync(bodyContent)
                .ConfigureAwait(false);

            // A null response counts as not accepted, the same as a non-success status code.
            return response != null && response.IsSuccessStatusCode;
        }
    }
}
