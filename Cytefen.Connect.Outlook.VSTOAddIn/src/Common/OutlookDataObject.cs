using System;
using System.IO;
using System.Text;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Common
{
    /// <summary>
    /// Reads what Outlook puts on a drag: for mails and attachments dragged out of Outlook the
    /// "FileGroupDescriptor" (ANSI) and "FileGroupDescriptorW" (Unicode) formats hold a
    /// FILEGROUPDESCRIPTOR, which this class turns into the list of file names; any other format
    /// is read from the dropped data as it is.
    /// </summary>
    public class OutlookDataObject
    {
        private readonly System.Windows.IDataObject _dataObject;

        public OutlookDataObject(System.Windows.IDataObject dataObject)
        {
            _dataObject = dataObject;
        }

        /// <summary>
        /// The file names of the dragged items (string[]) for the two descriptor formats, null
        /// when the drag has no descriptor; the dropped data in that format otherwise.
        /// </summary>
        public object GetData(string format)
        {
            switch (format)
            {
                case "FileGroupDescriptor":
                    return FileGroupDescriptor.ReadFileNames(_dataObject.GetData(format) as Stream, false);
                case "FileGroupDescriptorW":
                    return FileGroupDescriptor.ReadFileNames(_dataObject.GetData(format) as Stream, true);
                default:
                    return _dataObject.GetData(format);
            }
        }
    }

    /// <summary>
    /// The FILEGROUPDESCRIPTOR(W) that Outlook puts on a drag of mails or attachments.
    /// </summary>
    internal static class FileGroupDescriptor
    {
        // FILEDESCRIPTOR: dwFlags, clsid, sizel, pointl, dwFileAttributes, three FILETIMEs and the
        // two size DWORDs (72 bytes) before cFileName[MAX_PATH].
        private const int FileDescriptorHeaderSize = 72;
        private const int MaxPath = 260;

        /// <summary>
        /// The names in a FILEGROUPDESCRIPTOR(W): a count, then one FILEDESCRIPTOR per item whose
        /// cFileName is a zero-terminated MAX_PATH field of ANSI or UTF-16 characters.
        /// </summary>
        public static string[] ReadFileNames(Stream stream, bool unicode)
        {
            if (stream == null)
            {
                return null;
            }

            var reader = new BinaryReader(stream);
            int count = reader.ReadInt32();
            int nameSize = unicode ? MaxPath * 2 : MaxPath;
            Encoding encoding = unicode ? Encoding.Unicode : Encoding.Default;
            var fileNames = new string[count];
            for (int i = 0; i < count; i++)
            {
                reader.ReadBytes(FileDescriptorHeaderSize);
                string name = encoding.GetString(reader.ReadBytes(nameSize));
                int end = name.IndexOf('\0');
                fileNames[i] = end < 0 ? name : name.Substring(0, end);
            }

            return fileNames;
        }
    }
}
