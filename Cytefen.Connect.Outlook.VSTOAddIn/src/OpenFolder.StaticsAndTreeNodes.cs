/*
 * Holds the OpenFolder control's shared static state: its dependency properties, default sort
 * field lists, name sets, a single-slot semaphore and a one-minute duplicate-load window kept in
 * ticks (600,000,000). It also holds two UI event handlers and the node types bound to the
 * quick-access tree. Toggling a refiner checkbox updates the _selectedRefiners map, rebuilds the
 * refiner selection on the form state, empties the location path lists and starts a new search.
 * Selecting a quick-access node opens it. SiteNode inherits change notification for selection,
 * expansion and load-on-demand from TreeViewItemBase.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.RefinerOptions;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query.Refiner;
using JetBrains.Annotations;
using Telerik.Windows;
using Telerik.Windows.Controls;
using CheckBox = System.Windows.Controls.CheckBox;
using RoutedEventArgs = System.Windows.RoutedEventArgs;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class OpenFolder : UserControl
    {
        /// <summary>
        /// Registered with a null default, so the property reads null until a view model is
        /// assigned.
        /// </summary>
        [NotNull]
        public static readonly DependencyProperty NavigateQuickAccessViewModelProperty
            = DependencyProperty.Register(
                "NavigateQuickAccessViewModel",
                typeof(NavigateQuickAccessViewModel),
                typeof(OpenFolder),
                new PropertyMetadata(null));

        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// An initial and maximum count of one admits at most one holder at a time, and being
        /// static it is shared by every OpenFolder instance.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlimQueryResults = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Contains the available refiners,
        /// </summary>
        public static readonly DependencyProperty RefinerDataCollectionProperty = DependencyProperty.Register(nameof(RefinerDataCollection),
            typeof(ObservableCollection<RefinerDataViewModel>),
            typeof(OpenFolder),
            new PropertyMetadata(default(ObservableCollection<RefinerDataViewModel>)));

        /// <summary>
        /// Controls the loading panel in this application.
        /// </summary>
        public static readonly DependencyProperty LoaderViewModelProperty = DependencyProperty.Register(nameof(LoaderViewModel), typeof(LoaderViewModel), typeof(OpenFolder),
            new PropertyMetadata(defaultValue: null));

        /// <summary>
        /// The internal names of the fields we prefer to sort by, in order of priority.
        /// </summary>
        [NotNull, ItemNotNull]
        private static readonly IReadOnlyList<string> DefaultSortFieldInternalNamesInOrderOfPriority
            = new[]
            {
                "CaseNo", 
                "Title", 
                "FileLeafRef"
            };

        /// <summary>
        /// The internal names of the fields we prefer to sort by, in order of priority for library search.
        /// </summary>
        [NotNull, ItemNotNull]
        private static readonly IReadOnlyList<string> DefaultSortFieldInternalNamesInOrderOfPriorityForLibrary
            = new[]
            {
                "FileLeafRef",
                "Title"
            };

        /// <summary>
        /// The site asset names in the supported languages.
        /// </summary>
        [NotNull]
        private static readonly HashSet<string> SiteAssetNames = new HashSet<string>(new[]
        {
            "Site Assets", // eng
            "Nettstedsobjekter" // no
        });

        /// <summary>
        /// Columns that are always hidden.
        /// </summary>
        [NotNull]
        private static readonly HashSet<string> SillyColumnsWeShouldHide = new HashSet<string>(new[]
        {
            "NewDocumentsFromNonResponsible"
        });

        /// <summary>
        /// The amount of time within which repeated tree view load requests are suppressed.
        /// </summary>
        private static readonly long DuplicateTreeViewLoadProtectionTimeLimit
            = TimeSpan.FromMinutes(1)
                .Ticks;

        /// <summary>
        /// Rebuilds the whole refiner selection from the _selectedRefiners map on every toggle,
        /// then starts a fresh search. The map is keyed by the refiner's Type and holds its
        /// RefinerName.
        /// </summary>
        private async void RefinerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Stays null when the checkbox has no IRefinerData context, in which case the rebuild
            // loop adds nothing.
            IReadOnlyList<IRefinerEntry> refiners = null;
            RefinerEntryCollection _refsRefiner = new RefinerEntryCollection();
            var currentBox = (CheckBox)sender;
            // When DataContext is not IRefinerData, context is null: the map is left unchanged,
            // but the selection is still replaced and the search still runs.
            IRefinerData context = ((CheckBox)sender)?.DataContext as IRefinerData;
            if (context != null)
            {
                refiners = context.Refiners;
            }

            // IsChecked is a nullable bool, so an indeterminate box (null) falls to the removal
            // branch like an unchecked one.
            if (context != null && currentBox.IsChecked == true)
            {
                // Re-checking a box with the same Type overwrites the stored name instead of
                // adding a second entry.
                _selectedRefiners.AddOrUpdate(context.Type, context.RefinerName, (k ,v) => context.RefinerName);
            }
            else if (context != null)
            {
                _selectedRefiners.TryRemove(context.Type, out _);
            }    

            // Only the entries of the box just toggled are searched. A stored pair contributes
            // when an entry's Name equals the stored name and a value's Title equals the stored
            // key. For example, key "Pdf" with name "FileType" adds the value titled "Pdf" under
            // the entry named "FileType".
            foreach (var selectedRefinerRow in _selectedRefiners)
            {
                if (refiners != null)
                {
                    foreach (IRefinerEntry refId in refiners)
                    {
                        if (refId.Name == selectedRefinerRow.Value)
                        {
                            foreach (IRefinerValue selectedRefiner in refId.Values)
                            {
                                if (selectedRefiner.Title == selectedRefinerRow.Key)
                                {
                                    _refsRefiner.AddRefiner(selectedRefiner);
                                }
                            }
                        }
                    }
                }
            }              

            // Assigning a new collection replaces the earlier selection rather than merging with
            // it.
            _formStateHandler.Current.RefinerSelection = _refsRefiner;
            // The three path lists are emptied before the search is awaited, so they are already
            // cleared while it runs.
            FileLocationPathList.Clear();
            FolderLocationPathList.Clear();
            FileFolderLocationPathList.Clear();
            DisableTopBarMenuView();
            await SearchDataAndUpdateGridAsync(true, false);
        }

        /// <summary>
        /// A null selection is ignored. A selected item that is not a SiteNode makes the cast
        /// throw. Being async void, any exception from the awaited call is raised on the UI context
        /// rather than returned to a caller.
        /// </summary>
        private async void trvQuickAccess_Selected(object sender, RadRoutedEventArgs e)
        {
            SiteNode selectedItem = (SiteNode)((RadTreeView)sender).SelectedItem;
            if (selectedItem != null)
            {
                await OpenQuickAccessItem(selectedItem);
            }
        }

        /// <summary>
        /// A List location gets CaseNo, Title, FileLeafRef; every other location type gets
        /// FileLeafRef, Title. For example, a document library would try FileLeafRef first.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        private static IReadOnlyList<string> GetDefaultSortFieldInternalNames([NotNull] Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationType locationType)
        {
            return locationType == Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationType.List
                ? DefaultSortFieldInternalNamesInOrderOfPriority
                : DefaultSortFieldInternalNamesInOrderOfPriorityForLibrary;
        }

        private void HideProgressBarHandler()
        {
            HideProgressBar();
        }

        /// <summary>
        /// Each name is converted implicitly from a string, so none carries an XML namespace and
        /// they match only elements that have no namespace.
        /// </summary>
        private static class Names
        {
            public static readonly XName LocationInformationBuilder
                = "LocationInformationBuilder";

            public static readonly XName ViewScope
                = "ViewScope";

            public static readonly XName Query
                = "Query";

            public static readonly XName Filter
                = "Filter";

            public static readonly XName OrderBy
                = "OrderBy";

            public static readonly XName ViewFields
                = "ViewFields";
        }

        /// <summary>
        /// Tree node for the quick-access view. Only the base-class properties raise change
        /// notifications, so UI bound to these auto-properties won't refresh when they are changed
        /// after binding.
        /// </summary>
        public class SiteNode : TreeViewItemBase
        {
            public SiteNode()
            {
                // Children starts as an empty collection, so a new node can be enumerated without
                // a null check.
                this.Children = new ObservableCollection<SiteNode>();
            }

            public string Name { get; set; }
            
            public string LocationUrl { get; set; }

            public string Icon { get; set; }

            public Favorite Favorite { get; set; }
            
            public Visibility IsImageVisible { get; set; }
            
            public ObservableCollection<SiteNode> Children { get; set; }
            
            public string Parent { get; set; }

            /// <summary>List Container nodes are items with Bold Text</summary>
            public bool IsBold { get; set; }
            
            public string Url { get; set; }
            public FolderViewModel FolderViewModel { get; set; }
        }

        /// <summary>
        /// Base for tree nodes, giving two-way-bindable selection, expansion and load-on-demand
        /// flags.
        /// </summary>
        public class TreeViewItemBase : INotifyPropertyChanged
        {
            bool _isSelected;
            bool _isExpanded;
            bool _isLoadOnDemandEnabled;

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    // Raises PropertyChanged only on an actual change, so setting the same value
                    // again fires no event.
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

            public void NotifyPropertyChanged(String propName)
            {
                // With no subscribers nothing is raised.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
