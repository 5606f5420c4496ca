/*
 * Derives an icon key for a search result from its content class rather than from a named
 * property, so the field's internal name is never consulted. ResolveIcon maps list and site
 * classes to fixed "sp_" names. Document items get a folder name or the file extension taken from
 * the result's URL. The constructor computes this once and stores the same string as both value
 * and display value, and SetValue is not supported.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.Restful.Shenanigans.Information.Search;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Search.FieldValues
{
    class DocIconTypeFieldValue : IFieldValue, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly SharePointSearchBaseItem _item;
        /// <summary>
        /// A path fragment showing that the result's Path points to a list display form rather than
        /// to the file itself.
        /// </summary>
        private const string UnHandledFileType = "/DispForm.aspx?ID=";

        /// <summary>
        /// Icon keys returned by ResolveIcon. ContentTypeFolder is never returned; it is only used
        /// as a prefix test on content type ids.
        /// </summary>
        private static class IconNames
        {
            public const string ContentTypeFolder = "0x0120";
            public const string Folder = "sp_folder";
            public const string Web = "sp_web";
            public const string GenericItem = "sp_icgen";
            public const string Announcement = "sp_itann";
            public const string Contact = "sp_itcontct";
            public const string Event = "sp_itevent";
            public const string Gantt = "sp_itgantt";
            public const string Generic = "sp_itgen";
            public const string Pictures = "sp_itil";
            public const string Links = "sp_itlink";
            public const string Tasks = "sp_ittask";
            public const string DocumentLibrary = "sp_itdl";
        }

        /// <summary>
        /// Returns either one of the IconNames keys or, for document classes, a file extension with
        /// its leading period.
        /// </summary>
        private static string ResolveIcon(SearchResultRow row)
        {
            switch (row.ContentClass)
            {
                case "STS_Web":
                case "STS_Site":
                    return IconNames.Web;
                case "STS_List_WebPageLibrary":
                case "STS_List_DocumentLibrary":
                case "STS_List_MySiteDocumentLibrary":
                    return IconNames.DocumentLibrary;
                case "STS_ListItem_WebPageLibrary":
                case "STS_ListItem_DocumentLibrary":
                case "STS_ListItem_MySiteDocumentLibrary":
                case "STS_Document":
                    // Content type ids that begin with the folder prefix mark folders even inside
                    // document libraries, so this check has to run before the extension lookups.
                    if (row.ContentTypeId.StartsWith(IconNames.ContentTypeFolder))
                    {
                        return IconNames.Folder;
                    }
                    // The fragment must occur after position 0. When it does, Path names a form
                    // page, so the extension comes from DefaultEncodingUrl instead. For example,
                    // Path ".../Forms/DispForm.aspx?ID=7" with DefaultEncodingUrl ".../plan.pdf"
                    // gives ".pdf".
                    if (row.Path.IndexOf(UnHandledFileType, StringComparison.CurrentCultureIgnoreCase) > 0)
                    {
                        return Path.GetExtension(row.DefaultEncodingUrl);
                    }
                    // Path.GetExtension returns the extension with its period, so
                    // ".../report.docx" gives ".docx". It returns an empty string when the last
                    // segment has no period.
                    return Path.GetExtension(row.Path);
                case "STS_List_GenericList":
                    return IconNames.Generic;
                case "STS_ListItem_GenericList":
                    return IconNames.GenericItem;
                case "STS_List_Links":
                case "STS_ListItem_Links":
                    return IconNames.Links;
                case "STS_List_Tasks":
                case "STS_ListItem_Tasks":
                    return IconNames.Tasks;
                case "STS_List_Events":
                case "STS_ListItem_Events":
                    return IconNames.Event;
                case "STS_List_Announcements":
                case "STS_ListItem_Announcements":
                    return IconNames.Announcement;
                case "STS_List_Contacts":
                case "STS_ListItem_Contacts":
                    return IconNames.Contact;
                case "STS_ListItem_GanttTasks":
                case "STS_List_GanttTasks":
                    return IconNames.Gantt;
                case "STS_List_PictureLibrary":
                case "STS_ListItem_PictureLibrary":
                    return IconNames.Pictures;
                // These two classes are listed explicitly but fall through to the same generic
                // item icon as any unknown class.
                case "STS_List_XMLForm":
                case "STS_ListItem_850":
                default:
                    return IconNames.GenericItem;
            }
        }

        private object _displayValue;
        private object _value;
        public DocIconTypeFieldValue(IField field, SharePointSearchBaseItem item)
        {
            _item = item;
            Field = field;
            ReadValuesFromItem();
        }
        public void ReadValuesFromItem()
        {
            // Value and display value are the same string, whether it is an icon name or an
            // extension.
            _displayValue = _value = ResolveIcon(_item.SourceItem);
        }

        public IField Field { get; }

        public Task<object> GetDisplayValue()
        {
            return Task.FromResult(_displayValue);
        }

        public Task SetValue(object value)
        {
            throw new NotSupportedException();
        }

        public Task<object> GetValue()
        {
            return Task.FromResult(_value);
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
