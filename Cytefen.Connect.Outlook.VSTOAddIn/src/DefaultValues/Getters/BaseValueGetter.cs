/*
 * Base for getters that compute a default value from an XML schema element and a
 * DefaultValuesContext. Subclasses hand their element to the constructor, which stores it in
 * Schema, and implement GetValueAsync.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters
{
  internal abstract class BaseValueGetter
  {
    protected readonly XElement Schema;

    [NotNull]
    public abstract Task<object> GetValueAsync(DefaultValuesContext defaultValuesContext);

    protected BaseValueGetter(XElement schema)
    {
      Schema = schema;
    }
  }
}
