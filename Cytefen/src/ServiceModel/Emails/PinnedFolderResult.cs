/*
 * Result mirrors a stored pinned-folder record, adding partition key, timestamp and ETag but
 * lacking the Icon that PinnedFolderData has. PinnedRootObject wraps one Result with an HTTP
 * status code and a separate Etag value.
 */
using System;

namespace Cytefen.ServiceModel.Emails
{
    public class Result
    {
           public string FolderName { get; set; }
            public string Location { get; set; }
            public string WebUrl { get; set; }
            public string UserId { get; set; }
            public string ClientId { get; set; }
            public string ParentLocation { get; set; }
            public string PartitionKey { get; set; }
            public string RowKey { get; set; }
            public DateTime Timestamp { get; set; }
            public string ETag { get; set; }
    }

    public class PinnedRootObject
    {
        public Result Result { get; set; }
        public int HttpStatusCode { get; set; }
        public string Etag { get; set; }
    }
}
