// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// how a saved mail item is written to disk (Internet message format, attachments in base64).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    internal static class MimeMessageWriter
    {
        /// <summary>Writes <paramref name="mail"/> with the given attachments to <paramref name="path"/>.</summary>
        public static void Write(MailItem mail, IEnumerable<Attachment> attachments, string path)
        {
            var boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
            var text = new StringBuilder();
            text.Append("From: ").Append(Mailbox(mail.SenderName, AddressEntryClass.SmtpAddressOf(mail.Sender ?? new AddressEntryClass(string.Empty, string.Empty, "SMTP")))).Append("\r\n");
            AppendRecipients(text, "To", mail, OlMailRecipientType.olTo);
            AppendRecipients(text, "Cc", mail, OlMailRecipientType.olCC);
            text.Append("Subject: ").Append(EncodeHeader(mail.Subject ?? string.Empty)).Append("\r\n");
            if (mail.SentOn != MailItemClass.NoDate)
            {
                text.Append("Date: ").Append(mail.SentOn.ToString("ddd, dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture).Remove(29, 1)).Append("\r\n");
            }

            if (((PropertyAccessorClass)mail.PropertyAccessor).TryGet("http://schemas.microsoft.com/mapi/proptag/0x1035001F", out var messageId) && messageId != null)
            {
                text.Append("Message-ID: ").Append(messageId).Append("\r\n");
            }

            text.Append("MIME-Version: 1.0\r\n");
            text.Append("Content-Type: multipart/mixed; boundary=\"").Append(boundary).Append("\"\r\n\r\n");

            var html = !string.IsNullOrEmpty(mail.HTMLBody);
            text.Append("--").Append(boundary).Append("\r\n");
            text.Append("Content-Type: ").Append(html ? "text/html" : "text/plain").Append("; charset=utf-8\r\n");
            text.Append("Content-Transfer-Encoding: base64\r\n\r\n");
            text.Append(Base64(Encoding.UTF8.GetBytes((html ? mail.HTMLBody : mail.Body) ?? string.Empty))).Append("\r\n");

            foreach (var attachment in attachments.OfType<AttachmentClass>())
            {
                text.Append("--").Append(boundary).Append("\r\n");
                text.Append("Content-Type: application/octet-stream; name=\"").Append(EncodeHeader(attachment.FileName)).Append("\"\r\n");
                text.Append("Content-Transfer-Encoding: base64\r\n");
                text.Append("Content-Disposition: attachment; filename=\"").Append(EncodeHeader(attachment.FileName)).Append("\"\r\n\r\n");
                text.Append(Base64(attachment.Content)).Append("\r\n");
            }

            text.Append("--").Append(boundary).Append("--\r\n");
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
        }

        private static void AppendRecipients(StringBuilder text, string header, MailItem mail, OlMailRecipientType type)
        {
            var mailboxes = mail.Recipients.Cast<Recipient>()
                                .Where(r => r.Type == (int)type)
                                .Select(r => Mailbox(r.Name, AddressEntryClass.SmtpAddressOf(r.AddressEntry)))
                                .ToList();
            if (mailboxes.Count > 0)
            {
                text.Append(header).Append(": ").Append(string.Join(", ", mailboxes)).Append("\r\n");
            }
        }

        private static string Mailbox(string name, string address) =>
            string.IsNullOrEmpty(name) || name == address ? "<" + address + ">" : EncodeHeader(name) + " <" + address + ">";

        private static string EncodeHeader(string value) =>
            value.All(c => c >= 32 && c < 127) ? value : "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(value)) + "?=";

        private static string Base64(byte[] bytes) => Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
    }
}
