/*
 * Returns the ContactDetails entry named by the schema's SourceProperty attribute; for example
 * SourceProperty="ContactCompany" yields the company name that the factory set. With a null
 * context, no contact details or an unset key, it returns an empty string.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters
{
  internal class ContactValueGetter : BaseValueGetter
  {
    public ContactValueGetter(XElement schema) : base(schema)
    {
    }

    public override Task<object> GetValueAsync(DefaultValuesContext defaultValuesContext)
    {
      if (defaultValuesContext != null)
      {
        string sourceProperty = Schema.Attribute(Names.SourceProperty)?.Value;
        if (string.IsNullOrWhiteSpace(sourceProperty))
        {
          // The missing-attribute error is raised only when a context is given.
          throw new Exception(string.Format("Invalid ContactValue getter Schema {0}. SourceProperty Value required", Schema));
        }

        ContactDetails contactDetails = defaultValuesContext.ContactDetails;
        if (contactDetails != null && contactDetails.Values.ContainsKey(sourceProperty))
        {
          // The stored value can itself be null if the property was set to null.
          return Task.FromResult(contactDetails.Values[sourceProperty]);
        }
      }

      return Task.FromResult<object>(string.Empty);
    }

    private static class Names
    {
      public static readonly XName SourceProperty = "SourceProperty";
    }
  }
}
