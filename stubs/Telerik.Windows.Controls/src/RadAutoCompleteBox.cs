// Stand-in for Telerik UI for WPF (RadAutoCompleteBox, FilteringBehavior, TextSearchMode), written from this
// project's callers: an editable ComboBox whose typed text is the SearchText; each change raises SearchTextChanged
// and populates the drop-down with the items the FilteringBehavior matches, unless a Populating handler cancels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// SelectionMode is stored in this stub, but no code reads it, and the box is a ComboBox, so it
    /// holds only one SelectedItem. In Telerik, Multiple lets the box keep several selected items.
    /// </summary>
    public enum TextSearchMode
    {
        Contains,
        StartsWith,
        ContainsCaseSensitive,
        StartsWithCaseSensitive
    }

    public enum AutoCompleteSelectionMode
    {
        Single,
        Multiple
    }

    /// <summary>Decides which items the auto-complete box suggests for the typed text.</summary>
    public class FilteringBehavior
    {
        /// <summary>Items whose text (the textSearchPath property, else ToString) matches searchText, except escapedItems.</summary>
        public virtual IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            if (items == null)
            {
                return Enumerable.Empty<object>();
            }
            var escaped = new HashSet<object>(escapedItems ?? Enumerable.Empty<object>());
            bool caseSensitive = textSearchMode == TextSearchMode.ContainsCaseSensitive || textSearchMode == TextSearchMode.StartsWithCaseSensitive;
            bool startsWith = textSearchMode == TextSearchMode.StartsWith || textSearchMode == TextSearchMode.StartsWithCaseSensitive;
            var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            string text = searchText ?? string.Empty;
            return items.Cast<object>()
                .Where(item => item != null && !escaped.Contains(item))
                .Where(item =>
                {
                    string itemText = GetItemText(item, textSearchPath);
                    return startsWith ? itemText.StartsWith(text, comparison) : itemText.IndexOf(text, comparison) >= 0;
                })
                .ToList();
        }

        private static string GetItemText(object item, string textSearchPath)
        {
            if (!string.IsNullOrEmpty(textSearchPath))
            {
                var property = item.GetType().GetProperty(textSearchPath);
                if (property != null)
                {
                    return Convert.ToString(property.GetValue(item)) ?? string.Empty;
                }
            }
            return item.ToString() ?? string.Empty;
        }
    }

    public class RadAutoCompleteBox : ComboBox
    {
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            nameof(SearchText), typeof(string), typeof(RadAutoCompleteBox), new PropertyMetadata(string.Empty, OnSearchTextPropertyChanged));

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            nameof(SelectionMode), typeof(AutoCompleteSelectionMode), typeof(RadAutoCompleteBox), new PropertyMetadata(AutoCompleteSelectionMode.Multiple));

        public static readonly DependencyProperty FilteringBehaviorProperty = DependencyProperty.Register(
            nameof(FilteringBehavior), typeof(FilteringBehavior), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        private bool _syncingText;
        private bool _selecting;

        public RadAutoCompleteBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnEditorTextChanged));
        }

        public event EventHandler SearchTextChanged;

        public event EventHandler<CancelRoutedEventArgs> Populating;

        /// <summary>The text typed in the box.</summary>
        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public AutoCompleteSelectionMode SelectionMode
        {
            get => (AutoCompleteSelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public FilteringBehavior FilteringBehavior
        {
            get => (FilteringBehavior)GetValue(FilteringBehaviorProperty);
            set => SetValue(FilteringBehaviorProperty, value);
        }

        /// <summary>Fills the drop-down with the items matching searchText; a Populating handler may cancel.</summary>
        public void Populate(string searchText)
        {
            var args = new CancelRoutedEventArgs(null, this);
            Populating?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }

            string text = searchText ?? string.Empty;
            var source = (ItemsSource ?? Items).Cast<object>().ToList();
            var escaped = SelectedItem != null ? new[] { SelectedItem } : Array.Empty<object>();
            var behavior = FilteringBehavior ?? new FilteringBehavior();
            // This stub always filters with TextSearchMode.Contains, because the box has no
            // TextSearchMode property here. In Telerik, the box's own TextSearchMode property
            // decides the mode that reaches FindMatchingItems.
            var matches = new HashSet<object>(behavior.FindMatchingItems(text, source, escaped, DisplayMemberPath, TextSearchMode.Contains) ?? Enumerable.Empty<object>());
            if (Items.CanFilter)
            {
                Items.Filter = text.Length == 0 ? null : new Predicate<object>(matches.Contains);
            }
            IsDropDownOpen = text.Length > 0 && matches.Count > 0 && IsKeyboardFocusWithin;
        }

        /// <summary>Choosing an item puts its text in the box without populating the drop-down again.</summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            _selecting = true;
            try
            {
                base.OnSelectionChanged(e);
            }
            finally
            {
                _selecting = false;
            }
        }

        private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_syncingText && !string.Equals(Text, SearchText, StringComparison.Ordinal))
            {
                SearchText = Text;
            }
        }

        private static void OnSearchTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            string text = (string)e.NewValue ?? string.Empty;
            if (!string.Equals(box.Text, text, StringComparison.Ordinal))
            {
                box._syncingText = true;
                try
                {
                    box.Text = text;
                }
                finally
                {
                    box._syncingText = false;
                }
            }
            box.SearchTextChanged?.Invoke(box, EventArgs.Empty);
            if (!box._selecting)
            {
                box.Populate(text);
            }
        }
    }
}
