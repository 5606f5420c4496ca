/*
 * Checks the values EmailLoggingData derives from its mail data: the targeted addresses and
 * domains for each direction, and when HasRequiredData accepts a record.
 */
using Cytefen.ServiceModel.Emails;
using Xunit;

namespace Cytefen.Tests
{
    public class EmailLoggingDataTests
    {
        /// <summary>
        /// The recipient list mixes "; " and "," separators, so the outgoing case shows that both
        /// are split.
        /// </summary>
        private static EmailLoggingData Record(EmailDirection direction) => new EmailLoggingData
        {
            EmailData =
            {
                MailId = "<id@a.com>",
                FromUser = "sender@b.com",
                ToUsers = "zed@c.com; amy@d.com, bob@c.com",
                EmailDirection = direction
            },
            LogUserEmail = "me@a.com",
            LogUserName = "Me"
        };

        [Fact]
        public void OutgoingMailTargetsSortedRecipientsAndTheirDomains()
        {
            var record = Record(EmailDirection.Outgoing);

            // Outgoing mail targets its recipients, sorted and comma-joined. Their domains come
            // out distinct and sorted, with c.com appearing once for two addresses.
            Assert.Equal("amy@d.com,bob@c.com,zed@c.com", record.TargetUsersEmail);
            Assert.Equal(new[] { "c.com", "d.com" }, record.TargetUsersCompany);
            Assert.Equal("a.com", record.LogUserCompany);
            Assert.True(record.HasRequiredData());
        }

        [Fact]
        public void IncomingMailTargetsSenderAndUnknownDirectionIsRejected()
        {
            Assert.Equal("sender@b.com", Record(EmailDirection.Incoming).TargetUsersEmail);

            var unknown = Record(EmailDirection.Unknown);
            // An unknown direction gives no target and fails HasRequiredData. A blank LogUserName
            // fails it as well.
            Assert.Null(unknown.TargetUsersEmail);
            Assert.False(unknown.HasRequiredData());

            var noUser = Record(EmailDirection.Incoming);
            noUser.LogUserName = " ";
            Assert.False(noUser.HasRequiredData());
        }
    }
}
