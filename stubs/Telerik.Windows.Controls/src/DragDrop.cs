// Stand-in for Telerik UI for WPF drag and drop (Telerik.Windows.DragDrop), written from this project's callers:
// DragDropManager starts a WPF DoDragDrop when the mouse is dragged on an element with a DragInitialize handler that
// supplies Data, reports GiveFeedback and DragDropCompleted to the source, and DragEnter/Over/Leave to targets.
using System;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public delegate void DragDropCompletedEventHandler(object sender, DragDropCompletedEventArgs e);

    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);

    public class DragEventArgs : RoutedEventArgs
    {
        public DragEventArgs(RoutedEvent routedEvent, object source, IDataObject data, DragDropEffects allowedEffects, DragDropEffects effects)
            : base(routedEvent, source)
        {
            Data = data;
            AllowedEffects = allowedEffects;
            Effects = effects;
        }

        public IDataObject Data { get; }

        public DragDropEffects AllowedEffects { get; }

        /// <summary>What the target accepts; handed back to the drag.</summary>
        public DragDropEffects Effects { get; set; }
    }

    public class DragInitializeEventArgs : RoutedEventArgs
    {
        public DragInitializeEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        /// <summary>What is dragged; no drag starts while it is null.</summary>
        public object Data { get; set; }

        /// <summary>
        /// DragVisual is stored but never shown in this stub, unlike Telerik, which draws the drag
        /// visual under the cursor while the drag is under way.
        /// </summary>
        public object DragVisual { get; set; }

        public DragDropEffects AllowedEffects { get; set; } = DragDropManager.DefaultDragDropEffects;

        public bool Cancel { get; set; }
    }

    public class DragDropCompletedEventArgs : RoutedEventArgs
    {
        public DragDropCompletedEventArgs(RoutedEvent routedEvent, object source, object data, DragDropEffects effects)
            : base(routedEvent, source)
        {
            Data = data;
            Effects = effects;
        }

        public object Data { get; set; }

        /// <summary>What the drop did (None when it was cancelled).</summary>
        public DragDropEffects Effects { get; }
    }

    public class GiveFeedbackEventArgs : RoutedEventArgs
    {
        internal Cursor Cursor;

        public GiveFeedbackEventArgs(RoutedEvent routedEvent, object source, DragDropEffects effects) : base(routedEvent, source)
        {
            Effects = effects;
        }

        public DragDropEffects Effects { get; }

        public bool UseDefaultCursors { get; set; } = true;

        public void SetCursor(Cursor cursor)
        {
            Cursor = cursor;
        }
    }

    public static class DragDropManager
    {
        public static readonly RoutedEvent DragInitializeEvent = EventManager.RegisterRoutedEvent(
            "DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DragDropCompletedEvent = EventManager.RegisterRoutedEvent(
            "DragDropCompleted", RoutingStrategy.Bubble, typeof(DragDropCompletedEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent GiveFeedbackEvent = EventManager.RegisterRoutedEvent(
            "GiveFeedback", RoutingStrategy.Bubble, typeof(GiveFeedbackEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DragEnterEvent = EventManager.RegisterRoutedEvent(
            "DragEnter", RoutingStrategy.Bubble, typeof(DragEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DragLeaveEvent = EventManager.RegisterRoutedEvent(
            "DragLeave", RoutingStrategy.Bubble, typeof(DragEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DragOverEvent = EventManager.RegisterRoutedEvent(
            "DragOver", RoutingStrategy.Bubble, typeof(DragEventHandler), typeof(DragDropManager));

        private static readonly DependencyProperty IsSourceHookedProperty = DependencyProperty.RegisterAttached(
            "IsSourceHooked", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));

        private static readonly DependencyProperty IsTargetHookedProperty = DependencyProperty.RegisterAttached(
            "IsTargetHooked", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));

        private static Point? _dragStart;

        /// <summary>The effects a drag allows unless its DragInitialize handler says otherwise.</summary>
        public static DragDropEffects DefaultDragDropEffects { get; set; } = DragDropEffects.All;

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            AsUIElement(element).AddHandler(DragInitializeEvent, handler);
            HookSource(element);
        }

        public static void AddDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler)
        {
            AsUIElement(element).AddHandler(DragDropCompletedEvent, handler);
            HookSource(element);
        }

        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler)
        {
            AsUIElement(element).AddHandler(GiveFeedbackEvent, handler);
            HookSource(element);
        }

        public static void AddDragEnterHandler(DependencyObject element, DragEventHandler handler)
        {
            AsUIElement(element).AddHandler(DragEnterEvent, handler);
            HookTarget(element);
        }

        public static void AddDragLeaveHandler(DependencyObject element, DragEventHandler handler)
        {
            AsUIElement(element).AddHandler(DragLeaveEvent, handler);
            HookTarget(element);
        }

        public static void AddDragOverHandler(DependencyObject element, DragEventHandler handler)
        {
            AsUIElement(element).AddHandler(DragOverEvent, handler);
            HookTarget(element);
        }

        public static void RemoveDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
            => AsUIElement(element).RemoveHandler(DragInitializeEvent, handler);

        public static void RemoveDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler)
            => AsUIElement(element).RemoveHandler(DragDropCompletedEvent, handler);

        public static void RemoveGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler)
            => AsUIElement(element).RemoveHandler(GiveFeedbackEvent, handler);

        public static void RemoveDragEnterHandler(DependencyObject element, DragEventHandler handler)
            => AsUIElement(element).RemoveHandler(DragEnterEvent, handler);

        public static void RemoveDragLeaveHandler(DependencyObject element, DragEventHandler handler)
            => AsUIElement(element).RemoveHandler(DragLeaveEvent, handler);

        public static void RemoveDragOverHandler(DependencyObject element, DragEventHandler handler)
            => AsUIElement(element).RemoveHandler(DragOverEvent, handler);

        private static UIElement AsUIElement(DependencyObject element)
        {
            return element as UIElement ?? throw new ArgumentException("Drag and drop handlers attach to UI elements.", nameof(element));
        }

        private static void HookSource(DependencyObject element)
        {
            if ((bool)element.GetValue(IsSourceHookedProperty))
            {
                return;
            }
            // In this stub, adding any source handler is enough to make the element a drag source.
            // Telerik only starts drags from an element whose DragDropManager.AllowDrag is set to
            // true.
            element.SetValue(IsSourceHookedProperty, true);
            var source = (UIElement)element;
            source.PreviewMouseLeftButtonDown += (s, e) => _dragStart = e.GetPosition(source);
            source.PreviewMouseLeftButtonUp += (s, e) => _dragStart = null;
            source.PreviewMouseMove += (s, e) => OnSourceMouseMove(source, e);
        }

        private static void OnSourceMouseMove(UIElement source, MouseEventArgs e)
        {
            if (_dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(source) - _dragStart.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            _dragStart = null;

            var origin = e.OriginalSource as UIElement ?? source;
            var init = new DragInitializeEventArgs(DragInitializeEvent, origin);
            origin.RaiseEvent(init);
            if (init.Cancel || init.Data == null)
            {
                return;
            }

            System.Windows.GiveFeedbackEventHandler feedback = (s, fe) =>
            {
                var args = new GiveFeedbackEventArgs(GiveFeedbackEvent, origin, fe.Effects);
                origin.RaiseEvent(args);
                fe.UseDefaultCursors = args.UseDefaultCursors;
                if (args.Cursor != null)
                {
                    Mouse.SetCursor(args.Cursor);
                }
                fe.Handled = args.Handled;
            };
            source.GiveFeedback += feedback;
            DragDropEffects result;
            try
            {
                result = System.Windows.DragDrop.DoDragDrop(source, init.Data, init.AllowedEffects);
            }
            finally
            {
                source.GiveFeedback -= feedback;
            }
            origin.RaiseEvent(new DragDropCompletedEventArgs(DragDropCompletedEvent, origin, init.Data, result));
        }

        private static void HookTarget(DependencyObject element)
        {
            if ((bool)element.GetValue(IsTargetHookedProperty))
            {
                return;
            }
            element.SetValue(IsTargetHookedProperty, true);
            var target = (UIElement)element;
            // In this stub, adding a DragEnter, DragOver or DragLeave handler switches AllowDrop
            // on for the element. Telerik leaves AllowDrop as it is, so the caller must set it for
            // the element to be a drop target.
            target.AllowDrop = true;
            target.DragEnter += (s, e) => Forward(target, DragEnterEvent, e);
            target.DragLeave += (s, e) => Forward(target, DragLeaveEvent, e);
            target.DragOver += (s, e) => Forward(target, DragOverEvent, e);
        }

        private static void Forward(UIElement target, RoutedEvent routedEvent, System.Windows.DragEventArgs e)
        {
            var origin = e.OriginalSource as UIElement ?? target;
            var args = new DragEventArgs(routedEvent, origin, e.Data, e.AllowedEffects, e.Effects);
            origin.RaiseEvent(args);
            e.Effects = args.Effects & e.AllowedEffects;
            e.Handled = args.Handled;
        }
    }
}
