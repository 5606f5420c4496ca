/*
 * Groups the upload outcome codes in one enum. Each alias shares its target's number. Comparisons
 * therefore cannot tell Dublett from FileExists, a switch cannot list two aliases of one value,
 * and ToString on such a value may return any of its names. PartiallySucceeded follows
 * FolderPathTooLong, which is 6, so it is 7 and distinct from every other member.
 */
namespace Cytefen.Connect.DataProvider.Base
{
    public class BaseTypes
    {
        public enum UploadStatus
        {
            Undefined = 0,
            Error,
            Ok,
            RequiresMetadata,
            Cancelled,
            FileExists,
            PathUrlTooLongToUpload,
            // The upload code names the same outcomes in other words.
            Failed = Error,
            Created = Ok,
            MissingMetaDataFile = RequiresMetadata,
            AlreadyExists = FileExists,
            MailAlreadyExist = FileExists,
            FolderPathTooLong = PathUrlTooLongToUpload,
            // ... and the add-in's upload code (009) in these.
            PartiallySucceeded,
            Succeeded = Ok,
            Success = Ok,
            UploadSuccess = Ok,
            FileUploaded = Ok,
            UploadedSuccessfully = Ok,
            CommonException = Error,
            Dublett = FileExists,
            FileAlreadyExists = FileExists,
            EmailAlreadyLogged = FileExists,
            RequiredFieldEmpty = RequiresMetadata,
            MissingRequiredData = RequiresMetadata,
            PathUrlTooLong = PathUrlTooLongToUpload,
            CustomFailed = PathUrlTooLongToUpload,
            Processed = Ok,
            ProcessedWithWarnings = RequiresMetadata
        }
    }
}
