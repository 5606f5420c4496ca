namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    using Cytefen.Connect.WpfControls.Company;
    using System.Collections.Generic;

    /// <summary>
    /// The add-contact dialog's model; ValidateFields reports whether the entered values can be
    /// saved.
    /// </summary>
    public interface IAddContactPopUp
    {
        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the FirstName
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the MiddleName
        /// </summary>
        string MiddleName { get; set; }

        /// <summary>
        /// Gets or sets the LastName
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Gets or sets the Company
        /// </summary>
        ICompany Company { get; set; }

        /// <summary>
        /// Gets or sets the Email
        /// </summary>
        string Email { get; set; }
        /// <summary>
        /// Gets or sets the Phone
        /// </summary>
        string Phone { get; set; }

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
        /// Gets or sets the list of companies for autocomplete box.
        /// </summary>
        List<ICompany> Companies { get; set; }

        /// <summary>
        /// Gets a value indicating whether to show autocomplete more results tooltip.
        /// </summary>
        bool ShowAutoCompleteMoreToolTip { get; }

        /// <summary>
        /// Gets or sets a value indicating whether contact email is readonly or not.
        /// </summary>
        bool IsEmailReadonly { get; set; }

        /// <summary>
        /// The ValidateFields
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        bool ValidateFields();
    }
}
