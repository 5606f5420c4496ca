/*
 * Holds the names of icons that are not tied to an extension, such as folder, listitem and
 * genericfile, as lowercase string constants, and exposes them all as a list. IconByCdnProvider
 * checks requested names against that list and falls back to listitem for anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Cytefen.Restful.Shenanigans.Browsing.Icons
{
    public class IconNames
    {
        public const string DesktopFolder = "desktopfolder";
        public const string DocSet = "docset";
        public const string DocumentsFolder = "documentsfolder";
        public const string FavoritesFolder = "favoritesfolder";
        public const string Folder = "folder";
        public const string GenericFile = "genericfile";
        public const string LinkedFolder = "linkedfolder";
        public const string ListItem = "listitem";
        public const string LoopWorkspace = "loopworkspace";
        public const string SpList = "splist";
        public const string Multiple = "multiple";
        public const string PbiApp = "pbiapp";
        public const string Photo360 = "photo360";
        public const string PicturesFolder = "picturesfolder";
        public const string SpoNews = "sponews";
        public const string SharedFolder = "sharedfolder";
        public const string PlayList = "playlist";
        public const string Sway = "sway";
        public const string VaultClosed = "vaultclosed";
        public const string VaultOpen = "vaultopen";
        public const string Video360 = "video360";

        /// <summary>
        /// Reflection picks every public static const string field, because IsLiteral together with
        /// !IsInitOnly leaves out static readonly fields. A new const added here joins the list
        /// automatically, but a static readonly field would not. GetFields gives no fixed order, so
        /// the order of the list should not be relied on.
        /// </summary>
        private static readonly Lazy<IReadOnlyList<string>> LazyTypes = new(
            () => typeof(IconNames)
                .GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(string))
                .Select(x => (string)x.GetRawConstantValue())
                .ToList());

        public static IReadOnlyList<string> GetList() => LazyTypes.Value;
    }
}
