/*
 * Holds the names of built-in SharePoint fields as public string constants and exposes
 * GetAllFields, which reads them back through reflection. GetAllFields picks up every public
 * static field of the class, so adding, removing or changing a public constant changes its result
 * with no other edit. Identifiers are tidied forms, while the values keep the exact spelling,
 * casing and escape segments used as field names. For example, CreatedBy holds
 * "Created_x005f_x0020_x005f_By", ProgramId holds "ProgId" and OwsHiddenVersion holds
 * "owshiddenversion". Code that compares or builds field names must use the values, not the
 * identifiers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Cytefen.Restful.Shenanigans.Information.Field;
//
// Summary:
//     A list of the built-in SharePoint fields.
internal class BuiltInSharePointFields
{
    //
    // Summary:
    //     A2ODMountCount.
    public const string A2OdMountCount = "A2ODMountCount";

    //
    // Summary:
    //     AccessPolicy.
    public const string AccessPolicy = "AccessPolicy";

    //
    // Summary:
    //     AppAuthor.
    public const string AppAuthor = "AppAuthor";

    //
    // Summary:
    //     AppEditor.
    public const string AppEditor = "AppEditor";

    //
    // Summary:
    //     Attachments.
    public const string Attachments = "Attachments";

    //
    // Summary:
    //     Author.
    public const string Author = "Author";

    //
    // Summary:
    //     BSN.
    public const string Bsn = "BSN";

    //
    // Summary:
    //     CheckedOutTitle.
    public const string CheckedOutTitle = "CheckedOutTitle";

    //
    // Summary:
    //     CheckedOutUserId.
    public const string CheckedOutUserId = "CheckedOutUserId";

    //
    // Summary:
    //     CheckoutUser.
    public const string CheckoutUser = "CheckoutUser";

    //
    // Summary:
    //     ComplianceAssetId.
    public const string ComplianceAssetId = "ComplianceAssetId";

    //
    // Summary:
    //     ContentTypeId.
    public const string ContentTypeId = "ContentTypeId";

    //
    // Summary:
    //     ContentVersion.
    public const string ContentVersion = "ContentVersion";

    //
    // Summary:
    //     Created.
    public const string Created = "Created";

    //
    // Summary:
    //     Created_x005f_x0020_x005f_By.
    public const string CreatedBy = "Created_x005f_x0020_x005f_By";

    //
    // Summary:
    //     Created_x005f_x0020_x005f_Date.
    public const string CreatedDate = "Created_x005f_x0020_x005f_Date";

    //
    // Summary:
    //     DocConcurrencyNumber.
    public const string DocConcurrencyNumber = "DocConcurrencyNumber";
        
    //
    // Summary:
    //     FileDirRef.
    public const string FileDirRef = "FileDirRef";

    //
    // Summary:
    //     FileLeafRef.
    public const string FileLeafRef = "FileLeafRef";

    //
    // Summary:
    //     Editor.
    public const string Editor = "Editor";

        //
        // Summary:
        //     FileRef.
        public const string FileRef = "FileRef";

    //
    // Summary:
    //     File_x005f_x0020_x005f_Size.
    public const string FileSize = "File_x005f_x0020_x005f_Size";

    //
    // Summary:
    //     File_x005f_x0020_x005f_Type.
    public const string FileType = "File_x005f_x0020_x005f_Type";

    //
    // Summary:
    //     FolderChildCount.
    public const string FolderChildCount = "FolderChildCount";

    //
    // Summary:
    //     FSObjType.
    public const string FsObjType = "FSObjType";

    //
    // Summary:
    //     GUID.
    public const string Guid = "GUID";

    //
    // Summary:
    //     HTML_x005f_x0020_x005f_File_x005f_x0020_x005f_Type.
    public const string HtmlFileType = "HTML_x005f_x0020_x005f_File_x005f_x0020_x005f_Type";

    //
    // Summary:
    //     ID.
    public const string Id = "ID";

    //
    // Summary:
    //     InstanceID.
    public const string InstanceId = "InstanceID";

    //
    // Summary:
    //     IsCheckedoutToLocal.
    public const string IsCheckedOutToLocal = "IsCheckedoutToLocal";

    //
    // Summary:
    //     IsCurrentVersion.
    public const string IsCurrentVersion = "IsCurrentVersion";

    //
    // Summary:
    //     ItemChildCount.
    public const string ItemChildCount = "ItemChildCount";

    //
    // Summary:
    //     Last_x005f_x0020_x005f_Modified.
    public const string LastModified = "Last_x005f_x0020_x005f_Modified";

    //
    // Summary:
    //     MediaGeneratedMetadata.
    public const string MediaGeneratedMetadata = "MediaGeneratedMetadata";

    //
    // Summary:
    //     MediaUserMetadata.
    public const string MediaUserMetadata = "MediaUserMetadata";

    //
    // Summary:
    //     MetaInfo.
    public const string MetaInfo = "MetaInfo";

    //
    // Summary:
    //     Modified.
    public const string Modified = "Modified";

    //
    // Summary:
    //     Modified_x005f_x0020_x005f_By.
    public const string ModifiedBy = "Modified_x005f_x0020_x005f_By";

    //
    // Summary:
    //     NoExecute.
    public const string NoExecute = "NoExecute";
        
    //
    // Summary:
    //     OData__x005f_AdditionalStreamSize.
    public const string ODataAdditionalStreamSize = "OData__x005f_AdditionalStreamSize";

    //
    // Summary:
    //     OData__x005f_CheckinComment.
    public const string ODataCheckInComment = "OData__x005f_CheckinComment";

    //
    // Summary:
    //     OData__x005f_ColorHex.
    public const string ODataColorHex = "OData__x005f_ColorHex";

    //
    // Summary:
    //     OData__x005f_ColorTag.
    public const string ODataColorTag = "OData__x005f_ColorTag";

    //
    // Summary:
    //     OData__x005f_CommentCount.
    public const string ODataCommentCount = "OData__x005f_CommentCount";

    //
    // Summary:
    //     OData__x005f_CommentFlags.
    public const string ODataCommentFlags = "OData__x005f_CommentFlags";

    //
    // Summary:
    //     OData__x005f_ComplianceFlags.
    public const string ODataComplianceFlags = "OData__x005f_ComplianceFlags";

    //
    // Summary:
    //     OData__x005f_ComplianceTag.
    public const string ODataComplianceTag = "OData__x005f_ComplianceTag";

    //
    // Summary:
    //     OData__x005f_ComplianceTagUserId.
    public const string ODataComplianceTagUserId = "OData__x005f_ComplianceTagUserId";

    //
    // Summary:
    //     OData__x005f_ComplianceTagWrittenTime.
    public const string ODataComplianceTagWrittenTime = "OData__x005f_ComplianceTagWrittenTime";

    //
    // Summary:
    //     OData__x005f_CopySource.
    public const string ODataCopySource = "OData__x005f_CopySource";

    //
    // Summary:
    //     OData__x005f_Dirty.
    public const string ODataDirty = "OData__x005f_Dirty";

    //
    // Summary:
    //     OData__x005f_DisplayName.
    public const string ODataDisplayName = "OData__x005f_DisplayName";

    //
    // Summary:
    //     OData__x005f_Emoji.
    public const string ODataEmoji = "OData__x005f_Emoji";

    //
    // Summary:
    //     OData__x005f_ExpirationDate.
    public const string ODataExpirationDate = "OData__x005f_ExpirationDate";

    //
    // Summary:
    //     OData__x005f_ExtendedDescription.
    public const string ODataExtendedDescription = "OData__x005f_ExtendedDescription";

    //
    // Summary:
    //     OData__x005f_HasCopyDestinations.
    public const string ODataHasCopyDestinations = "OData__x005f_HasCopyDestinations";

    //
    // Summary:
    //     OData__x005f_HasEncryptedContent.
    public const string ODataHasEncryptedContent = "OData__x005f_HasEncryptedContent";

    //
    // Summary:
    //     OData__x005f_HasUserDefinedProtection.
    public const string ODataHasUserDefinedProtection = "OData__x005f_HasUserDefinedProtection";

    //
    // Summary:
    //     OData__x005f_IpLabelAssignmentMethod.
    public const string ODataIpLabelAssignmentMethod = "OData__x005f_IpLabelAssignmentMethod";

    //
    // Summary:
    //     OData__x005f_IpLabelHash.
    public const string ODataIpLabelHash = "OData__x005f_IpLabelHash";

    //
    // Summary:
    //     OData__x005f_IpLabelId.
    public const string ODataIpLabelId = "OData__x005f_IpLabelId";

    //
    // Summary:
    //     OData__x005f_IpLabelMetaInfo.
    public const string ODataIpLabelMetaInfo = "OData__x005f_IpLabelMetaInfo";

    //
    // Summary:
    //     OData__x005f_IpLabelPromotionCtagVersion.
    public const string ODataIpLabelPromotionCtagVersion = "OData__x005f_IpLabelPromotionCtagVersion";

    //
    // Summary:
    //     OData__x005f_IsCurrentVersion.
    public const string ODataIsCurrentVersion = "OData__x005f_IsCurrentVersion";

    //
    // Summary:
    //     OData__x005f_Level.
    public const string ODataLevel = "OData__x005f_Level";
        
    //
    // Summary:
    //     OData__x005f_LikeCount.
    public const string ODataLikeCount = "OData__x005f_LikeCount";

    //
    // Summary:
    //     OData__x005f_ListSchemaVersion.
    public const string ODataListSchemaVersion = "OData__x005f_ListSchemaVersion";

    //
    // Summary:
    //     OData__x005f_ModerationComments.
    public const string ODataModerationComments = "OData__x005f_ModerationComments";

    //
    // Summary:
    //     OData__x005f_ModerationStatus.
    public const string ODataModerationStatus = "OData__x005f_ModerationStatus";

    //
    // Summary:
    //     OData__x005f_Parsable.
    public const string ODataParseable = "OData__x005f_Parsable";

    //
    // Summary:
    //     OData__x005f_RmsTemplateId.
    public const string ODataRmsTemplateId = "OData__x005f_RmsTemplateId";

    //
    // Summary:
    //     OData__x005f_SharedFileIndex.
    public const string ODataSharedFileIndex = "OData__x005f_SharedFileIndex";

    //
    // Summary:
    //     OData__x005f_ShortcutSiteId.
    public const string ODataShortcutSiteId = "OData__x005f_ShortcutSiteId";

    //
    // Summary:
    //     OData__x005f_ShortcutUniqueId.
    public const string ODataShortcutUniqueId = "OData__x005f_ShortcutUniqueId";

    //
    // Summary:
    //     OData__x005f_ShortcutUrl.
    public const string ODataShortcutUrl = "OData__x005f_ShortcutUrl";
        
    //
    // Summary:
    //     OData__x005f_ShortcutWebId.
    public const string ODataShortcutWebId = "OData__x005f_ShortcutWebId";

    //
    // Summary:
    //     OData__x005f_SourceUrl.
    public const string ODataSourceUrl = "OData__x005f_SourceUrl";

    //
    // Summary:
    //     OData__x005f_StreamScenarioIds.
    public const string ODataStreamScenarioIds = "OData__x005f_StreamScenarioIds";

    //
    // Summary:
    //     OData__x005f_StubFile.
    public const string ODataStubFile = "OData__x005f_StubFile";

    //
    // Summary:
    //     OData__x005f_UIVersion.
    public const string ODataUiVersion = "OData__x005f_UIVersion";

    //
    // Summary:
    //     OData__x005f_UIVersionString.
    public const string ODataUiVersionString = "OData__x005f_UIVersionString";

    //
    // Summary:
    //     OData__x005f_VirusInfo.
    public const string ODataVirusInfo = "OData__x005f_VirusInfo";

    //
    // Summary:
    //     OData__x005f_VirusStatus.
    public const string ODataVirusStatus = "OData__x005f_VirusStatus";

    //
    // Summary:
    //     OData__x005f_VirusVendorID.
    public const string ODataVirusVendorId = "OData__x005f_VirusVendorID";

    //
    // Summary:
    //     owshiddenversion.
    public const string OwsHiddenVersion = "owshiddenversion";

    //
    // Summary:
    //     Order.
    public const string Order = "Order";

    //
    // Summary:
    //     OriginatorId.
    public const string OriginatorId = "OriginatorId";

    /// <summary>
    /// ParentLeafName, like the two constants after it, has no summary block. As a public constant
    /// it is still returned by GetAllFields, because documentation plays no part in which names are
    /// listed.
    /// </summary>
    public const string ParentLeafName = "ParentLeafName";

    /// <summary>
    /// This value matches its identifier exactly. Contrast IsCheckedOutToLocal, whose value writes
    /// Checkedout with a lower-case o, and ODataParseable, whose value ends in Parsable.
    /// </summary>
    public const string ParentUniqueId = "ParentUniqueId";

    /// <summary>
    /// ParentVersionString and ODataUiVersionString are separate constants with different values,
    /// so both appear in the GetAllFields result. As the values now stand, no value repeats
    /// another, so that list has one entry per constant. Nothing de-duplicates it, so a repeated
    /// value added later would be listed twice.
    /// </summary>
    public const string ParentVersionString = "ParentVersionString";

        //
        // Summary:
        //     ProgId.
        public const string ProgramId = "ProgId";

    //
    // Summary:
    //     Restricted.
    public const string Restricted = "Restricted";

    //
    // Summary:
    //     ScopeId.
    public const string ScopeId = "ScopeId";

    //
    // Summary:
    //     SharedWithDetails.
    public const string SharedWithDetails = "SharedWithDetails";

    //
    // Summary:
    //     SharedWithUsers.
    public const string SharedWithUsers = "SharedWithUsers";

        //
        // Summary:
        //     SMLastModifiedDate.
        public const string SmLastModifiedDate = "SMLastModifiedDate";

    //
    // Summary:
    //     SMTotalFileCount.
    public const string SmTotalFileCount = "SMTotalFileCount";

    //
    // Summary:
    //     SMTotalFileStreamSize.
    public const string SmTotalFileStreamSize = "SMTotalFileStreamSize";

    //
    // Summary:
    //     SMTotalSize.
    public const string SmTotalSize = "SMTotalSize";

    //
    // Summary:
    //     SortBehavior.
    public const string SortBehavior = "SortBehavior";

    //
    // Summary:
    //     StreamHash.
    public const string StreamHash = "StreamHash";

    //
    // Summary:
    //     SyncClientId.
    public const string SyncClientId = "SyncClientId";

    //
    // Summary:
    //     TaxCatchAll.
    public const string TaxCatchAll = "TaxCatchAll";

    //
    // Summary:
    //     TemplateUrl.
    public const string TemplateUrl = "TemplateUrl";

    //
    // Summary:
    //     Title.
    public const string Title = "Title";

    //
    // Summary:
    //     TriggerFlowInfo.
    public const string TriggerFlowInfo = "TriggerFlowInfo";

    //
    // Summary:
    //     UniqueId.
    public const string UniqueId = "UniqueId";

    //
    // Summary:
    //     VersionId.
    public const string VersionId = "VersionId";

    //
    // Summary:
    //     VersionLabel.
    public const string VersionLabel = "VersionLabel";

    //
    // Summary:
    //     VirusStatus.
    public const string VirusStatus = "VirusStatus";

    //
    // Summary:
    //     WorkflowInstanceID.
    public const string WorkflowInstanceId = "WorkflowInstanceID";

    //
    // Summary:
    //     WorkflowVersion.
    public const string WorkflowVersion = "WorkflowVersion";

    //
    // Summary:
    //     xd_x005f_ProgID.
    public const string XdProgramId = "xd_x005f_ProgID";

    //
    // Summary:
    //     xd_x005f_Signature.
    public const string XdSignature = "xd_x005f_Signature";

    //
    // Summary:
    //     Gets all fields.
    public static IReadOnlyList<string> GetAllFields()
    {
        // GetFields with Static and Public returns the public static fields declared here, and
        // constants count as static fields. Each constant is therefore included, while private or
        // instance fields are not. GetValue(null) reads a static field without an instance, and
        // ToString returns the string itself. A new List is built by reflection on every call and
        // nothing is cached, so callers that need it often should keep the result. GetFields does
        // not guarantee any order, so callers must not rely on the position of a name. A public
        // static field added later with a null value would make ToString throw
        // NullReferenceException here.
        return typeof(BuiltInSharePointFields).GetFields(BindingFlags.Static | BindingFlags.Public).Select((FieldInfo f) => f.GetValue(null).ToString()).ToList();
    }
}
