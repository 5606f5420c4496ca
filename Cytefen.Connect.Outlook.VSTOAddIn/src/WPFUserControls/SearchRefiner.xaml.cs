/*
 * A WPF user control that shows four check-box refiner lists (document type, author, created range
 * and type) and reports the checked values to its host. The collections arrive through dependency
 * properties, and the control is its own DataContext, so its XAML bindings resolve against those
 * properties. When RefinerCheckBox_Checked runs, it rebuilds all four selection lists from the
 * list boxes, resets the show-more and show-less buttons, and raises RefinerSelectionEvent with
 * the lists. The show-more and show-less clicks swap the paired buttons' visibility and forward
 * the click through matching events so the host can respond.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.ViewModel;
using Microsoft.Extensions.Logging;

#endregion Usings

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// Interaction logic for SearchRefiner.xaml
    /// </summary>
    public partial class SearchRefiner : UserControl
    {
        #region Public Fields

        /// <summary>
        /// Filled only by RefinerCheckBox_Checked and null until that first runs; each run assigns
        /// a new list, so a reference kept from an earlier event does not see later selections.
        /// </summary>
        public List<string> SelectedRefinerDocumentType;

        public List<string> SelectedRefinerAuthor;

        public List<string> SelectedRefinerCreated;

        public List<string> SelectedRefinerType;

        /// <summary>
        /// Both show-more flags default to false through their PropertyMetadata.
        /// </summary>
        public static readonly DependencyProperty ShowMoreFileTypeProperty =
            DependencyProperty.Register("ShowMoreFileType", typeof(bool), typeof(SearchRefiner), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowMoreAuthorProperty =
            DependencyProperty.Register("ShowMoreAuthor", typeof(bool), typeof(SearchRefiner), new PropertyMetadata(false));

        /// <summary>
        /// The refiner collections default to null, so a list bound to one shows no items until the
        /// host assigns a collection.
        /// </summary>
        public static readonly DependencyProperty RefinerFileCollectionProperty =
            DependencyProperty.Register("RefinerFileCollection", typeof(System.Collections.ObjectModel.ObservableCollection<RefinerFileType>), typeof(SearchRefiner), new PropertyMetadata(null));

        public static readonly DependencyProperty RefinerAuthorCollectionProperty =
            DependencyProperty.Register("RefinerAuthorCollection", typeof(System.Collections.ObjectModel.ObservableCollection<RefinerAuthor>), typeof(SearchRefiner), new PropertyMetadata(null));

        public static readonly DependencyProperty RefinerCreatedCollectionProperty =
            DependencyProperty.Register("RefinerCreatedCollection", typeof(System.Collections.ObjectModel.ObservableCollection<RefinerCreated>), typeof(SearchRefiner), new PropertyMetadata(null));

        public static readonly DependencyProperty RefinerTypeCollectionProperty =
            DependencyProperty.Register("RefinerTypeCollection", typeof(System.Collections.ObjectModel.ObservableCollection<RefinerType>), typeof(SearchRefiner), new PropertyMetadata(null));

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Static, so every SearchRefiner shares this field and each constructor call reassigns it.
        /// </summary>
        private static ILogger _logger;

        #endregion Private Fields

        #region Public Properties

        public bool ShowMoreFileType
        {
            get { return (bool)GetValue(ShowMoreFileTypeProperty); }
            set { SetValue(ShowMoreFileTypeProperty, value); }
        }

        public bool ShowMoreAuthor
        {
            get { return (bool)GetValue(ShowMoreAuthorProperty); }
            set { SetValue(ShowMoreAuthorProperty, value); }
        }


        public System.Collections.ObjectModel.ObservableCollection<RefinerFileType> RefinerFileCollection
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<RefinerFileType>)GetValue(RefinerFileCollectionProperty); }
            set { SetValue(RefinerFileCollectionProperty, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<RefinerAuthor> RefinerAuthorCollection
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<RefinerAuthor>)GetValue(RefinerAuthorCollectionProperty); }
            set { SetValue(RefinerAuthorCollectionProperty, value); }
        }


        public System.Collections.ObjectModel.ObservableCollection<RefinerCreated> RefinerCreatedCollection
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<RefinerCreated>)GetValue(RefinerCreatedCollectionProperty); }
            set { SetValue(RefinerCreatedCollectionProperty, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<RefinerType> RefinerTypeCollection
        {
            get
            { return (System.Collections.ObjectModel.ObservableCollection<RefinerType>)GetValue(RefinerTypeCollectionProperty); }
            set { SetValue(RefinerTypeCollectionProperty, value); }
        }

        #region Refiner Events

        public event RoutedEventHandler FileTypeShowMore;

        public event RoutedEventHandler FileTypeShowLess;

        public event RoutedEventHandler AuthorShowMore;

        public event RoutedEventHandler AuthorShowLess;

        /// <summary>
        /// Carries all four selection lists, not only the one that changed, and passes on the
        /// sender that triggered the check-box handler.
        /// </summary>
        public event RoutedEventHandler RefinerSelectionEvent;

        #endregion Refiner Events

        #endregion Public Properties

        #region Public Constructors

        public SearchRefiner()
        {
            InitializeComponent();
            _logger = SerilogLogger.CreateLogger<SearchRefiner>();

            // Pointing DataContext at the control itself lets bindings target the dependency
            // properties above; a DataContext the host sets on this control later would replace
            // it.
            this.DataContext = this;
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Rebuilds every list from the list boxes' current Items rather than tracking the toggled
        /// box, so the event always reflects all checked entries; for example, with two file types
        /// and one author checked, it carries two document extensions, one author name and empty
        /// created and type lists.
        /// </summary>
        private void RefinerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectedRefinerDocumentType = new List<string>();
                SelectedRefinerAuthor = new List<string>();
                SelectedRefinerCreated = new List<string>();
                SelectedRefinerType = new List<string>();

                // The foreach casts each item to RefinerFileType, so an item of another type
                // throws InvalidCastException and ends up in the catch below.
                foreach (RefinerFileType item in listBoxDocumentTypeRefiner.Items)
                {
                    // Comparing with true keeps the test valid if IsChecked is a nullable bool,
                    // with null counting as unchecked.
                    if (item.IsChecked == true)
                    {
                        SelectedRefinerDocumentType.Add(item.DocumentExtension);
                    }
                }

                foreach (RefinerAuthor item in listBoxAuthorRefiner.Items)
                {
                    if (item.IsChecked == true)
                    {
                        SelectedRefinerAuthor.Add(item.AuthorName);
                    }
                }

                foreach (RefinerCreated item in listBoxCreatedRefiner.Items)
                {
                    if (item.IsChecked == true)
                    {
                        SelectedRefinerCreated.Add(item.CreatedRangeQuery);
                    }
                }

                foreach (RefinerType item in listBoxTypeRefiner.Items)
                {
                    if (item.IsChecked == true)
                    {
                        SelectedRefinerType.Add(item.Type);
                    }
                }
                // Puts both sections back to show-more visible and show-less hidden before the
                // event is raised.
                ShowMoreHideLessButton();

                // With no handler attached nothing is raised, but the lists are still rebuilt and
                // kept in the public fields.
                this.RefinerSelectionEvent?.Invoke(sender, new SearchRefinerEventArgs()
                {
                    SelectedRefinerAuthor = SelectedRefinerAuthor,
                    SelectedRefinerDocumentType = SelectedRefinerDocumentType,
                    SelectedRefinerCreated = SelectedRefinerCreated,
                    SelectedRefinerType = SelectedRefinerType
                });
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the host gets no selection event for
                // this change and the fields may hold partly filled lists.
                _logger.LogError(ex, "Something went wrong in {methodName}", 
                    "RefinerAuthorCheckBox_Checked");
                HideProgressBar();
            }
        }

        #region Section "Doc Type"

        /// <summary>
        /// Show-more and show-less form a pair with one visible at a time; each click swaps them,
        /// then forwards the original sender and args to the host's event.
        /// </summary>
        private void RefinerDocTypeShowMore_Click(object sender, RoutedEventArgs e)
        {
            this.refinerDocTypeShowMore.Visibility = Visibility.Collapsed;
            this.refinerDocTypeShowLess.Visibility = Visibility.Visible;
            FileTypeShowMore?.Invoke(sender, e);
        }

        private void RefinerDocTypeShowLess_Click(object sender, RoutedEventArgs e)
        {
            this.refinerDocTypeShowMore.Visibility = Visibility.Visible;
            this.refinerDocTypeShowLess.Visibility = Visibility.Collapsed;
            FileTypeShowLess?.Invoke(sender, e);
        }

        #endregion Section "Doc Type"

        #region Section "Author"

        private void RefinerAuthorShowMore_Click(object sender, RoutedEventArgs e)
        {
            this.refinerAuthorShowMore.Visibility = Visibility.Collapsed;
            this.refinerAuthorShowLess.Visibility = Visibility.Visible;
            AuthorShowMore?.Invoke(sender, e);
        }

        private void RefinerAuthorShowLess_Click(object sender, RoutedEventArgs e)
        {
            this.refinerAuthorShowMore.Visibility = Visibility.Visible;
            this.refinerAuthorShowLess.Visibility = Visibility.Collapsed;
            AuthorShowLess?.Invoke(sender, e);
        }
        #endregion Section "Author"



        private void ShowMoreHideLessButton()
        {
            // Hidden, unlike the Collapsed used by the click handlers, keeps each button's layout
            // space while it is not shown.
            this.refinerAuthorShowLess.Visibility = Visibility.Hidden;
            this.refinerAuthorShowMore.Visibility = Visibility.Visible;
            this.refinerDocTypeShowLess.Visibility = Visibility.Hidden;
            this.refinerDocTypeShowMore.Visibility = Visibility.Visible;
        }

        private void ShowProgressBar()
        {

        }

        private void HideProgressBar()
        {
            
        }
        #endregion Private Methods

    
    }
}
