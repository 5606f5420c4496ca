/*
 * Data object implementing ICompany that carries a company's core fields, five each of text, int,
 * decimal and date custom fields, audit data, and lists mapping it to addresses, emails, phones,
 * web addresses and roles. It has no behaviour. Every list property is null until assigned, while
 * every date property is set to local time when the object is created.
 */
using System;
using System.Collections.Generic;
using Cytefen.Connect.WpfControls.Company;

namespace Cytefen.Connect.ViewModel
{
    public class Company : ICompany
    {
        public System.Collections.Generic.List<ICompanyAddressesMapping> CompanyAddressesMapping { get; set; }

        public System.Collections.Generic.List<ICompanyEmailsMapping> CompanyEmailsMapping { get; set; }

        public System.Collections.Generic.List<ICompanyPhoneNumbersMapping> CompanyPhoneNumbersMapping { get; set; }

        public System.Collections.Generic.List<ICompanyWebAddressesMapping> CompanyWebAddressesMapping { get; set; }

        public System.Collections.Generic.List<ICompanyRoleMapping> CompanyRoleMapping { get; set; }
        public List<Cytefen.Connect.WpfControls.Company.IEmailDomains> EmailDomains { get; set; }

        /// <summary>
        /// ListRole and ListEmailDomains are plain id and string lists, held apart from
        /// CompanyRoleMapping and EmailDomains. Nothing here keeps the two forms in step.
        /// </summary>
        public List<int> ListRole { get; set; }
        public List<string> ListEmailDomains { get; set; }

        /// <summary>
        /// Id is a string here, while ParentCompanyId and the CompanyId on the mapping classes are
        /// ints, so comparing them needs a conversion.
        /// </summary>
        public string Id { get; set; }

        public string CompanyName { get; set; }

        public string OrganizationNumber { get; set; }

        public int ParentCompanyId { get; set; }

        public string CompanyUid { get; set; }

        public int StatusId { get; set; }

        public string StatusName { get; set; }

        public string Notes { get; set; }

        public string TextField1 { get; set; }

        public string TextField2 { get; set; }

        public string TextField3 { get; set; }

        public string TextField4 { get; set; }

        public string TextField5 { get; set; }

        /// <summary>
        /// The number fields are ints here, so an unset value reads as 0.
        /// </summary>
        public int NumberField1 { get; set; }

        public int NumberField2 { get; set; }

        public int NumberField3 { get; set; }

        public int NumberField4 { get; set; }

        public int NumberField5 { get; set; }

        public decimal FloatField1 { get; set; }

        public decimal FloatField2 { get; set; }

        public decimal FloatField3 { get; set; }

        public decimal FloatField4 { get; set; }

        public decimal FloatField5 { get; set; }

        public DateTimeOffset DateField1 { get; set; } = DateTimeOffset.Now;

        public DateTimeOffset DateField2 { get; set; } = DateTimeOffset.Now;

        public DateTimeOffset DateField3 { get; set; } = DateTimeOffset.Now;

        public DateTimeOffset DateField4 { get; set; } = DateTimeOffset.Now;

        public DateTimeOffset DateField5 { get; set; } = DateTimeOffset.Now;

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        public string ModifiedBy { get; set; }

        public string DynamicField1 { get; set; }

        public string DynamicField2 { get; set; }
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;
        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;


        public string Address { get; set; }

        public string ContactRole { get; set; }
    }
}
