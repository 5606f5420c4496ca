/*
 * One page of email logging records, with TableContinuationToken carried alongside as a public
 * field rather than a property.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cytefen.ServiceModel.Emails
{
    [DataContract]
    public class EmailLoggingSegmentedResult
    {
        [DataMember]
        public List<EmailLoggingData> EmailLoggingResults { get; set; }
        [DataMember]
        public string TableContinuationToken;
    }
}
