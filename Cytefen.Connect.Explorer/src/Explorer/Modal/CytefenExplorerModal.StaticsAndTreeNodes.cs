/*
 * Holds the static state and nested types the explorer modal shares: a logger, a one-slot
 * semaphore, a dependency property for refiner data, default sort orders, name sets and XML
 * element names. GetDefaultSortFieldInternalNames picks one of two sort-field lists by location
 * type. SiteNode and its base TreeViewItemBase model a site tree whose selection, expansion and
 * load-on-demand flags notify bound views through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.SharePoint.LocationInfo;


namespace Cytefen.Connect.Explorer.Modal
{
    public partial class CytefenExplorerModal : UserControl
    {
        #region private variables
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        /// <summary>
        /// Starts with one free slot and allows at most one, so only one caller holds it at a time;
        /// being static, it is shared by every instance of the modal.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlimQueryResults = new SemaphoreSlim(1, 1);
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Registered with a null default, so the collection stays null until something assigns it.
        /// </summary>
        public static readonly DependencyProperty RefinerDataCollectionProperty =
            DependencyProperty.Register("RefinerDataCollection", typeof(ObservableCollection<RefinerDataViewModel>), typeof(CytefenExplorerModal), new PropertyMetadata(null));

        #endregion

        #region Sorting and filtering

        private static readonly IReadOnlyList<string> DefaultSortFieldInternalNamesInOrderOfPriority = new[] { "CaseNo", "Title", "FileLeafRef" };
        private static readonly IReadOnlyList<string> DefaultSortFieldInternalNamesInOrderOfPriorityForLibrary = new[] { "FileLeafRef", "Title" };
        /// <summary>
        /// Uses the default string comparer, so membership checks are exact and case-sensitive.
        /// </summary>
        private static readonly HashSet<string> SiteAssetNames = new HashSet<string>(new[] { "Site Assets", "Nettstedsobjekter" });
        private static readonly HashSet<string> SillyColumnsWeShouldHide = new HashSet<string>(new[] { "NewDocumentsFromNonResponsible" });
        /// <summary>
        /// Kept in ticks: one minute is 600,000,000 ticks of 100 nanoseconds each.
        /// </summary>
        private static readonly long DuplicateTreeViewLoadProtectionTimeLimit = TimeSpan.FromMinutes(1).Ticks;

        /// <summary>
        /// Only SharePointLocationType.List gets the three-field order starting with CaseNo, and
        /// every other location type falls back to the two-field order starting with FileLeafRef.
        /// Each call returns the same shared arrays.
        /// </summary>
        private static IReadOnlyList<string> GetDefaultSortFieldInternalNames(SharePointLocationType locationType)
        {
            if (locationType == SharePointLocationType.List)
            {
                return DefaultSortFieldInternalNamesInOrderOfPriority;
            }
            return DefaultSortFieldInternalNamesInOrderOfPriorityForLibrary;
        }

        #endregion

        #region Nested types

        private static class Names
        {
            /// <summary>
            /// Each string converts implicitly to an XName with no namespace, so these match only
            /// unqualified elements.
            /// </summary>
            public static readonly XName LocationInformationBuilder = "LocationInformationBuilder";
            public static readonly XName ViewScope = "ViewScope";
            public static readonly XName Query = "Query";
            public static readonly XName Filter = "Filter";
            public static readonly XName OrderBy = "OrderBy";
            public static readonly XName ViewFields = "ViewFields";
        }

        /// <summary>
        /// Only the three flags inherited from TreeViewItemBase raise PropertyChanged, so bindings
        /// are not told when the properties declared here change.
        /// </summary>
        public class SiteNode : TreeViewItemBase
        {
            public SiteNode()
            {
                // Starts non-null so children can be added at once, though the public setter can
                // still replace it.
                Children = new ObservableCollection<SiteNode>();
            }

            public string Name { get; set; }
            public string LocationUrl { get; set; }
            public string Icon { get; set; }
            public Favorite Favorite { get; set; }
            public Visibility IsImageVisible { get; set; }
            public ObservableCollection<SiteNode> Children { get; set; }
            public string Parent { get; set; }
            public bool IsBold { get; set; }
            public string Url { get; set; }
            public FolderViewModel FolderViewModel { get; set; }
        }

        public class TreeViewItemBase : INotifyPropertyChanged
        {
            private bool _isSelected;
            private bool _isExpanded;
            private bool _isLoadOnDemandEnabled;

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    // Comparing first means that assigning the current value raises no event.
                    if (value != _isSelected)
                    {
                        _isSelected = value;
                        NotifyPropertyChanged("IsSelected");
                    }
                }
            }

            public bool IsExpanded
            {
                get { return _isExpanded; }
                set
                {
                    if (value != _isExpanded)
                    {
                        _isExpanded = value;
                        NotifyPropertyChanged("IsExpanded");
                    }
                }
            }

            public bool IsLoadOnDemandEnabled
            {
                get { return _isLoadOnDemandEnabled; }
                set
                {
                    if (value != _isLoadOnDemandEnabled)
                    {
                        _isLoadOnDemandEnabled = value;
                        NotifyPropertyChanged("IsLoadOnDemandEnabled");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The null check makes this do nothing when no handler is attached. propName must
            /// match the property name exactly for bindings to refresh.
            /// </summary>
            public void NotifyPropertyChanged(string propName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propName));
                }
            }
        }

        #endregion

    }
}
