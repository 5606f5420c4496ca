/*
 * Plain data carrier for a company with no change notification: lists of addresses, emails,
 * phones, web addresses, email domains and role mappings, core company fields, five each of custom
 * fields, and a Sharepoint-prefixed group.
 */
using System;
using System.Collections.Generic;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class CompanyViewModel
	{
		/// <summary>
		/// All list properties start null; nothing here creates them, so callers must check before
		/// enumerating.
		/// </summary>
		public List<Addresses> ListAddresses { get; set; }

		public List<Emails> ListEmails { get; set; }

		public List<PhoneNumbers> ListPhoneNumbers { get; set; }

		public List<WebAddresses> ListWebAddresses { get; set; }

		/// <summary>
		/// Roles and email domains appear twice, as strings in ListRole and ListEmailDomains and as
		/// objects in RoleMappingObject and EmailDomainsObject; nothing keeps the pairs in step.
		/// </summary>
		public List<string> ListRole { get; set; }

		public List<CompanyRoleMapping> RoleMappingObject { get; set; }

		public List<string> ListEmailDomains { get; set; }

		public List<EmailDomains> EmailDomainsObject { get; set; }

		public int Id { get; set; }

		public string CompanyName { get; set; }

		public string OrganizationNumber { get; set; }

		public int ParentCompanyId { get; set; }

		public int MasterStatus { get; set; }

		public string StatusId { get; set; }

		public string Notes { get; set; }

		public string CompanyUid { get; set; }

		public string TextField1 { get; set; }

		public string TextField2 { get; set; }

		public string TextField3 { get; set; }

		public string TextField4 { get; set; }

		public string TextField5 { get; set; }

		/// <summary>
		/// Number fields are int here but strings in AddCompanyViewModel.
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

		/// <summary>
		/// Each initializer runs per instance at construction, so the five dates hold the local
		/// time when the object was made.
		/// </summary>
		public DateTimeOffset DateField1 { get; set; } = DateTimeOffset.Now;

		public DateTimeOffset DateField2 { get; set; } = DateTimeOffset.Now;

		public DateTimeOffset DateField3 { get; set; } = DateTimeOffset.Now;

		public DateTimeOffset DateField4 { get; set; } = DateTimeOffset.Now;

		public DateTimeOffset DateField5 { get; set; } = DateTimeOffset.Now;

		public string SharepointCompanyName { get; set; }

		public string SharepointBusinessPhone { get; set; }

		public List<Addresses> SharepointAddresses { get; set; }

		public string SharepointEmailAddress { get; set; }

		public List<CompanyRoleMapping> SharepointRole { get; set; }
		public int SharepointStatusId { get; set; }
	}
}
