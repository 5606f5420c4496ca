/*
 * Event data that carries a parent-folder link and a location link to event handlers.
 */
using System;

namespace Cytefen.Connect.Outlook.VSTOAddIn {
    public class OpenNavButtonArgs : EventArgs {
        public string ParentFolderLink { get; set; }
        public string LocationLink { get; set; }

        /// <summary>
        /// Stores both values as given, with no checks, so either may be null.
        /// </summary>
        public OpenNavButtonArgs(string folderUrl, string locationUrl) {
            ParentFolderLink = folderUrl;
            LocationLink = locationUrl;
        }
    }
}
