/*
 * Builds the value getter named by a schema element's name, so nested schemas such as FirstValue
 * can build their children the same way.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters
{
    using System;
    using System.Xml.Linq;

    class GetterFactory
    {
        public static BaseValueGetter CreateGetter(XElement schema)
        {
            // XName.ToString includes any namespace as "{namespace}name", so only elements without
            // a namespace match these cases.
            switch (schema.Name?.ToString())
            {
                case GetterTypes.ContactValue:
                    {
                        return new ContactValueGetter(schema);
                    }
                case GetterTypes.MailProperty:
                    {
                        return new MailPropertyGetter(schema);
                    }
                case GetterTypes.FirstValue:
                    {
                        return new FirstValueGetter(schema);
                    }
                case GetterTypes.Conditional:
                    {
                        return new ConditionalGetter(schema);
                    }
                case GetterTypes.FileDetails:
                    {
                        return new FileDetailsGetter(schema);
                    }
            }
            // Element names with no case here, including Today, CurrentUser and StaticValue, end
            // up here.
            throw new NotSupportedException(string.Format("Getter type not supported {0}", schema));
        }
    }
}
