/*
 * Fluent builder for CytefenUrlInformation: each With method stores one value and returns the same
 * instance so calls chain, and Build passes all stored values to the constructor. Values never set
 * stay at their defaults, which is null for strings and the item id and zero for the solution
 * type. Build throws if the url, site URL or web URL was never set or is blank.
 */
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation
{
    internal class CytefenUrlInformationBuilder
    {
        private string _url;

        private string _siteUrl;

        private string _webUrl;

        /// <summary>
        /// If WithSolutionType is never called, this stays default(CytefenSolutionType), the value
        /// zero, and nothing here rejects it.
        /// </summary>
        private CytefenSolutionType _solutionType;

        private string _solutionTitle;

        private string _title;

        private string _locationListUrl;

        private int? _locationListItemId;

        private string _caseNo;

        private string _listUrl;

        public CytefenUrlInformationBuilder WithUrl(string url)
        {
            this._url = url;
            return this;
        }

        public CytefenUrlInformationBuilder WithSiteUrl(string siteUrl)
        {
            this._siteUrl = siteUrl;
            return this;
        }

        public CytefenUrlInformationBuilder WithWebUrl(string webUrl)
        {
            this._webUrl = webUrl;
            return this;
        }

        public CytefenUrlInformationBuilder WithSolutionType(CytefenSolutionType solutionType)
        {
            this._solutionType = solutionType;
            return this;
        }

        public CytefenUrlInformationBuilder WithSolutionTitle(string solutionTitle)
        {
            this._solutionTitle = solutionTitle;
            return this;
        }

        public CytefenUrlInformationBuilder WithTitle(string title)
        {
            this._title = title;
            return this;
        }

        public CytefenUrlInformationBuilder WithLocationListUrl(string locationListUrl)
        {
            this._locationListUrl = locationListUrl;
            return this;
        }

        /// <summary>
        /// Accepts null, which is how the document-center path records that no location list item
        /// was found.
        /// </summary>
        public CytefenUrlInformationBuilder WithLocationListItemId(int? locationListItemId)
        {
            this._locationListItemId = locationListItemId;
            return this;
        }

        public CytefenUrlInformationBuilder WithCaseNo(string caseNo)
        {
            this._caseNo = caseNo;
            return this;
        }

        public CytefenUrlInformationBuilder WithListUrl(string listUrl)
        {
            this._listUrl = listUrl;
            return this;
        }

        /// <summary>
        /// Build does not reset the builder. Calling it again, or after further With calls, yields
        /// another record from the current values.
        /// </summary>
        public CytefenUrlInformation Build()
        {
            return new CytefenUrlInformation(this._url,
                                          this._solutionType,
                                          this._solutionTitle,
                                          this._siteUrl,
                                          this._webUrl,
                                          this._title,
                                          this._locationListUrl,
                                          this._locationListItemId,
                                          this._caseNo,
                                          this._listUrl);
        }
    }
}
