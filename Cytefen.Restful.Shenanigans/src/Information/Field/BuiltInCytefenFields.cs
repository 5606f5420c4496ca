/*
 * Gathers the names of built-in Cytefen fields as public string constants, so other code can name
 * a field through an identifier instead of a repeated literal. The class holds no state and has no
 * methods. Unlike BuiltInSharePointFields, it gives no way to list its constants at run time, so
 * code that needs the full set must name each constant itself.
 */
namespace Cytefen.Restful.Shenanigans.Information.Field;
//
// Summary:
//     A list of built-in cytefen field names.
internal class BuiltInCytefenFields
{
    //
    // Summary:
    //     Active.
    public const string Active = "Active";

    //
    // Summary:
    //     BusinessCompany.
    public const string BusinessCompany = "BusinessCompany";

    public const string BusinessDepartment = "BusinessDepartment";

    //
    // Summary:
    //     ContactID.
    public const string ContactId = "ContactID";

    //
    // Summary:
    //     ContactPerson.
    public const string ContactPerson = "ContactPerson";

    public const string ContactPersonCompany = "ContactPersonCompany";

    /// <summary>
    /// The identifier is written with Id, but the value ends in ID. Code that builds field names by
    /// hand must copy the value's casing, not the identifier's.
    /// </summary>
    public const string ContactPersonCompanyId = "ContactPersonCompanyID";

    public const string ContactPersonCompanyIdMulti = "ContactPersonCompanyIDMulti";

    public const string ContactPersonCompanyMulti = "ContactPersonCompanyMulti";

    public const string ContactPersonId = "ContactPersonID";

    public const string ContactPersonIdMulti = "ContactPersonIDMulti";

    public const string ContactPersonMulti = "ContactPersonMulti";

    /// <summary>
    /// ConversationId also maps to a value ending in ID, the same pattern as the ContactPerson
    /// constants above.
    /// </summary>
    public const string ConversationId = "ConversationID";

    public const string ConversationIndex = "ConversationIndex";

    public const string CreateGroupsForExternalSharing = "CreateGroupsForExternalSharing";

    public const string Direction = "Direction";

    public const string DocumentDescription = "DocumentDescription";

    public const string DocumentType = "DocumentType";

    public const string DocLink = "DocLink";

    /// <summary>
    /// Unlike the ContactPerson and Conversation constants, EmailId keeps Id in its value. The
    /// casing of this suffix is therefore not uniform across the class and cannot be inferred from
    /// the identifier.
    /// </summary>
    public const string EmailId = "EmailId";

    public const string EmailPreview = "EmailPreview";

    public const string EventStartDate = "EventStartDate";

    public const string ExternalShareGroups = "ExternalShareGroups";

    /// <summary>
    /// CytefenSearchIndex.
    /// </summary>
    public const string CytefenSearchIndex = "CytefenSearchIndex";

    public const string LocationType = "LocationType";

    /// <summary>
    /// MailCc maps to MailCC, while the other Mail constants keep the identifier's casing exactly.
    /// </summary>
    public const string MailCc = "MailCC";

    public const string MailDate = "MailDate";

    public const string MailFrom = "MailFrom";

    public const string MailTo = "MailTo";

    public const string ModifyPermissionUsers = "ModifyPermissionUsers";

    public const string OwnerPermissionUsers = "OwnerPermissionUsers";

    public const string ParentContactId = "ParentContactID";

    public const string ParentSite = "ParentSite";

    public const string ParentSiteId = "ParentSiteID";

    public const string Period = "Period";

    public const string ParentSiteNo = "ParentSiteNo";

    public const string ReadPermissionUsers = "ReadPermissionUsers";

    public const string Responsible = "Responsible";

    public const string SiteAdmin = "SiteAdmin";

    public const string SiteDescription = "SiteDescription";

    public const string SiteLink = "SiteLink";

    public const string SiteManager = "SiteManager";

    public const string SiteNo = "SiteNo";

    public const string SitePath = "SitePath";
        
    public const string SiteRelativeUrl = "SiteRelativeUrl";

    public const string SiteStatus = "SiteStatus";

    public const string SiteType = "SiteType";

    public const string Template = "Template";

    public const string UseRestrictedAccess = "UseRestrictedAccess";

    public const string Year = "Year";
}
