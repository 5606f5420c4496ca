/*
 * Reads one default value from the mail details of a DefaultValuesContext, keyed by the schema's
 * SourceProperty. It can swap that value for a list of strings the schema defines for it.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    class MailPropertyGetter : BaseValueGetter
    {
        private static class Names
        {
            public static readonly XName SourceProperty = "SourceProperty";
        }

        public MailPropertyGetter(XElement schema) : base(schema)
        {
        }

        public override Task<object> GetValueAsync(DefaultValuesContext defaultValuesContext)
        {
            if (defaultValuesContext != null)
            {
                var sourceProperty = Schema.Attribute(Names.SourceProperty)?.Value;

                if (string.IsNullOrWhiteSpace(sourceProperty))
                {
                    throw new Exception(string.Format("Invalid MailProperty getter Schema {0}. SourceProperty Value required", Schema));
                }

                //Get mail details  
                var mailDetails = defaultValuesContext.MailDetails;
                // A key missing from the mail details gives an empty string, which
                // FirstValueGetter treats as not found.
                if (mailDetails.Values.ContainsKey(sourceProperty))
                {
                    var propertyValue = mailDetails.Values[sourceProperty];
                    try
                    {
                        // Child elements act as a lookup table keyed by the mail value. For
                        // example, with the value "High" and a child High element holding Value
                        // elements "A" and "B", the result is the list "A", "B".
                        if (Schema.Elements().Any())
                        {
                            // Element(string) needs a valid XML name, so a value such as "Very
                            // high" throws, as does a null value; the catch below returns the raw
                            // value instead.
                            var childElements = Schema.Element(propertyValue.ToString());
                            if (childElements != null)
                            {
                                var valueList = new List<string>();
                                var values = childElements.Elements("Value");
                                if (values != null && values.Any())
                                {
                                    foreach (var item in values)
                                    {
                                        valueList.Add(item.Value);
                                    }
                                    return Task.FromResult((object)valueList);
                                }
                                // A matching child with no Value elements, or no matching child at
                                // all, leaves the raw mail value.
                                return Task.FromResult(propertyValue);
                            }
                            return Task.FromResult(propertyValue);
                        }
                        return Task.FromResult(propertyValue);
                    }
                    catch (Exception ex)
                    {
                        // ignored
                        return Task.FromResult(propertyValue);
                    }

                }
            }

            return Task.FromResult((object)string.Empty);
        }

    }
}
