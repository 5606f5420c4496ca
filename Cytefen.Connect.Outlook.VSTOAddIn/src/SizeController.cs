namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The widths the task pane takes in its views, in pixels at 100% scaling, scaled by the DPI
    /// factor of the Outlook window the pane is shown in.
    /// </summary>
    public static class SizeController
    {
        /// <summary>
        /// Preset pane sizes. Nested here: inside a WinForms form a bare <c>Size</c> means the
        /// form's own Size property.
        /// </summary>
        public enum Size
        {
            Small
        }

        // Only the sidebar column and one content column.
        private const int CollapsedWidth = 350;
        // One content column and the mail details beside it.
        private const int ExpandedWidth = 500;
        // Two content columns side by side.
        private const int DoubleWidth = 700;
        // The widest view, the folder browser with all its columns.
        private const int CompletelyExpandedWidth = 1000;

        private static double _scaleFactor = 1;

        /// <summary>
        /// Sets the factor all widths are scaled by, e.g. 1.5 for a window at 144 DPI.
        /// </summary>
        public static void SetScaleFactor(double scaleFactor)
        {
            _scaleFactor = scaleFactor;
        }

        public static int GeCollapsedTaskPaneWidth()
        {
            return Scale(CollapsedWidth);
        }

        public static int GetExpandedTaskPaneWidth()
        {
            return Scale(ExpandedWidth);
        }

        public static int GetDoubleTaskPaneWidth()
        {
            return Scale(DoubleWidth);
        }

        public static int GetCompletelyExpandedTaskPaneWidth()
        {
            return Scale(CompletelyExpandedWidth);
        }

        /// <summary>
        /// Gives the task pane in the current explorer the preset width.
        /// </summary>
        public static void ChangeTaskpaneSize(Size size)
        {
            switch (size)
            {
                case Size.Small:
                    Globals.ThisAddIn.TpControl.Width = GeCollapsedTaskPaneWidth();
                    break;
            }
        }

        private static int Scale(int width)
        {
            return (int)System.Math.Round(width * _scaleFactor);
        }
    }
}
