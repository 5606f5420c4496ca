/*
 * Stores the task pane's current width, shrinks the pane to the collapsed width through the
 * dispatcher, then raises CollapseTaskPaneEvent for any subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for CytefenTitle.xaml
    /// </summary>
    public partial class CytefenTitle : UserControl
    {

        public CytefenTitle()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Captured before the resize, since reading it afterwards would store the collapsed
            // width.
            Globals.ThisAddIn.PreviousTaskPaneWidth = Globals.ThisAddIn.TpControl.Width;

            Dispatcher.Invoke(() => Globals.ThisAddIn.TpControl.Width = SizeController.GeCollapsedTaskPaneWidth());

            this.CollapseTaskPane(e);
        }

        public event EventHandler CollapseTaskPaneEvent;

        protected virtual void CollapseTaskPane(EventArgs e)
        {

            // The event is null until something subscribes, so raising it unchecked would throw.
            if (CollapseTaskPaneEvent != null)
            {
                CollapseTaskPaneEvent(this, e);
            }
        }
    }
}
