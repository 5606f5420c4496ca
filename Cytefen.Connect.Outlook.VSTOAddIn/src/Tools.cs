using System;
using System.Linq;
using System.Text;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Generic tools that don't have class scope
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Gets initials from names. Matches all characters following a space and strips spaces.
        /// </summary>
        /// <param name="name">name to grab initials from</param>
        /// <returns>2 or less initial characters</returns>
        public static string GetInitials(string name)
        {

            if (string.IsNullOrWhiteSpace(name))
            {
                return "";
            }


            //let's clean up name of '.' and ','
            name = name.Replace(".", " ");
            name = name.Replace(",", " ");
            //clean up extra spaces
            while (name.Contains("  "))
            {
                name = name.Replace("  ", " "); //one space
            }

            // A name made only of dots and commas becomes blank after the replacements, so it is
            // checked again.
            if (string.IsNullOrWhiteSpace(name))
            {
                return "";
            }

            var initials = ""; //default
            try
            {
                var nameParts = name.Split(' ');
                if (nameParts.Length < 1)
                {
                    return "";
                }

                var sb = new StringBuilder();
                foreach (var part in nameParts)
                {
                    var nameTrim = part.Trim();
                    if (nameTrim.Length > 0)
                    {
                        sb.Append(nameTrim[0]);
                    }
                }
                // Only the first two word starts are kept. For example, "Smith, John A." gives
                // "SJ".
                initials = sb.ToString(); //preserves the case

                //let's limit to 2 chars
                if (initials.Length > 2)
                {
                    initials = initials.Substring(0, 2);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error creating initials from '{name}': {e}");
            }

            return initials;
        } //GetInitials

        /// <summary>
        /// Removing all kinds of problematic characters off a filename
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string SanitizeFileName(string filename)
        {
            var unwantedCharacters = "\\/:*?\"<>|#'\t♪◙";
            // Each listed character is replaced by a space instead of being removed, so the length
            // of the name stays the same. A null filename throws here.
            filename = unwantedCharacters.ToCharArray().Aggregate(
                filename, (current, c) => current.Replace(c, ' '));
            //Attachment names should not start with whitespace
            return filename.TrimStart();
        }

        /// <summary>
        /// Reports file size from KB, MB, Bytes in float format
        /// </summary>
        /// <param name="mailSize"></param>
        /// <returns></returns>
        public static string GetAttachmentSize(int mailSize)
        {
            string[] sizes = { " Bytes", " KB", " MB" };
            int order = 0;
            decimal d = mailSize;
            // Dividing by 1024 happens only while the rounded quotient is at least 1, so the shown
            // number always stays at or above one of the next unit.
            while (order < sizes.Length - 1 && Math.Round(d / 1024) >= 1)
            {
                d /= 1024;
                order++;
            }
            // Values from 1024 up to 1535 stay in the lower unit, because Math.Round(d / 1024)
            // must reach 1 before dividing. For example, 1500 gives "1,500.0 Bytes" and 2048 gives
            // "2.0 KB". MB is the last unit, so larger sizes keep growing in MB.
            string attachmentDescription = string.Format("{0:n1}{1}", d, sizes[order]);
            return attachmentDescription;
        } //GetAttachmentSize

        /// <summary>
        /// Converts clientId of int to a legacy string
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        internal static string GetClientId(int clientId)
        {
            var result = string.Empty;
            //if client link is not zero, populate unique client id
            if (clientId <= 0)
            {
                return result;
            }

            const int maxIdLength = 7;           
            // PadLeft only pads and never truncates, so ids longer than seven digits give a longer
            // code. For example, 42 gives "I0000042".
            var uniqueId = clientId.ToString().PadLeft(maxIdLength, '0');
            result = "I" + uniqueId;
            return result;
        } //GetClientId

        /// <summary>
        /// Static function to get an Image source for Saved Docs and Attachments 
        /// </summary>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource GetIconImageSourceForFile(string fileType)
        {
            //update fileType in case we have noisy inputs
            var key = "Image-File";//default value
            // The match is case-sensitive. Any unmatched or null value keeps the "Image-File"
            // default, and "xls" has no case here.
            switch (fileType)
            {
                case "eml":
                case "msg":
                    key = "Image-Mail";
                    break;
                case "doc":
                case "docx":
                    key = "Image-Doc";
                    break;
                case "xlsx":
                    key = "Image-Xls";
                    break;
                case "csv":
                    key = "Image-Xls";
                    break;
                case "pptx":
                case "ppt":
                    key = "Image-Ppt";
                    break;
                case "zip":
                    key = "Image-Zip";
                    break;
                case "pdf":
                    key = "Image-Pdf";
                    break;
                case "txt":
                    key = "Image-Txt";
                    break;
                case "jpg":
                case "jpeg":
                case "png":
                case "jfif":
                case "gif":
                    key = "Image-Default";
                    break;
            }

            // TryFindResource returns null when the key is not in the application resources, so
            // callers may get null. This line also needs a running WPF Application.Current.
            var resource = System.Windows.Application.Current.TryFindResource(key) as System.Windows.Media.ImageSource;
            return resource;
        } //GetIconImageSourceForFile

        /// <summary>
        /// Based on fileType, this gives you the IconKey we need
        /// </summary>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource GetIconKey(string fileType)
        {
            // The match is case-sensitive, so "PDF" or ".pdf" gets no mapping and ends up with the
            // "Image-File" key.
            switch (fileType)
            {
                case "eml":
                case "msg":
                    fileType = "Mail";
                    break;
                case "docx":
                case "doc":
                    fileType = "Doc";
                    break;
                case "xlsx":
                case "xls":
                    fileType = "Xls";
                    break;
                case "csv":
                    fileType = "Xls";
                    break;
                case "pptx":
                case "ppt":
                    fileType = "Ppt";
                    break;
                case "zip":
                    fileType = "Zip";
                    break;
                case "txt":
                    fileType = "Txt";
                    break;
                case "pdf":
                    fileType = "Pdf";
                    break;
                case "jpg":
                case "jpeg":
                case "png":
                case "jfif":
                case "gif":
                    fileType = "Default";
                    break;
            }

            string[] iconsArray = { "Mail", "Doc", "Xls", "Ppt", "Default", "Zip", "Pdf", "Txt" };
            // Any extension that is not mapped, and any value that is already a mapped name such
            // as "Mail", falls through to the generic file icon unless it matches iconsArray
            // exactly.
            if (!iconsArray.Contains(fileType))
            {
                fileType = "File";
            }

            var key = "Image-";
            // fileType is already "File" or one of the names in iconsArray at this point, so the
            // empty-string check cannot change the key.
            key += fileType == string.Empty ? "File" : fileType;
            var resource = System.Windows.Application.Current.TryFindResource(key) as System.Windows.Media.ImageSource;
            return resource;
        } //GetIconKey

        /// <summary>
        /// Returns true if fileType is an image file
        /// </summary>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static bool IsImage(string fileType)
        {
            // A null fileType throws here. Callers pass the extension without a dot, such as
            // "png".
            fileType = fileType.ToLower();
            string[] iconsArray = { "jpg", "jpeg", "png", "bmp", "gif", "tiff", "svg" };
            return iconsArray.Contains(fileType);
        } //IsImage

        public static string GetTheFileName(string fileDetails)
        {
            // Only '/' is treated as a separator, so backslash paths come back whole. A trailing
            // '/' gives an empty string.
            return fileDetails.Split('/').Last(); // Gets the path of the file name 
        }

    } //class Tools
} //ns
