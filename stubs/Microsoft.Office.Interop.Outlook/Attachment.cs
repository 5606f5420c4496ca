// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// the attachments of a mail item, each keeping its file name and content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public interface Attachments : IEnumerable
    {
        int Count { get; }
    }

    public interface Attachment
    {
        string FileName { get; }

        OlAttachmentType Type { get; }

        PropertyAccessor PropertyAccessor { get; }

        void SaveAsFile(string Path);
    }

    public class AttachmentsClass : Attachments
    {
        private readonly List<Attachment> _attachments = new List<Attachment>();

        public int Count => _attachments.Count;

        /// <summary>Attaches the file at <paramref name="Source"/> (a path), as in Outlook.</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Outlook also accepts an Outlook item as Source; this cast throws
            // InvalidCastException for one. Position is ignored.
            var path = (string)Source;
            var type = Type is OlAttachmentType t ? t : OlAttachmentType.olByValue;
            var attachment = new AttachmentClass(Path.GetFileName(path), File.ReadAllBytes(path), type, DisplayName as string);
            _attachments.Add(attachment);
            return attachment;
        }

        internal void Clear() => _attachments.Clear();

        internal void AddRange(IEnumerable<Attachment> attachments) => _attachments.AddRange(attachments);

        public IEnumerator GetEnumerator() => _attachments.ToArray().GetEnumerator();
    }

    public class AttachmentClass : Attachment
    {
        internal AttachmentClass(string fileName, byte[] content, OlAttachmentType type, string displayName)
        {
            FileName = fileName;
            Content = content;
            Type = type;
            DisplayName = displayName ?? fileName;
            // Starts empty, so GetProperty throws for every property, unlike Outlook, which
            // reports the attachment's own MAPI properties.
            PropertyAccessor = new PropertyAccessorClass();
        }

        internal byte[] Content { get; }

        public string FileName { get; }

        public string DisplayName { get; }

        public OlAttachmentType Type { get; }

        public PropertyAccessor PropertyAccessor { get; }

        public void SaveAsFile(string Path) => File.WriteAllBytes(Path, Content);
    }
}
