// Stand-in for Add-in Express for Outlook (ADXOlForm, ADXContainerControlOL), written from this project's callers:
// a pane form is a WinForms Form that the forms manager creates for an item and shows in an Outlook window.
using System;
using System.Windows.Forms;

namespace AddinExpress.OL
{
    public class ADXOlForm : Form
    {
        public class ADXDPIChangedEventArgs : EventArgs
        {
            public ADXDPIChangedEventArgs(int dpi)
            {
                DPI = dpi;
            }

            /// <summary>The new DPI of the Outlook window (96 is 100%).</summary>
            public int DPI { get; }
        }

        public delegate void ADXDPIChanged_EventHandler(object sender, ADXDPIChangedEventArgs e);

        public ADXOlForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
        }

        /// <summary>Raised when the DPI of the window the pane is shown in changes.</summary>
        public event ADXDPIChanged_EventHandler ADXDPIChanged;

        /// <summary>The native handle of the Outlook window the pane is shown in (zero when the host gave none).</summary>
        public IntPtr CurrentOutlookWindowHandle { get; internal set; }

        /// <summary>The Outlook explorer or inspector the pane is shown in.</summary>
        internal object Window { get; set; }

        /// <summary>The container the forms manager puts this pane in; a pane may name an ADXContainerControlOL subclass.</summary>
        protected virtual Type GetContainerControlType()
        {
            return typeof(ADXContainerControlOL);
        }

        internal ADXContainerControlOL CreateContainer()
        {
            Type type = GetContainerControlType();
            if (type == null || !typeof(ADXContainerControlOL).IsAssignableFrom(type))
            {
                throw new InvalidOperationException($"{type?.FullName ?? "null"} is not an ADXContainerControlOL.");
            }
            return (ADXContainerControlOL)Activator.CreateInstance(type);
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            ADXDPIChanged?.Invoke(this, new ADXDPIChangedEventArgs(e.DeviceDpiNew));
        }
    }

    /// <summary>The container Add-in Express puts a pane form in inside the Outlook window; the form fills it less Padding.</summary>
    public class ADXContainerControlOL : UserControl
    {
        /// <summary>The space kept between the container's edges and the hosted form (negative values let the form overlap them).</summary>
        public new virtual Padding Padding
        {
            get => base.Padding;
            set
            {
                base.Padding = value;
                PerformLayout();
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            Padding padding = Padding;
            var client = ClientRectangle;
            foreach (Control child in Controls)
            {
                child.SetBounds(client.Left + padding.Left, client.Top + padding.Top,
                    client.Width - padding.Horizontal, client.Height - padding.Vertical);
            }
        }
    }
}
