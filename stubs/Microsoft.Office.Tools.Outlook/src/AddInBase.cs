// Stand-in for the VSTO runtime (Microsoft.Office.Tools.AddInBase, Factory, CustomTaskPaneCollection), written from
// this project's callers. The host constructs the add-in with a Factory and an IServiceProvider that hands out the
// host items (the Outlook Application under typeof(Application)) and drives it through IEntryPoint.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools
{
    public interface Factory
    {
        RibbonFactory GetRibbonFactory();
    }

    /// <summary>The task panes of an add-in; disposed when the add-in shuts down.</summary>
    public sealed class CustomTaskPaneCollection : ISupportInitialize, IDisposable
    {
        private bool _initializing;
        private bool _disposed;

        internal CustomTaskPaneCollection()
        {
        }

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }

    public abstract class AddInBase : IEntryPoint, IServiceProvider, ISupportInitialize
    {
        private readonly Factory _factory;
        private readonly IServiceProvider _serviceProvider;
        private readonly string _primaryCookie;
        private readonly List<IRibbonExtension> _ribbons = new List<IRibbonExtension>();
        private bool _initializing;

        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            _primaryCookie = primaryCookie;
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        /// <summary>The host's data cache, if it offers one.</summary>
        protected ICachedDataProvider DataHost => _serviceProvider.GetService(typeof(ICachedDataProvider)) as ICachedDataProvider;

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        /// <summary>Raises Shutdown.</summary>
        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raises Startup.</summary>
        protected void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The ribbons the add-in shows, created after Initialize: by default one of each ribbon class
        /// (RibbonBase with a parameterless constructor) in the add-in's assembly.
        /// </summary>
        protected virtual IRibbonExtension[] CreateRibbonObjects()
        {
            return GetType().Assembly.GetTypes()
                .Where(type => typeof(RibbonBase).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                .Select(type => (IRibbonExtension)Activator.CreateInstance(type))
                .ToArray();
        }

        /// <summary>A service the add-in offers to the host (e.g. a task-pane factory); null for none.</summary>
        protected virtual object RequestService(Guid serviceGuid)
        {
            return null;
        }

        /// <summary>The host object of the given type and cookie, as the host's service provider hands it out.</summary>
        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            object item = _serviceProvider.GetService(type);
            if (item == null)
            {
                throw new InvalidOperationException($"The host offers no item '{primaryCookie}' of type {type.FullName}.");
            }
            return (T)item;
        }

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
        }

        void IEntryPoint.Initialize()
        {
            Initialize();
            _ribbons.AddRange(CreateRibbonObjects());
        }

        void IEntryPoint.InitializeDataBindings()
        {
            InitializeDataBindings();
        }

        void IEntryPoint.FinishInitialization()
        {
            FinishInitialization();
            foreach (var ribbon in _ribbons)
            {
                (ribbon as RibbonBase)?.RaiseLoad();
            }
        }

        void IEntryPoint.OnShutdown()
        {
            OnShutdown();
        }

        /// <summary>The host asks the add-in for a service by its interface type.</summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return RequestService(serviceType.GUID);
        }
    }
}
