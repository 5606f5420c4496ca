/*
 * Reads an XML settings tag for the current user and selects elements from it with XPath. Both
 * methods follow the same steps: skip when no user e-mail is set, request the tag as an admin user
 * with the current customer id, unescape the stored text, parse it and apply the XPath; every
 * failure is logged and reported as null.
 */
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Cytefen.Connect.Controllers.Utility
{
    public static class XmlParser
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Returns the first element matching xpath, or null when nothing matches, the tag is
        /// empty, no user is set or any step throws.
        /// </summary>
        public static async Task<XElement> LoadElementFromCytefenSettings(string tagname, string xpath)
        {
            try
            {
                if (!string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
                {
                    // The request identity is the trimmed e-mail, with IsAdmin set to true and the
                    // customer id as ClientId.
                    UserDetail userDetail = new UserDetail()
                    {
                        UserId = CytefenConnectContext.Instance.UserEmailId.Trim(),
                        ClientId = CytefenConnectContext.Instance.CustomerId, IsAdmin = true
                    };
                    var tagValue = await SettingsController.Instance.GetSettingTagValueAsync(userDetail, true, tagname);
                    if (!string.IsNullOrEmpty(tagValue))
                    {
                        // Turns \" into a quote and a literal \n into a newline, then trims
                        // surrounding quotes, so a quoted, escaped XML string parses as plain XML.
                        tagValue = tagValue.Replace("\\\"", "\"").Replace("\\n", "\n").Trim('"');
                        return XDocument.Parse(tagValue).XPathSelectElement(xpath);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e.ToString(), "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            // Reached when no user e-mail is set, the tag value is empty, or an exception was
            // logged.
            return null;
        }

        /// <summary>
        /// Same lookup as LoadElementFromCytefenSettings, but returns every match; null means
        /// failure or no user, while an empty sequence means the XPath matched nothing.
        /// </summary>
        public static async Task<IEnumerable<XElement>> LoadMultipleElementsFromCytefenSettings(string tagname, string xpath)
        {
            try
            {
                if (!string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
                {
                    UserDetail userDetail = new UserDetail()
                    {
                        UserId = CytefenConnectContext.Instance.UserEmailId.Trim(),
                        ClientId = CytefenConnectContext.Instance.CustomerId, IsAdmin = true
                    };
                    var tagValue = await SettingsController.Instance.GetSettingTagValueAsync(userDetail, true, tagname);
                    if (!string.IsNullOrEmpty(tagValue))
                    {
                        tagValue = tagValue.Replace("\\\"", "\"").Replace("\\n", "\n").Trim('"');
                        return XDocument.Parse(tagValue).XPathSelectElements(xpath);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e.ToString(), "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            return null;
        }
    }
}
