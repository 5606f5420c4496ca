/*
 * WPF user control that shows search refiners (file type, author, created and type) as checkable
 * lists and reports the user's choices to its host. The constructor sets DataContext to the
 * control itself, so bindings resolve against its own dependency properties. When
 * RefinerCheckBox_Checked runs, it rebuilds all four selection lists from the checked list box
 * items and raises RefinerSelectionEvent. The show-more and show-less buttons only swap their own
 * visibility and forward the click through events. The control never changes the refiner
 * collections itself.
 */
using Cytefen.Connect.Explorer.DataSource.DataSources;
using Cytefen.Connect.ViewModel;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.Explorer.UserControls
{
    public partial class SearchRefiner : UserControl
    {
        /// <summary>
        /// Raised after the file-type show-more button has been swapped for show-less, with the
        /// original sender and args passed through unchanged.
        /// </summary>
        public event RoutedEventHandler FileTypeShowMore;
        public event RoutedEventHandler FileTypeShowLess;
        public event RoutedEventHandler AuthorShowMore;
        public event RoutedEventHandler AuthorShowLess;
        /// <summary>
        /// These public fields are replaced with new lists on every checkbox event, so a list
        /// obtained earlier is never updated afterwards. They stay null until the first event.
        /// </summary>
        public List<string> SelectedRefinerDocumentType;
        public List<string> SelectedRefinerAuthor;
        public List<string> SelectedRefinerCreated;
        public List<string> SelectedRefinerType;
        /// <summary>
        /// Declared as a RoutedEventHandler but raised with SearchRefinerEventArgs, so subscribers
        /// must cast the args to read the four selection lists.
        /// </summary>
        public event RoutedEventHandler RefinerSelectionEvent;

        private static ILogger _logger;

        /// <summary>
        /// Defaults to false, and nothing in this class sets it, so its value comes only from
        /// bindings or the host.
        /// </summary>
        public static readonly DependencyProperty ShowMoreFileTypeProperty =
            DependencyProperty.Register("ShowMoreFileType", typeof(bool), typeof(SearchRefiner), new PropertyMetadata(false));

        public bool ShowMoreFileType
        {
            get { return (bool)GetValue(ShowMoreFileTypeProperty); }
            set { SetValue(ShowMoreFileTypeProperty, value); }
        }

        public static readonly DependencyProperty ShowMoreAuthorProperty =
            DependencyProperty.Register("ShowMoreAuthor", typeof(bool), typeof(SearchRefiner), new PropertyMetadata(false));

        public bool ShowMoreAuthor
        {
            get { return (bool)GetValue(ShowMoreAuthorProperty); }
            set { SetValue(ShowMoreAuthorProperty, value); }
        }

        /// <summary>
        /// Starts as null until the host assigns a collection. RefinerCheckBox_Checked reads
        /// listBoxDocumentTypeRefiner.Items rather than this property.
        /// </summary>
        public static readonly DependencyProperty RefinerFileCollectionProperty =
            DependencyProperty.Register("RefinerFileCollection", typeof(ObservableCollection<RefinerFileType>), typeof(SearchRefiner), new PropertyMetadata(null));

        public ObservableCollection<RefinerFileType> RefinerFileCollection
        {
            get { return (ObservableCollection<RefinerFileType>)GetValue(RefinerFileCollectionProperty); }
            set { SetValue(RefinerFileCollectionProperty, value); }
        }

        public static readonly DependencyProperty RefinerAuthorCollectionProperty =
            DependencyProperty.Register("RefinerAuthorCollection", typeof(ObservableCollection<RefinerAuthor>), typeof(SearchRefiner), new PropertyMetadata(null));

        public ObservableCollection<RefinerAuthor> RefinerAuthorCollection
        {
            get { return (ObservableCollection<RefinerAuthor>)GetValue(RefinerAuthorCollectionProperty); }
            set { SetValue(RefinerAuthorCollectionProperty, value); }
        }

        public static readonly DependencyProperty RefinerCreatedCollectionProperty =
            DependencyProperty.Register("RefinerCreatedCollection", typeof(ObservableCollection<RefinerCreated>), typeof(SearchRefiner), new PropertyMetadata(null));

        public ObservableCollection<RefinerCreated> RefinerCreatedCollection
        {
            get { return (ObservableCollection<RefinerCreated>)GetValue(RefinerCreatedCollectionProperty); }
            set { SetValue(RefinerCreatedCollectionProperty, value); }
        }
        public static readonly DependencyProperty RefinerTypeCollectionProperty =
            DependencyProperty.Register("RefinerTypeCollection", typeof(ObservableCollection<RefinerType>), typeof(SearchRefiner), new PropertyMetadata(null));

        public ObservableCollection<RefinerType> RefinerTypeCollection
        {
            get { return (ObservableCollection<RefinerType>)GetValue(RefinerTypeCollectionProperty); }
            set { SetValue(RefinerTypeCollectionProperty, value); }
        }
        public SearchRefiner()
        {
            InitializeComponent();
            // Makes the control its own binding source and overrides any DataContext that a parent
            // would otherwise pass down.
            DataContext = this;
        }

        /// <summary>
        /// Handles the Checked event for the RefinerCheckBox.
        /// </summary>
        private void RefinerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // All four lists are rebuilt from scratch on each call, so the event always
                // carries the full current selection, not just the box that changed. For example,
                // if two file types are already ticked and one author is then ticked, the event
                // carries both file types and that author.
                SelectedRefinerDocumentType = new List<string>();
                SelectedRefinerAuthor = new List<string>();
                SelectedRefinerCreated = new List<string>();
                SelectedRefinerType = new List<string>();
                // foreach casts each item to RefinerFileType, so an item of any other type throws
                // and lands in the catch block. In that case no event is raised.
                foreach (RefinerFileType item in listBoxDocumentTypeRefiner.Items)
                {
                    if (item.IsChecked)
                    {
                        SelectedRefinerDocumentType.Add(item.DocumentExtension);
                    }

                }

                foreach (RefinerAuthor item in listBoxAuthorRefiner.Items)
                {
                    if (item.IsChecked)
                    {
                        SelectedRefinerAuthor.Add(item.AuthorName);
                    }

                }
                // The created refiner contributes each checked item's CreatedRangeQuery value, not
                // its display text.
                foreach (RefinerCreated item in listBoxCreatedRefiner.Items)
                {
                    if (item.IsChecked)
                    {
                        SelectedRefinerCreated.Add(item.CreatedRangeQuery);
                    }
                }
                foreach (RefinerType item in listBoxTypeRefiner.Items)
                {
                    if (item.IsChecked)
                    {
                        SelectedRefinerType.Add(item.Type);
                    }
                }


                // Only button visibility is reset here. FileTypeShowLess and AuthorShowLess are
                // not raised, so an expanded list keeps its items while showing the show-more
                // button.
                ShowMoreHideLessButton();
                // Handlers receive the same list instances that are held in the public fields.
                RefinerSelectionEvent?.Invoke(sender, new SearchRefinerEventArgs() { SelectedRefinerAuthor = SelectedRefinerAuthor, SelectedRefinerDocumentType = SelectedRefinerDocumentType, SelectedRefinerCreated = SelectedRefinerCreated, SelectedRefinerType = SelectedRefinerType });

            }
            catch (Exception)
            {
                // On any exception, RefinerSelectionEvent is not raised for this change.
                HideProgressBar();
            }
        }

        private void RefinerDocTypeShowMore_Click(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the button's layout space, unlike the Collapsed used in
            // ShowMoreHideLessButton, so the two paths leave different layouts.
            refinerDocTypeShowMore.Visibility = Visibility.Hidden;
            refinerDocTypeShowLess.Visibility = Visibility.Visible;
            FileTypeShowMore?.Invoke(sender, e);
        }

        private void RefinerDocTypeShowLess_Click(object sender, RoutedEventArgs e)
        {
            refinerDocTypeShowMore.Visibility = Visibility.Visible;
            refinerDocTypeShowLess.Visibility = Visibility.Hidden;
            FileTypeShowLess?.Invoke(sender, e);
        }

        /// <summary>
        /// Author counterpart of the file-type buttons, with the same Hidden/Visible swap before
        /// forwarding the click through AuthorShowMore.
        /// </summary>
        private void RefinerAuthorShowMore_Click(object sender, RoutedEventArgs e)
        {
            refinerAuthorShowMore.Visibility = Visibility.Hidden;
            refinerAuthorShowLess.Visibility = Visibility.Visible;
            AuthorShowMore?.Invoke(sender, e);
        }
        private void RefinerAuthorShowLess_Click(object sender, RoutedEventArgs e)
        {
            refinerAuthorShowMore.Visibility = Visibility.Visible;
            refinerAuthorShowLess.Visibility = Visibility.Hidden;
            AuthorShowLess?.Invoke(sender, e);
        }

        /// <summary>
        /// Collapses both show-less buttons and shows both show-more buttons, whichever button was
        /// showing before.
        /// </summary>
        private void ShowMoreHideLessButton()
        {
            refinerAuthorShowLess.Visibility = Visibility.Collapsed;
            refinerAuthorShowMore.Visibility = Visibility.Visible;

            refinerDocTypeShowLess.Visibility = Visibility.Collapsed;
            refinerDocTypeShowMore.Visibility = Visibility.Visible;
        }

        private void ShowProgressBar()
        {
        }

        private void HideProgressBar()
        {
        }
    }
}
