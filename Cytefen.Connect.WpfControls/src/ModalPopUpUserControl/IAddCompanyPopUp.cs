namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// Defines the <see cref="IAddCompanyPopUp" />
    /// </summary>
    public interface IAddCompanyPopUp
    {
        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the CompanyName
        /// </summary>
        string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets the CompanyEmail
        /// </summary>
        string CompanyEmail { get; set; }

        /// <summary>
        /// Gets or sets the CompanyPhone
        /// </summary>
        string CompanyPhone { get; set; }

        /// <summary>
        /// Gets or sets the CompanyAddress
        /// </summary>
        string CompanyAddress { get; set; }

        /// <summary>
        /// Gets or sets the CompanyPostalCode
        /// </summary>
        string CompanyPostalCode { get; set; }

        /// <summary>
        /// Gets or sets the CompanyCityCode
        /// </summary>
        string CompanyCityCode { get; set; }

        /// <summary>
        /// Gets or sets the CompanyOrgNo
        /// </summary>
        string CompanyOrgNo { get; set; }

        /// <summary>
        /// Gets or sets the StatusId
        /// </summary>
        string StatusId { get; set; }

        /// <summary>
        /// Gets or sets the Notes
        /// </summary>
        string Notes { get; set; }

        /// <summary>
        /// Gets or sets the GdprInfo
        /// </summary>
        string GdprInfo { get; set; }

        /// <summary>
        /// The ValidateFields
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        bool ValidateFields();
    }
}
