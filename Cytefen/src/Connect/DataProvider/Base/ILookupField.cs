/*
 * A field whose values are picked from a list of lookup choices.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.DataProvider.Base
{
    public interface ILookupField :IField
    {
        List<ILookupChoice> LookupChoices { get; set; }
    }
}
