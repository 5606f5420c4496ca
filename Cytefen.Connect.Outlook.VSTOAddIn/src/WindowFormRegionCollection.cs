/*
 * Wraps the form regions of one Outlook window and lets callers fetch the IpmNoteCytefenConnect
 * region from them. The property scans the collection on each access and returns the first
 * exact-type match. The constructor passes the list to FormRegionCollectionBase unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using AddinExpress.OL;
using OutlookInteropApp = Microsoft.Office.Interop.Outlook.Application;

using Microsoft.Office.Tools.Outlook;

using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

using Microsoft.VisualStudio.Threading;
using Cytefen.Connect.Common;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using JetBrains.Annotations;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using TreeView = System.Windows.Controls.TreeView;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// By default the debugger steps over this class's code instead of stopping in it.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class WindowFormRegionCollection : FormRegionCollectionBase
    {
        internal IpmNoteCytefenConnect IPMNoteCytefenConnect
        {
            get
            {
                // Nothing is cached, so a region opened or closed since the last access is
                // reflected in the next result.
                foreach (IFormRegion formRegion in this)
                {
                    // Exact type match, so a subclass of IpmNoteCytefenConnect is not returned.
                    if (formRegion.GetType() == typeof(IpmNoteCytefenConnect))
                    {
                        return (IpmNoteCytefenConnect)formRegion;
                    }
                }
                // Null when the window shows no IpmNoteCytefenConnect panel; callers must check
                // before use.
                return null;
            }
        }

        public WindowFormRegionCollection(IList<IFormRegion> list) : base(list)
        {
        }
    }
}
