// Stand-in for the VSTO ribbon designer classes (Microsoft.Office.Tools.Ribbon), written from this project's callers:
// tabs, groups and buttons hold what the designer code sets on them; a button raises Click when the host clicks it,
// and a ribbon raises Load when the host has loaded the add-in.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Microsoft.Office.Tools.Ribbon
{
    public interface IRibbonExtension
    {
    }

    public enum RibbonControlIdType
    {
        Custom,
        Office
    }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; } = RibbonControlIdType.Custom;

        /// <summary>The idMso of a built-in Office control, when ControlIdType is Office.</summary>
        public string OfficeId { get; set; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
        public RibbonUIEventArgs(IRibbonExtension ribbon)
        {
            Ribbon = ribbon;
        }

        public IRibbonExtension Ribbon { get; }
    }

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control)
        {
            Control = control;
        }

        public RibbonControl Control { get; }
    }

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    /// <summary>Creates the ribbon parts and keeps the ribbons built with it.</summary>
    public sealed class RibbonFactory
    {
        internal Collection<RibbonBase> Ribbons { get; } = new Collection<RibbonBase>();

        public RibbonTab CreateRibbonTab() => new RibbonTab();

        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();

        public RibbonButton CreateRibbonButton() => new RibbonButton();
    }

    public abstract class RibbonComponent : Component
    {
        private int _layoutSuspended;

        public string Name { get; set; }

        public void SuspendLayout()
        {
            _layoutSuspended++;
        }

        public void ResumeLayout(bool performLayout)
        {
            if (_layoutSuspended > 0)
            {
                _layoutSuspended--;
            }
            if (performLayout)
            {
                PerformLayout();
            }
        }

        public void PerformLayout()
        {
        }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        public string Label { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;
    }

    public class RibbonTab : RibbonComponent
    {
        internal RibbonTab()
        {
        }

        public string Label { get; set; }

        public RibbonControlId ControlId { get; } = new RibbonControlId();

        public Collection<RibbonGroup> Groups { get; } = new Collection<RibbonGroup>();
    }

    public class RibbonGroup : RibbonControl
    {
        internal RibbonGroup()
        {
        }

        public Collection<RibbonControl> Items { get; } = new Collection<RibbonControl>();
    }

    public class RibbonButton : RibbonControl
    {
        internal RibbonButton()
        {
        }

        public event RibbonControlEventHandler Click;

        public Image Image { get; set; }

        public bool ShowImage { get; set; }

        /// <summary>The host clicks the button: Click is raised while it is enabled and visible.</summary>
        public void PerformClick()
        {
            if (Enabled && Visible)
            {
                Click?.Invoke(this, new RibbonControlEventArgs(this));
            }
        }
    }

    public class RibbonBase : RibbonComponent, IRibbonExtension
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory ?? throw new ArgumentNullException(nameof(factory));
            factory.Ribbons.Add(this);
        }

        public event RibbonUIEventHandler Load;

        public RibbonFactory Factory { get; }

        /// <summary>The Office windows the ribbon shows in, e.g. "Microsoft.Outlook.Explorer".</summary>
        public string RibbonType { get; set; }

        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();

        internal void RaiseLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs(this));
        }
    }

    /// <summary>The add-in's ribbons, reached by type.</summary>
    public class RibbonCollectionBase
    {
        private readonly RibbonFactory _factory;

        public RibbonCollectionBase(RibbonFactory factory)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        /// <summary>The ribbon of type T built with this factory, or null when none was built.</summary>
        protected T GetRibbon<T>() where T : RibbonBase
        {
            return _factory.Ribbons.OfType<T>().FirstOrDefault();
        }
    }
}
