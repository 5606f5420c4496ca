// Stand-in for the VSTO runtime's Outlook part (Microsoft.Office.Tools.Outlook: OutlookAddInBase, Factory, form regions),
// written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using OutlookApplication = Microsoft.Office.Interop.Outlook.Application;
using OutlookExplorer = Microsoft.Office.Interop.Outlook.Explorer;
using OutlookInspector = Microsoft.Office.Interop.Outlook.Inspector;

namespace Microsoft.Office.Tools.Outlook
{
    public interface Factory : Microsoft.Office.Tools.Factory
    {
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(object host, object hostItem, string primaryCookie, string identifier, object containerComponent);
    }

    /// <summary>The factory the host hands to the add-in: one ribbon factory for all its ribbons.</summary>
    public sealed class OutlookFactory : Factory
    {
        private readonly RibbonFactory _ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() => _ribbonFactory;

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(object host, object hostItem, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }
    }

    /// <summary>A form region shown in an Outlook explorer or inspector.</summary>
    public interface IFormRegion
    {
    }

    /// <summary>The form regions of one window, or of the add-in.</summary>
    public class FormRegionCollectionBase : ReadOnlyCollection<IFormRegion>
    {
        public FormRegionCollectionBase(IList<IFormRegion> list) : base(list)
        {
        }
    }

    public abstract class OutlookAddInBase : AddInBase
    {
        private readonly List<KeyValuePair<IFormRegion, object>> _formRegions = new List<KeyValuePair<IFormRegion, object>>();

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
            : base(factory, serviceProvider, primaryCookie, identifier)
        {
        }

        /// <summary>The Outlook instance the add-in runs in; set from the host item in Initialize.</summary>
        public OutlookApplication Application { get; protected set; }

        /// <summary>The host shows a form region in an explorer or inspector window.</summary>
        public void AddFormRegion(IFormRegion formRegion, object window)
        {
            _formRegions.Add(new KeyValuePair<IFormRegion, object>(formRegion, window));
        }

        /// <summary>The host closes a form region.</summary>
        public void RemoveFormRegion(IFormRegion formRegion)
        {
            _formRegions.RemoveAll(pair => ReferenceEquals(pair.Key, formRegion));
        }

        /// <summary>Every open form region of the add-in.</summary>
        public IList<IFormRegion> GetFormRegions()
        {
            return _formRegions.Select(pair => pair.Key).ToList();
        }

        /// <summary>The form regions shown in the explorer, as a collection of the given type (constructed from an IList&lt;IFormRegion&gt;).</summary>
        public FormRegionCollectionBase GetFormRegions(OutlookExplorer explorer, Type formRegionCollectionType)
        {
            return CreateCollection(explorer, formRegionCollectionType);
        }

        /// <summary>The form regions shown in the inspector, as a collection of the given type.</summary>
        public FormRegionCollectionBase GetFormRegions(OutlookInspector inspector, Type formRegionCollectionType)
        {
            return CreateCollection(inspector, formRegionCollectionType);
        }

        private FormRegionCollectionBase CreateCollection(object window, Type formRegionCollectionType)
        {
            IList<IFormRegion> regions = _formRegions.Where(pair => ReferenceEquals(pair.Value, window)).Select(pair => pair.Key).ToList();
            return (FormRegionCollectionBase)Activator.CreateInstance(formRegionCollectionType, regions);
        }
    }
}
