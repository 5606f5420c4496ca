/*
 * Turns a file extension or item-type code into an icon for WPF bindings. The value is normalised,
 * matched against a fixed table of extensions and other codes, and the chosen key is looked up as
 * an application resource.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    ///     Returns a different image depending on the filename extension
    /// </summary>
    class FileTypeToFilePath : IValueConverter
    {
        /// <summary>
        /// Any value is converted with ToString, and null falls back to the default icon. The
        /// result is null when the resource is missing or isn't an ImageSource.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ext = "Svg-Default";

            if (value != null)
            {
                ext = value.ToString();
                // Only an empty string is replaced here; whitespace-only text reaches the switch
                // and falls to the default case.
                if (!string.IsNullOrEmpty(ext))
                {
                    // All dots are removed, not only a leading one, so ".docx" becomes "docx" and
                    // "a.b" becomes "ab".
                    ext = ext.Replace(".", "");
                }
                else
                {
                    ext = "Svg-Default";
                }
            }

            // Matching ignores case through ToLower, so ".PDF" becomes "pdf" and maps to
            // "Svg-Pdf". Several extensions share a key: doc and docx, ppt and pptx, csv with xls
            // and xlsx, and jpg, jpeg, png and gif with "Svg-png".
            switch (ext.ToLower())
            {
                case "docx":
                    ext = "Svg-Doc";
                    break;
                case "doc":
                    ext = "Svg-Doc";
                    break;
                case "pptx":
                    ext = "Svg-Ppt";
                    break;
                case "ppt":
                    ext = "Svg-Ppt";
                    break;
                case "csv":
                    ext = "Svg-Xls";
                    break;
                case "xls":
                    ext = "Svg-Xls";
                    break;
                case "xlsx":
                    ext = "Svg-Xls";
                    break;
                case "jpg":
                    ext = "Svg-png";
                    break;
                case "jpeg":
                    ext = "Svg-png";
                    break;
                case "png":
                    ext = "Svg-png";
                    break;
                case "gif":
                    ext = "Svg-png";
                    break;
                case "pdf":
                    ext = "Svg-Pdf";
                    break;
                case "txt":
                    ext = "Svg-Txt";
                    break;
                case "eml":
                    ext = "Svg-eMail";
                    break;
                case "msg":
                    ext = "Svg-eMail";
                    break;
                case "folder":
                    ext = "Svg-Folder";
                    break;
                // The sp_ codes and svg- names map to resource keys rather than file extensions;
                // sp_icgen and any unknown text both give Svg-Default.
                case "sp_itdl":
                    ext = "Svg-Library";
                    break;
                case "sp_web":
                    ext = "Svg-SiteCollection";
                    break;
                case "sp_folder":
                    ext = "Svg-Folder";
                    break;
                case "sp_itgen":
                    ext = "Svg-List";
                    break;
                case "sp_icgen":
                    ext = "Svg-Default";
                    break;
                case "sp_itcontct":
                    ext = "Svg-Contact";
                    break;
                case "svg-teams":
                    ext = "Svg-Teams";
                    break;
                case "svg-teams-big":
                    ext = "Svg-Teams-Big";
                    break;
                case "sp_onedrive":
                    ext = "SVG-OnedriveDrawingImage";
                    break;
                case "sp_folder_big":
                    ext = "Svg-Folder-Big";
                    break;
                case "svg-folder-big":
                    ext = "Svg-Folder-Big";
                    break;
                default:
                    ext = "Svg-Default";
                    break;
            }

            // Resource keys compare case-sensitively, so "Svg-png" and "SVG-OnedriveDrawingImage"
            // must match the resource keys exactly as written.
            return (Application.Current.TryFindResource(ext) as System.Windows.Media.ImageSource);

        }

        /// <summary>
        ///     ConvertBack
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the bound value unchanged; there is no mapping from an icon back to an
            // extension.
            return value;
        }
    }
}
