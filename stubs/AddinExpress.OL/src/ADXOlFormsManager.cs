// Stand-in for Add-in Express for Outlook (ADXOlFormsManager and its items, events and event args), written from this
// project's callers. The host's part: Initialize raises OnInitialize (where the add-in fills Items), then creates and
// shows, in the active explorer, the form each item names (after ADXBeforeFormInstanceCreate may change its class),
// inside the container control the form names (GetContainerControlType); failures are reported through OnError. The host reports folder switches and new inspectors through the methods
// below, which raise the matching events. Finalize closes every form.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.OL
{
    public enum ADXOlExplorerLayout
    {
    }

    [Flags]
    public enum ADXOlExplorerItemTypes
    {
    }

    [Flags]
    public enum ADXOlExplorerAllowedDropRegions
    {
    }

    public enum ADXOlCachingStrategy
    {
    }

    public enum ADXOlSplitterBehavior
    {
    }

    /// <summary>Which form to show where, and how; the forms it created, one per window.</summary>
    public class ADXOlFormsCollectionItem
    {
        private readonly Dictionary<object, ADXOlForm> _forms = new Dictionary<object, ADXOlForm>();

        public ADXOlExplorerLayout ExplorerLayout { get; set; }

        public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }

        public ADXOlExplorerAllowedDropRegions ExplorerAllowedDropRegions { get; set; }

        public ADXOlCachingStrategy Cached { get; set; }

        public ADXOlSplitterBehavior Splitter { get; set; }

        public bool AlwaysShowHeader { get; set; }

        public bool IsMinimizedStateAllowed { get; set; }

        public bool IsHiddenStateAllowed { get; set; }

        public bool IsDragDropAllowed { get; set; }

        public bool CloseButton { get; set; }

        public bool UseOfficeThemeForBackground { get; set; }

        /// <summary>The full name of the ADXOlForm class to create.</summary>
        public string FormClassName { get; set; }

        /// <summary>The form shown in the given explorer or inspector, or null.</summary>
        public ADXOlForm GetForm(object window)
        {
            return window != null && _forms.TryGetValue(window, out var form) ? form : null;
        }

        internal void AddForm(object window, ADXOlForm form) => _forms[window] = form;

        internal IList<ADXOlForm> TakeForms()
        {
            var forms = _forms.Values.ToList();
            _forms.Clear();
            return forms;
        }
    }

    public class ADXOlFormsCollection : Collection<ADXOlFormsCollectionItem>
    {
    }

    public class BeforeFormInstanceCreateEventArgs : EventArgs
    {
        public BeforeFormInstanceCreateEventArgs(ADXOlFormsCollectionItem item, Type formClassType)
        {
            Item = item;
            FormClassType = formClassType;
        }

        public ADXOlFormsCollectionItem Item { get; }

        /// <summary>The class the manager creates; a handler may replace it.</summary>
        public Type FormClassType { get; set; }
    }

    public class BeforeFolderSwitchExEventArgs : EventArgs
    {
        public BeforeFolderSwitchExEventArgs(object explorerObj, object srcFolder, object dstFolder)
        {
            ExplorerObj = explorerObj;
            SrcFolder = srcFolder;
            DstFolder = dstFolder;
        }

        public object ExplorerObj { get; }

        public object SrcFolder { get; }

        public object DstFolder { get; }

        /// <summary>Set by a handler to keep the explorer on its folder.</summary>
        public bool Cancel { get; set; }
    }

    public class FolderSwitchEventArgs : EventArgs
    {
        public FolderSwitchEventArgs(object explorerObj)
        {
            ExplorerObj = explorerObj;
        }

        public object ExplorerObj { get; }
    }

    public class FolderSwitchExEventArgs : FolderSwitchEventArgs
    {
        public FolderSwitchExEventArgs(object explorerObj, object folderObj) : base(explorerObj)
        {
            FolderObj = folderObj;
        }

        public object FolderObj { get; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }

        /// <summary>Set by a handler that dealt with the error; otherwise the manager rethrows it.</summary>
        public bool Handled { get; set; }
    }

    /// <summary>What Office asks for when it offers custom task panes to an add-in that hosts Add-in Express panes.</summary>
    public sealed class CTPFactoryGettingTaskPane : ICustomTaskPaneConsumer
    {
        private CTPFactoryGettingTaskPane()
        {
        }

        public static CTPFactoryGettingTaskPane Instance { get; } = new CTPFactoryGettingTaskPane();
    }

    public class ADXOlFormsManager : Component
    {
        public delegate void OnComponentInitialize_EventHandler();

        public delegate void BeforeFormInstanceCreate_EventHandler(object sender, BeforeFormInstanceCreateEventArgs args);

        public delegate void BeforeFolderSwitchEx_EventHandler(object sender, BeforeFolderSwitchExEventArgs args);

        public delegate void FolderSwitch_EventHandler(object sender, FolderSwitchEventArgs args);

        public delegate void FolderSwitchEx_EventHandler(object sender, FolderSwitchExEventArgs args);

        public delegate void NewInspector_EventHandler(object inspectorObj);

        public delegate void Error_EventHandler(object sender, ErrorEventArgs args);

        public event OnComponentInitialize_EventHandler OnInitialize;

        public event BeforeFormInstanceCreate_EventHandler ADXBeforeFormInstanceCreate;

        public event BeforeFolderSwitchEx_EventHandler ADXBeforeFolderSwitchEx;

        public event FolderSwitch_EventHandler ADXFolderSwitch;

        public event FolderSwitchEx_EventHandler ADXFolderSwitchEx;

        public event NewInspector_EventHandler ADXNewInspector;

        public event Error_EventHandler OnError;

        public ADXOlFormsCollection Items { get; } = new ADXOlFormsCollection();

        private bool _initialized;

        /// <summary>
        /// Starts the manager for the add-in: raises OnInitialize, then creates each item's form for the active
        /// explorer of the add-in's Outlook Application (its "Application" member) and shows it.
        /// </summary>
        public void Initialize(object addinModule)
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            OnInitialize?.Invoke();
            var application = FindApplication(addinModule);
            var explorer = application?.ActiveExplorer();
            if (explorer == null)
            {
                return;
            }
            foreach (var item in Items)
            {
                CreateForm(item, explorer, IntPtr.Zero);
            }
        }

        /// <summary>Closes and disposes every form the manager created.</summary>
        public void Finalize(object addinModule)
        {
            foreach (var item in Items)
            {
                foreach (var form in item.TakeForms())
                {
                    var region = form.TopLevelControl as Form;
                    form.Close();
                    form.Dispose();
                    region?.Close();
                    region?.Dispose();
                }
            }
            _initialized = false;
        }

        /// <summary>The host switches an explorer to another folder; false when a handler cancelled it.</summary>
        public bool SwitchFolder(object explorerObj, object srcFolder, object dstFolder)
        {
            var before = new BeforeFolderSwitchExEventArgs(explorerObj, srcFolder, dstFolder);
            ADXBeforeFolderSwitchEx?.Invoke(this, before);
            if (before.Cancel)
            {
                return false;
            }
            ADXFolderSwitch?.Invoke(this, new FolderSwitchEventArgs(explorerObj));
            ADXFolderSwitchEx?.Invoke(this, new FolderSwitchExEventArgs(explorerObj, dstFolder));
            return true;
        }

        /// <summary>The host opened an inspector window.</summary>
        public void NewInspector(object inspectorObj)
        {
            ADXNewInspector?.Invoke(inspectorObj);
        }

        /// <summary>Creates and shows the item's form in the window, unless one is shown there already.</summary>
        public ADXOlForm CreateForm(ADXOlFormsCollectionItem item, object window, IntPtr windowHandle)
        {
            var existing = item.GetForm(window);
            if (existing != null)
            {
                return existing;
            }
            try
            {
                var args = new BeforeFormInstanceCreateEventArgs(item, FindType(item.FormClassName));
                ADXBeforeFormInstanceCreate?.Invoke(this, args);
                if (args.FormClassType == null || !typeof(ADXOlForm).IsAssignableFrom(args.FormClassType))
                {
                    throw new InvalidOperationException($"'{item.FormClassName}' is not an ADXOlForm class.");
                }
                var form = (ADXOlForm)Activator.CreateInstance(args.FormClassType);
                form.Window = window;

                // The pane sits in its container (the type the form names), which fills the region of the Outlook
                // window; without a native Outlook window the region is a window of its own.
                var container = form.CreateContainer();
                var region = new Form { Text = form.Text, ShowInTaskbar = false, ClientSize = form.Size };
                container.Dock = DockStyle.Fill;
                region.Controls.Add(container);
                form.TopLevel = false;
                container.Controls.Add(form);
                form.CurrentOutlookWindowHandle = windowHandle != IntPtr.Zero ? windowHandle : region.Handle;
                item.AddForm(window, form);
                region.Show();
                form.Show();
                return form;
            }
            catch (Exception ex)
            {
                var error = new ErrorEventArgs(ex);
                OnError?.Invoke(this, error);
                if (!error.Handled)
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>The Outlook Application the add-in keeps in a member named Application (property or field, most derived first).</summary>
        private static Outlook.Application FindApplication(object addinModule)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = addinModule?.GetType(); type != null; type = type.BaseType)
            {
                object value = type.GetField("Application", flags)?.GetValue(addinModule) ?? type.GetProperty("Application", flags)?.GetValue(addinModule);
                if (value is Outlook.Application application)
                {
                    return application;
                }
            }
            return null;
        }

        private static Type FindType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                return null;
            }
            return Type.GetType(fullName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
        }
    }
}
