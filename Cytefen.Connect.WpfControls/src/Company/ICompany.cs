/*
 * Describes a company record: its name, identifiers, status, numbered custom text, date, number
 * and decimal fields, and lists of mapping rows that link it to addresses, emails, phone numbers,
 * web addresses and roles. Each mapping type also holds a Company, so objects built from these
 * interfaces can refer to each other in a cycle, which matters when walking or serialising them.
 */
using System;
using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface ICompany
    {
        /// <summary>
        /// Address is a plain string kept beside the structured CompanyAddressesMapping list, and
        /// nothing here keeps the two in step.
        /// </summary>
        string Address { get; set; }
        List<ICompanyAddressesMapping> CompanyAddressesMapping { get; set; }
        List<ICompanyEmailsMapping> CompanyEmailsMapping { get; set; }
        string CompanyName { get; set; }
        List<ICompanyPhoneNumbersMapping> CompanyPhoneNumbersMapping { get; set; }
        List<ICompanyRoleMapping> CompanyRoleMapping { get; set; }
        string CompanyUid { get; set; }
        List<ICompanyWebAddressesMapping> CompanyWebAddressesMapping { get; set; }
        string ContactRole { get; set; }
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        DateTimeOffset DateField1 { get; set; }
        DateTimeOffset DateField2 { get; set; }
        DateTimeOffset DateField3 { get; set; }
        DateTimeOffset DateField4 { get; set; }
        DateTimeOffset DateField5 { get; set; }
        string DynamicField1 { get; set; }
        string DynamicField2 { get; set; }
        List<IEmailDomains> EmailDomains { get; set; }
        decimal FloatField1 { get; set; }
        decimal FloatField2 { get; set; }
        decimal FloatField3 { get; set; }
        decimal FloatField4 { get; set; }
        decimal FloatField5 { get; set; }
        /// <summary>
        /// Id is a string here, while every mapping interface stores CompanyId as an int, so
        /// matching a company to its rows needs a conversion.
        /// </summary>
        string Id { get; set; }
        bool IsActive { get; set; }
        bool IsDeleted { get; set; }
        /// <summary>
        /// ListEmailDomains and ListRole hold plain strings and role ids beside the richer
        /// EmailDomains and CompanyRoleMapping lists; the interface does not sync them.
        /// </summary>
        List<string> ListEmailDomains { get; set; }
        List<int> ListRole { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
        string Notes { get; set; }
        int NumberField1 { get; set; }
        int NumberField2 { get; set; }
        int NumberField3 { get; set; }
        int NumberField4 { get; set; }
        int NumberField5 { get; set; }
        string OrganizationNumber { get; set; }
        int ParentCompanyId { get; set; }
        int StatusId { get; set; }
        string StatusName { get; set; }
        string TextField1 { get; set; }
        string TextField2 { get; set; }
        string TextField3 { get; set; }
        string TextField4 { get; set; }
        string TextField5 { get; set; }
    }
}
