using System.Text;
using System.Windows;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Common
{
    /// <summary>
    /// Puts a link on the clipboard twice: as HTML (pasted into mails and documents as a link) and as plain text.
    /// Used by TopBarAndContainer's "copy folder path" menu items.
    /// </summary>
    public static class ClipboardHelper
    {
        private const string Header =
            "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
        private const string HtmlStart = "<html><body>\r\n<!--StartFragment-->";
        private const string HtmlEnd = "<!--EndFragment-->\r\n</body></html>";

        public static void CopyToClipboard(string html, string plainText)
        {
            var data = new DataObject();
            data.SetData(DataFormats.Html, ToClipboardHtml(html));
            data.SetData(DataFormats.UnicodeText, plainText ?? string.Empty);
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// The CF_HTML format: a header giving the byte offsets (UTF-8) of the document and of the fragment.
        /// </summary>
        internal static string ToClipboardHtml(string html)
        {
            var encoding = Encoding.UTF8;
            int headerLength = string.Format(Header, 0, 0, 0, 0).Length;
            int startHtml = headerLength;
            int startFragment = startHtml + encoding.GetByteCount(HtmlStart);
            int endFragment = startFragment + encoding.GetByteCount(html ?? string.Empty);
            int endHtml = endFragment + encoding.GetByteCount(HtmlEnd);
            return string.Format(Header, startHtml, endHtml, startFragment, endFragment) + HtmlStart + html + HtmlEnd;
        }
    }
}
