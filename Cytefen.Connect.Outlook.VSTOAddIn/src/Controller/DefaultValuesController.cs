/*
 * Builds a map from SharePoint property names to default values for an email item, driven by the
 * DefaultValuesXML setting. GetDefaultValuesAsync starts one task per DefaultValue element and
 * awaits them together. Each task passes the element's first child to GetterFactory to obtain a
 * getter, then stores the result in a concurrent dictionary keyed by the TargetProperty attribute.
 * The collected entries are copied into a plain Dictionary before being returned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters;
using Cytefen.Connect.Context;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;
using Cytefen.Connect.Context;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.LocationData.SharePoint;
using JetBrains.Annotations;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public class DefaultValuesController
    {
        #region Public methods

        /// <summary>
        /// Returns all or default values for Document sharepoint fields based on the settings XML.
        /// This is only for email items.
        /// </summary>
        /// <param name="defaultValuesContext">The default values context</param>
        /// <returns></returns>
        public static async Task<Dictionary<string, object>> GetDefaultValuesAsync(DefaultValuesContext defaultValuesContext)
        {
            // Keeps the property names and default values
            var defaultValuesDictionary = new ConcurrentDictionary<string, object>();

            await Task.WhenAll(XDocument.Parse(CytefenConnectSettings.Instance.DefaultValuesXML)?
                .Element("DefaultValues")
                .Elements("DefaultValue")
                .Select(async defaultValueElement =>
                {
                    try
                    {
                        // Elements without a TargetProperty attribute are skipped. Any exception
                        // from a getter is swallowed below, so one bad element drops only its own
                        // entry and the rest still complete.
                        if (defaultValueElement.Attribute("TargetProperty") == null) return;
                        var defaultValue = await GetDefaultValueAsync(defaultValueElement, defaultValuesContext);

                        // When several elements share a TargetProperty, a later result replaces
                        // the stored one only if its string form is non-empty. A null or empty
                        // value therefore never overwrites an existing entry, but the first result
                        // stored for a key is kept even if it is null.
                        if (defaultValuesDictionary.ContainsKey(defaultValueElement.Attribute("TargetProperty").Value.ToString()))
                        {
                            var targetProperty = defaultValueElement.Attribute("TargetProperty").Value.ToString();
                            if (!String.IsNullOrEmpty(System.Convert.ToString(defaultValue)))
                            {
                                defaultValuesDictionary[targetProperty] = defaultValue;
                            }
                        }
                        else
                        {
                            defaultValuesDictionary.TryAdd(defaultValueElement.Attribute("TargetProperty").Value.ToString(),
                                defaultValue);
                        }
                    }
                    catch
                    {
                        // Do nothing.
                    }
                }));

            // Converting ConcurrentDictionary back to Dictionary
            return defaultValuesDictionary.ToDictionary(x => x.Key, y => y.Value);
        }

        #endregion Public methods

        [NotNull] private static Task<object> GetDefaultValueAsync(XElement defaultValueElement, DefaultValuesContext defaultValuesContext)
        {
            // Only the first child element selects the getter; with no child element, null is
            // handed to the factory. A null getter yields NullTask, an already completed task
            // whose result is null, so the caller stores null for that property.
            XElement elementToPass = defaultValueElement.Elements().FirstOrDefault();
            var getter = GetterFactory.CreateGetter(elementToPass);
            return getter?.GetValueAsync(defaultValuesContext) ?? NullTask;
        }

        [NotNull]
        private static readonly Task<object> NullTask = Task.FromResult<object>(null);
    }
}
