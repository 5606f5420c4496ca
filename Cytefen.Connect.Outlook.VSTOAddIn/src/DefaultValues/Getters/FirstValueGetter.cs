namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters
{
    using System.Threading.Tasks;
    using System.Xml.Linq;

    class FirstValueGetter : BaseValueGetter
    {
        private static class Names
        {
            public static readonly XName SourceProperty = "SourceProperty";
        }

        public FirstValueGetter(XElement schema) : base(schema)
        {
        }

        /// <summary>
        /// Returns the first non-null, non-empty result of the child getters, in document order.
        /// </summary>
        public override async Task<object> GetValueAsync(DefaultValuesContext defaultValuesContext)
        {
            if (defaultValuesContext != null)
            {
                //Evaluate child Getters
                var elements = Schema.Elements();
                foreach (var element in elements)
                {
                    // Every child element must be a known getter name, or the factory throws and
                    // the whole evaluation fails.
                    var getter = GetterFactory.CreateGetter(element);
                    if (getter != null)
                    {
                        var getResult = await getter.GetValueAsync(defaultValuesContext);
                        // A child that found nothing returns an empty string, so it is skipped
                        // and the search continues.
                        if (getResult != null && !Equals(getResult, string.Empty))
                        {
                            return getResult;
                        }
                    }
                }
            }

            return string.Empty;
        }
    }
}
