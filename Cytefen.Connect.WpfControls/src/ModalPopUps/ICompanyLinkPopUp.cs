namespace Cytefen.Connect.WpfControls.ModalPopUps
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="ICompanyLinkPopUp" />
    /// </summary>
    public interface ICompanyLinkPopUp
    {
        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Gets or sets the LinkTypesCollectioion
        /// </summary>
        List<string> LinkTypesCollectioion { get; set; }

        /// <summary>
        /// Gets or sets the LinkTypeSelectedValue
        /// </summary>
        string LinkTypeSelectedValue { get; set; }

        /// <summary>
        /// Gets or sets the CompanyLinkTitle
        /// </summary>
        string CompanyLinkTitle { get; set; }

        /// <summary>
        /// Gets or sets the CompanyLinkUrl
        /// </summary>
        string CompanyLinkUrl { get; set; }

        /// <summary>
        /// Gets or sets the SitesCollectioion
        /// </summary>
        List<string> SitesCollectioion { get; set; }

        /// <summary>
        /// Gets or sets the SitesSelectedValue
        /// </summary>
        string SitesSelectedValue { get; set; }

        /// <summary>
        /// Gets or sets the LocationLookUp
        /// </summary>
        string LocationLookUp { get; set; }

        /// <summary>
        /// Gets or sets the PostFixValue
        /// </summary>
        string PostFixValue { get; set; }

        /// <summary>
        /// Gets or sets the QueryXml
        /// </summary>
        string QueryXml { get; set; }

        /// <summary>
        /// Gets or sets the CytefenModulesCollection
        /// </summary>
        List<string> CytefenModulesCollection { get; set; }

        /// <summary>
        /// Gets or sets the CytefenModulesSelectedValue
        /// </summary>
        string CytefenModulesSelectedValue { get; set; }

        /// <summary>
        /// Gets or sets the InstallationLanguages
        /// </summary>
        List<string> InstallationLanguages { get; set; }

        /// <summary>
        /// Gets or sets the LanguageSelectedValue
        /// </summary>
        string LanguageSelectedValue { get; set; }

        /// <summary>
        /// Gets or sets the CompanyLinksCytefenModuleTitle
        /// </summary>
        string CompanyLinksCytefenModuleTitle { get; set; }

        /// <summary>
        /// Gets or sets the CompanyLinksContactTitle
        /// </summary>
        string CompanyLinksContactTitle { get; set; }

        /// <summary>
        /// Gets or sets the CompanyLinksCollectionName
        /// </summary>
        string CompanyLinksCollectionName { get; set; }

        /// <summary>
        /// Gets or sets the ErrorText
        /// </summary>
        string ErrorText { get; set; }

        /// <summary>
        /// The ValidateFields
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        bool ValidateFields();
    }
}
