/*
 * A list of field names to hide, also enumerable as plain strings.
 */
using System.Collections;
using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Settings.Case
{
    public interface IHideFields : IEnumerable<string>
    {
        List<string> Fields
        {
            get;
            set;
        }
    }
}
