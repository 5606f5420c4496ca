/*
 * Extracts the case number from a document location URL. It takes the third path segment after the
 * first case-sensitive "CaseDocuments" marker, so ".../CaseDocuments/A/B/12345/x.pdf" gives
 * "12345". It returns an empty string when the marker or that segment is absent, and a null URL
 * throws.
 */
using System;
using System.Threading.Tasks;

namespace Cytefen.Connect.Common
{
    public class CommonUtility
    {
        #region Public Methods
        public static async Task<String> GetCaseNoFromLocationUrlAsync(string locationUrl)
        {
            try
            {
                string caseNoFromLocationUrl = "";
                string[] arrUrlAfterCaseDocuments = locationUrl.Split(new string[] { "CaseDocuments" }, StringSplitOptions.RemoveEmptyEntries);

                if (arrUrlAfterCaseDocuments.Length > 1)
                {
                    string[] splittedPathArray = arrUrlAfterCaseDocuments[1].TrimStart('/', '\\').Split('/');

                    if (splittedPathArray.Length > 2)
                        caseNoFromLocationUrl = splittedPathArray[2].Trim();
                }

                return caseNoFromLocationUrl;
            }
            catch(Exception)
            {
                throw;
            }

        }

        #endregion
    }
}
