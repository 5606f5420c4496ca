namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Office = Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
    internal sealed partial class Globals
    {
        
        private Globals()
        {
        }

        private static ThisAddIn _ThisAddIn;

        private static Microsoft.Office.Tools.Outlook.Factory _factory;
        
        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return _ThisAddIn;
            }
            set
            {
                if ((_ThisAddIn == null))
                {
                    _ThisAddIn = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory
        {
            get
            {
                return _factory;
            }
            set
            {
                if ((_factory == null))
                {
                    _factory = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }

        private static ThisRibbonCollection _ThisRibbonCollection;
        
        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if ((Globals._ThisRibbonCollection == null))
                {
                    Globals._ThisRibbonCollection = new ThisRibbonCollection(((Microsoft.Office.Tools.Factory)(_factory)).GetRibbonFactory());
                }
                return Globals._ThisRibbonCollection;
            }
        }
        
        private static ThisFormRegionCollection _ThisFormRegionCollection;
        
        internal static ThisFormRegionCollection FormRegions
        {
            get
            {
                if ((Globals._ThisFormRegionCollection == null))
                {
                    Globals._ThisFormRegionCollection = new ThisFormRegionCollection(ThisAddIn.GetFormRegions());
                }
                return _ThisFormRegionCollection;
            }
        }
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
    internal sealed partial class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory) :
                base(factory)
        {
        }
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ThisFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase
    {
        public ThisFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list) : 
                base(list)
        {
        }
        
        internal WindowFormRegionCollection this[Outlook.Explorer explorer]
        {
            get
            {
                return ((WindowFormRegionCollection)(Globals.ThisAddIn.GetFormRegions(explorer, typeof(WindowFormRegionCollection))));
            }
        }
        
        internal WindowFormRegionCollection this[Outlook.Inspector inspector]
        {
            get
            {
                return ((WindowFormRegionCollection)(Globals.ThisAddIn.GetFormRegions(inspector, typeof(WindowFormRegionCollection))));
            }
        }
    }
}
