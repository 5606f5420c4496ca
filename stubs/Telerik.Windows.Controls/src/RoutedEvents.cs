// Stand-in for Telerik UI for WPF (Telerik.Windows / Telerik.Windows.Controls event args), written from this project's callers.
using System.Collections;
using System.Windows;

namespace Telerik.Windows
{
    /// <summary>Routed event args of the Telerik controls (tree view, context menu, grid selection).</summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows;

    /// <summary>Routed event args whose handlers may cancel the action that raised them.</summary>
    public class CancelRoutedEventArgs : RadRoutedEventArgs
    {
        public CancelRoutedEventArgs()
        {
        }

        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>Raised before a selection changes; setting Cancel keeps the old selection.</summary>
    public class SelectionChangingEventArgs : CancelRoutedEventArgs
    {
        public SelectionChangingEventArgs(RoutedEvent routedEvent, object source, IList removedItems, IList addedItems)
            : base(routedEvent, source)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }
    }

    /// <summary>Raised after a selection changed.</summary>
    public class SelectionChangeEventArgs : RadRoutedEventArgs
    {
        public SelectionChangeEventArgs(RoutedEvent routedEvent, object source, IList removedItems, IList addedItems)
            : base(routedEvent, source)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }
    }
}
