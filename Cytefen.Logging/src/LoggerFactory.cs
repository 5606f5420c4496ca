/*
 * Builds loggers from XML settings by reflection. The element's local name is the logger type's
 * full name, and an optional Assembly attribute names a dll to load from the application base
 * folder, optionally under a relative subfolder. The chosen type is constructed with this factory
 * and the settings element, so a composite logger can call back into CreateLogger for its child
 * elements. Type lists from loaded dlls are cached by file name for the whole process.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Cytefen.Logging
{
    public class LoggerFactory
    {
        /// <summary>
        /// Shared by all factory instances and keyed only by the dll file name, not its full path,
        /// so the same file name in two folders maps to one entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type[]> LoadedTypesCache =
            new ConcurrentDictionary<string, Type[]>();

        private readonly string _assemblyRelativePath;

        /// <summary>
        /// Static, filled on first use from the AppDomain base directory and reused afterwards.
        /// </summary>
        private static string _executingFolderPath;

        public LoggerFactory(string environment, string sessionId = null, string assemblyRelativePath = "")
        {
            _assemblyRelativePath = assemblyRelativePath;
            Environment = environment;
            // Without a session id, a new GUID in "D" format (hyphenated, 36 characters) is used.
            SessionId = sessionId ?? Guid.NewGuid().ToString("D");
        }

        public string Environment { get; }
        public string SessionId { get; }

        public ILogger CreateLogger(XElement settings)
        {
            // Created before the try so the catch can still hand back a logger.
            var nullLogger = new NullLogger();
            try
            {
                if (settings == null)
                    return nullLogger;

                var assemblyName = settings.Attribute(XmlNames.Assembly)?.Value;
                // For example, an element named Cytefen.Logging.TimeLogger with
                // Assembly="Cytefen.Logging" loads Cytefen.Logging.dll and looks for that type.
                var type = settings.Name.LocalName;

                // A failed lookup throws ArgumentException, and a bad constructor or cast throws
                // too; the catch below turns any of these into the NullLogger.
                var loggerObject = LoadDllAndGetClassInstance<ILogger>(
                    assemblyName,
                    type,
                    new object[] { this, settings }
                );

                return loggerObject ?? nullLogger;
            }
            catch (Exception exception)
            {
                nullLogger.Log($"{exception}");
                return nullLogger;
            }
        }

        public ILogger CreateLogger(string settings)
        {
            // Blank text returns null rather than a NullLogger, and malformed XML throws from
            // Parse, because this overload has no catch.
            if (string.IsNullOrWhiteSpace(settings))
                return null;

            return CreateLogger(XElement.Parse(settings));
        }

        private static string GetExecutingFolderPath()
        {
            if (_executingFolderPath != null)
                return _executingFolderPath;

            return _executingFolderPath = AppDomain.CurrentDomain.BaseDirectory;
        }

        private static Type[] LoadDll(string path, string assemblyName)
        {
            // Appends the extension unless it is already there in any letter case: "Foo" becomes
            // "Foo.dll", while "Foo.DLL" is kept.
            if (!assemblyName.ToLower().EndsWith(".dll"))
                assemblyName += ".dll";

            // The assembly is loaded on every call; the cache only spares the GetTypes call.
            var dll = Assembly.LoadFrom(Path.Combine(path, assemblyName));
            var key = assemblyName ?? "";

            // TryGetValue and TryAdd are separate steps, so concurrent first loads may both call
            // GetTypes, and the first one added is kept.
            if (!LoadedTypesCache.TryGetValue(key, out var types))
            {
                types = dll.GetTypes();
                LoadedTypesCache.TryAdd(key, types);
            }

            return types;
        }

        private T LoadDllAndGetClassInstance<T>(string assemblyName, string type, object[] constructorParams)
            where T : class
        {
            // A relative path is joined with one backslash: base "C:\app\" and relative "\plugins"
            // give "C:\app\plugins".
            var path = GetExecutingFolderPath();

            // Add relative path
            if (!string.IsNullOrWhiteSpace(_assemblyRelativePath))
                path = path.TrimEnd('\\') + "\\" + _assemblyRelativePath.TrimStart('\\');

            // Find class
            Type typ = null;
            if (string.IsNullOrWhiteSpace(assemblyName))
            {
                // Without an assembly-qualified name, Type.GetType only searches this assembly and
                // the core library, and returns null when nothing is found, which leads to the
                // exception below.
                typ = Type.GetType(type);
                // "[NA]" is used only in the error message.
                assemblyName = "[NA]";
            }
            else
            {
                // Takes the first class assignable to T whose full name matches the element name,
                // ignoring case.
                typ = LoadDll(path, assemblyName)
                    .FirstOrDefault(typ2 => typeof(T).IsAssignableFrom(typ2) &&
                                            typ2.IsClass && string.Equals(
                                                typ2.FullName,
                                                type,
                                                StringComparison.OrdinalIgnoreCase
                                            )
                    );
            }

            // The type needs a constructor that accepts a LoggerFactory and an XElement, in that
            // order.
            if (typ != null)
                // ReSharper disable once AssignNullToNotNullAttribute
                return (T)Activator.CreateInstance(
                    type: typ,
                    bindingAttr: BindingFlags.Default,
                    binder: null,
                    args: constructorParams,
                    culture: null
                );

            throw new ArgumentException("Could not load " + type + " from dll: " + assemblyName);
        }
        
        private static class XmlNames
        {
            internal const string Assembly = "Assembly";
        }
    }
}
