// Stand-in for Redemption (namespace Redemption), written from this project's callers:
// the user properties of an opened message, written to the stored item when the message is saved.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
    public interface IRDOUserProperties
    {
        /// <summary>Null when the message has no property of that name.</summary>
        RDOUserProperty Find(string Name);

        RDOUserProperty Add(string Name, rdoUserPropertyType Type, bool AddToFolderFields = false, int DisplayFormat = 0);
    }

    public interface RDOUserProperties : IRDOUserProperties
    {
    }

    public interface RDOUserProperty
    {
        dynamic Value { get; set; }
    }

    internal class RDOUserPropertiesClass : RDOUserProperties
    {
        private readonly UserPropertiesClass _stored;
        private readonly List<RDOUserPropertyClass> _properties = new List<RDOUserPropertyClass>();

        internal RDOUserPropertiesClass(UserPropertiesClass stored)
        {
            _stored = stored;
        }

        public RDOUserProperty Find(string Name)
        {
            var property = _properties.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
            if (property == null && _stored.Find(Name) is UserPropertyClass stored)
            {
                property = new RDOUserPropertyClass(stored.Name) { Value = stored.Value };
                _properties.Add(property);
            }

            return property;
        }

        /// <summary>A text property starts as an empty string; adding an existing name throws.</summary>
        public RDOUserProperty Add(string Name, rdoUserPropertyType Type, bool AddToFolderFields = false, int DisplayFormat = 0)
        {
            if (Find(Name) != null)
            {
                throw new System.Runtime.InteropServices.COMException($"A property named \"{Name}\" already exists.");
            }

            var property = new RDOUserPropertyClass(Name) { Value = string.Empty };
            _properties.Add(property);
            return property;
        }

        internal void WriteBack()
        {
            foreach (var property in _properties)
            {
                var stored = _stored.Find(property.Name) ?? _stored.Add(property.Name, OlUserPropertyType.olText);
                stored.Value = property.Value;
            }
        }
    }

    internal class RDOUserPropertyClass : RDOUserProperty
    {
        internal RDOUserPropertyClass(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public dynamic Value { get; set; }
    }
}
