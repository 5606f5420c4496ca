// Stand-in for Telerik UI for WPF (RadTreeView, RadTreeViewItem, RadContextMenu, RadMenuItem, DialogParameters,
// RadWindow.Alert, ParentOfType), written from this project's callers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>A tree view raising Selected, ItemClick, and LoadOnDemand when an item without children is expanded (or double-clicked).</summary>
    public class RadTreeView : TreeView
    {
        public RadTreeView()
        {
            AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler((s, e) => Selected?.Invoke(this, new RadRoutedEventArgs(e.RoutedEvent, e.OriginalSource))));
            AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(OnItemExpanded));
            AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnItemMouseUp), true);
        }

        public event EventHandler<RadRoutedEventArgs> Selected;

        public event EventHandler<RadRoutedEventArgs> ItemClick;

        public event EventHandler<RadRoutedEventArgs> LoadOnDemand;

        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadTreeViewItem;

        /// <summary>Collapses every generated item, at every level.</summary>
        public void CollapseAll()
        {
            Collapse(ItemContainerGenerator, Items.Count);
        }

        private static void Collapse(ItemContainerGenerator generator, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (generator.ContainerFromIndex(i) is TreeViewItem item)
                {
                    Collapse(item.ItemContainerGenerator, item.Items.Count);
                    item.IsExpanded = false;
                }
            }
        }

        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TreeViewItem item && item.Items.Count == 0)
            {
                LoadOnDemand?.Invoke(this, new RadRoutedEventArgs(e.RoutedEvent, item));
            }
        }

        private void OnItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            var item = (e.OriginalSource as DependencyObject).ParentOfType<TreeViewItem>();
            if (item != null)
            {
                ItemClick?.Invoke(this, new RadRoutedEventArgs(e.RoutedEvent, item));
            }
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        /// <summary>A double-click expands an item that has no children yet, so its children can be loaded on demand.</summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (!HasItems && IsSelected)
            {
                IsExpanded = true;
                e.Handled = true;
            }
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadTreeViewItem;
    }

    /// <summary>A context menu that remembers the element it was opened on and raises ItemClick for its items.</summary>
    public class RadContextMenu : ContextMenu
    {
        private DependencyObject _clickedElement;

        public RadContextMenu()
        {
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((s, e) => ItemClick?.Invoke(this, new RadRoutedEventArgs(e.RoutedEvent, e.OriginalSource))));
        }

        public event RadRoutedEventHandler ItemClick;

        /// <summary>The element of type T under the mouse (or its nearest ancestor of that type) when the menu opened.</summary>
        public T GetClickedElement<T>() where T : FrameworkElement
        {
            return _clickedElement as T ?? _clickedElement.ParentOfType<T>();
        }

        protected override void OnOpened(RoutedEventArgs e)
        {
            _clickedElement = PlacementTarget is UIElement target ? target.InputHitTest(Mouse.GetPosition(target)) as DependencyObject : null;
            base.OnOpened(e);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadMenuItem;
    }

    public class RadMenuItem : MenuItem
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadMenuItem;
    }

    /// <summary>Header and icon of a predefined dialog (RadWindow.Alert).</summary>
    public class DialogParameters
    {
        public object Header { get; set; }

        public string IconUri { get; set; }
    }

    public static class ParentOfTypeExtensions
    {
        /// <summary>The nearest visual (or logical) ancestor of type T, or null.</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element == null ? null : Parent(element);
            while (current != null && !(current is T))
            {
                current = Parent(current);
            }
            return current as T;
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            return element is Visual || element is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element)
                : LogicalTreeHelper.GetParent(element);
        }
    }
}
