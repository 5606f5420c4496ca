using System.IO;
using System.Text;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Xunit;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Tests
{
    // Rules of the upload of dropped mails and attachments that run without WPF.
    public class UploadRulesTests
    {
        [Fact]
        public void DroppedOutlookItemsAreNamedFromTheirFileGroupDescriptorInBothFormats()
        {
            Assert.Equal(new[] { "Report.pdf", "Offer 42.msg" },
                FileGroupDescriptor.ReadFileNames(Descriptor(true, "Report.pdf", "Offer 42.msg"), true));
            Assert.Equal(new[] { "Invoice.xlsx" },
                FileGroupDescriptor.ReadFileNames(Descriptor(false, "Invoice.xlsx"), false));
            Assert.Null(FileGroupDescriptor.ReadFileNames(null, false)); // no descriptor: not an Outlook drag
        }

        // A FILEGROUPDESCRIPTOR(W) as Outlook writes it: the count, then per item 72 bytes of
        // flags, sizes and times and a zero-padded MAX_PATH name.
        private static Stream Descriptor(bool unicode, params string[] names)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(names.Length);
            foreach (var name in names)
            {
                writer.Write(new byte[72]);
                var field = new byte[unicode ? 520 : 260];
                var bytes = (unicode ? Encoding.Unicode : Encoding.ASCII).GetBytes(name);
                bytes.CopyTo(field, 0);
                writer.Write(field);
            }

            stream.Position = 0;
            return stream;
        }
    }
}
