/*
 * Reads one default value from the file details of a DefaultValuesContext, using the schema
 * element's SourceProperty attribute as the key.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters
{
    using System;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    class FileDetailsGetter : BaseValueGetter
    {
        private static class Names
        {
            public static readonly XName SourceProperty = "SourceProperty";
        }

        public FileDetailsGetter(XElement schema) : base(schema)
        {
        }

        public override Task<object> GetValueAsync(DefaultValuesContext defaultValuesContext)
        {
            if (defaultValuesContext != null)
            {
                var sourceProperty = Schema.Attribute(Names.SourceProperty)?.Value;
                if (string.IsNullOrWhiteSpace(sourceProperty))
                {
                    // This only throws when a context is given; with a null context the method
                    // returns an empty string without checking the schema.
                    throw new Exception(string.Format("Invalid ContactValue getter Schema {0}. SourceProperty Value required", Schema));
                }

                //Get file details
                var fileDetails = defaultValuesContext.FileDetails;
                if (fileDetails != null)
                {
                    if (fileDetails.Values.ContainsKey(sourceProperty))
                    {
                        // The stored value is returned as is, even when it is null.
                        return Task.FromResult(fileDetails.Values[sourceProperty]);
                    }
                }
            }

            // An empty string means "not found"; FirstValueGetter skips such results and tries its
            // next child.
            return Task.FromResult((object)string.Empty);
        }
    }
}
