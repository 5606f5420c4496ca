/*
 * Turns a file extension or item-type tag into an icon by looking up an image resource in the
 * application's resources. The value is turned into a string, stripped of dots, lowercased and
 * matched against known extensions and tags. A match picks a resource key, and anything
 * unrecognized falls back to the default icon key. ConvertBack passes the value through unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace Cytefen.Connect.WpfControls.Converter
{
    class FileTypeToFilePath : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Null input keeps this default key, and an empty string is given the same key below.
            string fileType = "Svg-Default";
            if (value != null)
            {
                fileType = value.ToString();

                // Every dot is removed, not just a leading one: ".docx" becomes "docx", while
                // "a.pdf" becomes "apdf" and matches no case.
                if (!string.IsNullOrEmpty(fileType))
                    fileType = fileType.Replace(".", "");
                else
                    fileType = "Svg-Default";
            }
            // Matching ignores case: ".PDF" becomes "PDF", is lowercased to "pdf" and selects
            // "Svg-Pdf".
            switch (fileType.ToLower())
            {
                case "docx":
                    fileType = "Svg-Doc";
                    break;
                case "doc":
                    fileType = "Svg-Doc";
                    break;
                case "pptx":
                    fileType = "Svg-Ppt";
                    break;
                case "ppt":
                    fileType = "Svg-Ppt";
                    break;
                case "csv":
                    fileType = "Svg-Xls";
                    break;
                case "xls":
                    fileType = "Svg-Xls";
                    break;
                case "xlsx":
                    fileType = "Svg-Xls";
                    break;
                case "jpg":
                    fileType = "Svg-png";
                    break;
                case "jpeg":
                    fileType = "Svg-png";
                    break;
                case "png":
                    fileType = "Svg-png";
                    break;
                case "gif":
                    fileType = "Svg-png";
                    break;
                case "pdf":
                    fileType = "Svg-Pdf";
                    break;
                case "txt":
                    fileType = "Svg-Txt";
                    break;
                case "eml":
                    fileType = "Svg-eMail";
                    break;
                case "msg":
                    fileType = "Svg-eMail";
                    break;
                // Some cases take an icon key itself, such as "Svg-Folder", and map it back to
                // that same key.
                case  "svg-folder":
                    fileType = "Svg-Folder";
                    break;
                case "folder":
                    fileType = "Svg-Folder";
                    break;
                case "sp_itdl":
                    fileType = "Svg-Library";
                    break;
                case "sp_web":
                    fileType = "Svg-SiteCollection";
                    break;
                case "sp_folder":
                    fileType = "Svg-Folder";
                    break;
                case "sp_itgen":
                    fileType = "Svg-List";
                    break;
                // This tag maps to the default key explicitly, which is the same result an unknown
                // value gets.
                case "sp_icgen":
                    fileType = "Svg-Default";
                    break;
                case "sp_itcontct":
                    fileType = "Svg-Contact";
                    break;
                case "svg-teams":
                    fileType = "Svg-Teams";
                    break;
                case "svg-teams-big":
                    fileType = "Svg-Teams-Big";
                    break;
                case "sp_onedrive":
                    fileType = "SVG-OnedriveDrawingImage";
                    break;
                case "sp_folder_big":
                    fileType = "Svg-Folder-Big";
                    break;
                case "svg-folder-big":
                    fileType = "Svg-Folder-Big";
                    break;
                // Unknown extensions, for example "zip", fall back to the default icon key.
                default:
                    fileType = "Svg-Default";
                    break;
            }
            // Returns null when no resource has this key, or when the resource found is not an
            // ImageSource.
            return Application.Current.TryFindResource(fileType) as System.Windows.Media.ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return value;
        }
    }
}
