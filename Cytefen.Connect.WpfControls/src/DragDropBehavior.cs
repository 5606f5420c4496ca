/*
 * Attached IsEnabled property for RadGridView. When it is set, Telerik DragDropManager handlers
 * are wired to the grid, and each drag stage is relayed through static events shared by every
 * enabled grid. Each relay marks its Telerik event handled. The enter, over and leave relays set
 * Copy effects, and initialize allows all effects. Subscribers tell grids apart only by the sender
 * argument.
 */
using System.Windows;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using DragEventHandler = Telerik.Windows.DragDrop.DragEventHandler;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using GiveFeedbackEventHandler = Telerik.Windows.DragDrop.GiveFeedbackEventHandler;


namespace Cytefen.Connect.WpfControls
{
    /// <summary>
    /// Only static members are used; it is never instantiated.
    /// </summary>
    public class DragDropBehavior
    {
        /// <summary>
        /// Attachable IsEnabled Property
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(DragDropBehavior),
                new PropertyMetadata(OnIsEnabledPropertyChanged));

        /// <summary>
        /// Static events stay subscribed for the process lifetime and fire for every grid that has
        /// IsEnabled true.
        /// </summary>
        public static event DragEventHandler DragLeaveEvent;
        public static event DragEventHandler DragEnteredEvent;
        public static event DragEventHandler DragOverEvent;
        public static event DragDropCompletedEventHandler DragCompletedEvent;
        public static event DragInitializeEventHandler DragInitEvent;
        public static event GiveFeedbackEventHandler DragFeedBackEvent;

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// True when at least one handler is subscribed to DragInitEvent.
        /// </summary>
        public static bool CheckIfDragInitEventIsPresent()
        {
            return DragInitEvent != null && DragInitEvent.GetInvocationList().Length > 0;
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Handlers are removed on every change of the value and added again only when it is true.
        /// </summary>
        private static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var item = dependencyObject as RadGridView;
            // Any element other than a RadGridView is silently ignored, so setting the property on
            // it has no effect.
            if (item is null) return;
            // Because each handler is removed before it is added, a false value leaves the grid
            // with none and a true value leaves exactly one of each.
            DragDropManager.RemoveDragInitializeHandler(item, OnGridViewRowDragInitialize);
            DragDropManager.RemoveDragDropCompletedHandler(item, OnGridViewRowDragDropCompleted);
            DragDropManager.RemoveDragEnterHandler(item, OnGridViewRowDragEntered);
            DragDropManager.RemoveDragLeaveHandler(item, OnGridViewRowDragLeave);
            DragDropManager.RemoveDragOverHandler(item, OnGridViewRowDragOver);
            DragDropManager.RemoveGiveFeedbackHandler(item, OnGridViewRowFeedback);
            if (!(bool) e.NewValue) return;
            DragDropManager.AddDragInitializeHandler(item, OnGridViewRowDragInitialize);
            DragDropManager.AddDragDropCompletedHandler(item, OnGridViewRowDragDropCompleted);
            DragDropManager.AddDragEnterHandler(item, OnGridViewRowDragEntered);
            DragDropManager.AddDragLeaveHandler(item, OnGridViewRowDragLeave);
            DragDropManager.AddDragOverHandler(item, OnGridViewRowDragOver);
            DragDropManager.AddGiveFeedbackHandler(item, OnGridViewRowFeedback);
        }

        private static void OnGridViewRowFeedback(object sender, GiveFeedbackEventArgs e)
        {
            DragFeedBackEvent?.Invoke(sender, e);
            e.Handled = true;
        }

        private static void OnGridViewRowDragOver(object sender, DragEventArgs e)
        {
            // Effects are set before subscribers run, so a subscriber can still override Copy.
            e.Effects = DragDropEffects.Copy;
            DragOverEvent?.Invoke(sender, e);
            e.Handled = true;
        }

        private static void OnGridViewRowDragLeave(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            DragLeaveEvent?.Invoke(sender, e);
            e.Handled = true;
        }

        private static void OnGridViewRowDragEntered(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            DragEnteredEvent?.Invoke(sender, e);
            e.Handled = true;
        }

        private static void OnGridViewRowDragInitialize(object sender,
            DragInitializeEventArgs args)
        {
            // All effects are allowed before DragInitEvent fires, so subscribers can narrow them
            // or supply the drag payload.
            args.AllowedEffects = DragDropEffects.All;
            DragInitEvent?.Invoke(sender, args);
            args.Handled = true;
        }

        private static void OnGridViewRowDragDropCompleted(object sender,
            DragDropCompletedEventArgs args)
        {
            // Data is cleared before DragCompletedEvent fires, so its subscribers always receive
            // null Data.
            args.Handled = true;
            args.Data = null;
            DragCompletedEvent?.Invoke(sender, args);
        }
    }
}
