/*
 * WPF value converter that turns a file extension or item-kind string into an ImageSource from the
 * application's resources. The input is turned into a string and its dots are removed. It is then
 * lowercased and mapped through a fixed table to a resource key, and any value not in the table
 * falls back to "Svg-Default". The image stored under that key is returned, and ConvertBack hands
 * its value back unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Cytefen.Connect.Explorer.Converter
{
    public class FileTypeToFilePath : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null input keeps this default key. The switch then sends it to the default case,
            // which yields the same key.
            string path = "Svg-Default";
            if (value != null)
            {
                path = value.ToString();
                if (!string.IsNullOrEmpty(path))
                {
                    // Every dot is removed, so ".docx" becomes "docx", but "my.file.pdf" becomes
                    // "myfilepdf" and falls to the default icon.
                    path = path.Replace(".", "");
                }
                else
                {
                    path = "Svg-Default";
                }
            }

            // The result of this lookup survives only if the lookup in the try block below throws.
            // Every switch branch reassigns path, so that later lookup otherwise replaces it.
            var iconPath = Application.Current.TryFindResource(path) as System.Windows.Media.ImageSource;

            // Matching ignores case: "PDF" becomes "pdf" and maps to "Svg-Pdf". The "svg-teams"
            // cases are also written in lowercase so that they can match here.
            switch (path.ToLower())
            {
                ///office icons
                case "docx":
                    path = "Svg-Doc";
                    break;
                case "doc":
                    path = "Svg-Doc";
                    break;
                case "pptx":
                    path = "Svg-Ppt";
                    break;
                case "ppt":
                    path = "Svg-Ppt";
                    break;
                case "csv":
                    path = "Svg-Xls";
                    break;
                case "xls":
                    path = "Svg-Xls";
                    break;
                case "xlsx":
                    path = "Svg-Xls";
                    break;
                case "jpg":
                    path = "Svg-png";
                    break;
                case "jpeg":
                    path = "Svg-png";
                    break;
                case "png":
                    path = "Svg-png";
                    break;
                case "gif":
                    path = "Svg-png";
                    break;
                case "pdf":
                    path = "Svg-Pdf";
                    break;
                case "txt":
                    path = "Svg-Txt";
                    break;
                case "eml":
                    path = "Svg-eMail";
                    break;
                case "msg":
                    path = "Svg-eMail";
                    break;
                case "folder":
                    path = "Svg-Folder";
                    break;
                case "sp_itdl":
                    path = "Svg-Library";
                    break;
                case "sp_web":
                    path = "Svg-SiteCollection";
                    break;
                case "sp_folder":
                    path = "Svg-Folder";
                    break;
                case "sp_itgen":
                    path = "Svg-List";
                    break;
                case "sp_icgen":
                    path = "Svg-Default";
                    break;
                case "sp_itcontct":
                    path = "Svg-Contact";
                    break;
                case "svg-teams":
                    path = "Svg-Teams";
                    break;
                case "svg-teams-big":
                    path = "Svg-Teams-Big";
                    break;
                case "sp_onedrive":
                    path = "SVG-OnedriveDrawingImage";
                    break;
                default:
                    path = "Svg-Default";
                    break;
            }
            // If the key has no resource, or the resource is not an ImageSource, the "as" cast
            // yields null and the converter returns null.
            try
            {
                iconPath = Application.Current.TryFindResource(path) as System.Windows.Media.ImageSource;
            }
            catch
            {
            }
            
            return iconPath;
        }
        /// <summary>
        /// There is no reverse mapping from icon to type, so the bound value passes through as is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
