// Stand-in for the VSTO runtime (Microsoft.VisualStudio.Tools.Applications.Runtime), written from this project's callers.
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the add-in class the host starts; the number orders several startup objects.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }

    /// <summary>What the host calls on an add-in, in this order: Initialize, InitializeDataBindings, FinishInitialization; OnShutdown at unload.</summary>
    public interface IEntryPoint
    {
        void Initialize();

        void InitializeDataBindings();

        void FinishInitialization();

        void OnShutdown();
    }

    /// <summary>The document-level data cache; an Outlook add-in's host offers none.</summary>
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }

        void FillCachedData(object hostItem);

        void StartCaching(object hostItem, string memberName);

        void StopCaching(object hostItem, string memberName);

        bool IsCached(object hostItem, string memberName);

        bool NeedsFill(object hostItem, string memberName);
    }
}
