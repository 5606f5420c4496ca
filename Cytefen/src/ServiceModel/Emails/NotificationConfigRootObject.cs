/*
 * Wraps one NotificationConfigResult with an HTTP status code and a separate Etag value.
 */
namespace Cytefen.ServiceModel.Emails
{
    public class NotificationConfigRootObject
    {
        public NotificationConfigResult Result { get; set; }
        public int HttpStatusCode { get; set; }
        public string Etag { get; set; }
    }
}
