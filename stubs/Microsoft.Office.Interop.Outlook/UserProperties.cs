// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// the named user properties of an item.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public interface UserProperties
    {
        NameSpace Session { get; }
    }

    public class UserPropertiesClass : UserProperties
    {
        private readonly List<UserPropertyClass> _properties = new List<UserPropertyClass>();

        internal UserPropertiesClass(NameSpace session)
        {
            Session = session;
        }

        public NameSpace Session { get; }

        /// <summary>Null when the item has no property of that name.</summary>
        public UserPropertyClass Find(string Name, object Custom = null) =>
            _properties.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));

        /// <summary>A text property starts as an empty string; adding an existing name throws, as in Outlook.</summary>
        public UserPropertyClass Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            if (Find(Name) != null)
            {
                throw new System.Runtime.InteropServices.COMException($"A property named \"{Name}\" already exists.");
            }

            var property = new UserPropertyClass(Name) { Value = string.Empty };
            _properties.Add(property);
            return property;
        }
    }

    /// <summary>A named user property of an item.</summary>
    public class UserPropertyClass
    {
        internal UserPropertyClass(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public dynamic Value { get; set; }
    }
}
