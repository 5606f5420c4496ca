namespace Cytefen.Connect.DataProvider.Base
{
    public class BaseTypes
    {
        /// <summary>
        /// Outcome of an upload or location operation. Undefined is the default value, 0.
        /// </summary>
        public enum UploadStatus
        {
            Undefined = 0,
            Error,
            Ok,
            RequiresMetadata,
            Cancelled,
            FileExists,
            PathUrlTooLongToUpload
        }
    }
}
