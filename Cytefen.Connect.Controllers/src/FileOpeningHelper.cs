/*
 * Reads file associations from XML and turns a file URL into what should be opened: the URL
 * itself, an application string of the form Type:Arguments|url, or a web viewer URL.
 * ParseFileAssociations builds the list that OpenFile searches by extension, falling back to an
 * entry whose Ext is "default". OpenFile is the only method here that starts a process.
 * GetFileApplicationUrl and GetFileWebUrl take an association that has already been chosen and
 * only build strings. They split site, folder and file URLs by plain string replacement, so they
 * expect those URLs to share prefixes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.Common;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Controllers
{
    public static class FileOpeningHelper
    {
        /// <summary>
        /// Each FileAssociation child of the root fills one entry from its Ext and Default
        /// attributes and from its optional Application and Web elements. Null or empty input gives
        /// an empty list. Any error is swallowed, and whatever entries were built before it are
        /// returned.
        /// </summary>
        public static List<FileAssociation> ParseFileAssociations(string fileAssociationsXml)
        {
            var fileAssociations = new List<FileAssociation>();
            try
            {
                if (!string.IsNullOrEmpty(fileAssociationsXml))
                {
                    foreach (var item in XDocument.Parse(fileAssociationsXml).Root.Elements("FileAssociation"))
                    {
                        FileAssociation fileAssociation = new FileAssociation
                        {
                            Ext = item.Attribute("Ext")?.Value,
                            Default = item.Attribute("Default")?.Value
                        };

                        var xeApplication = item.Element("Application");
                        if (xeApplication != null)
                        {
                            var application = new FileAssociationApplication
                            {
                                Method = xeApplication.Attribute("Method")?.Value,
                                Type = xeApplication.Attribute("Type")?.Value,
                                Arguments = xeApplication.Attribute("Arguments")?.Value
                            };
                            // Names are lowercased for this check, so any casing of method, type
                            // or arguments stays out of OtherAttributes, while the typed
                            // properties above read only Method, Type and Arguments. Other
                            // attributes, such as Key, Value or FileName read by GlobalSearch,
                            // keep their written names, so lookups in the dictionary are
                            // case-sensitive.
                            string[] knownNames = { "method", "type", "arguments" };
                            application.OtherAttributes = new Dictionary<string, string>();
                            foreach (var attrib in xeApplication.Attributes())
                            {
                                if (Array.IndexOf(knownNames, attrib.Name.ToString().ToLowerInvariant()) < 0)
                                {
                                    if (application.OtherAttributes.ContainsKey(attrib.Name.ToString()))
                                    {
                                        application.OtherAttributes[attrib.Name.ToString()] = attrib.Value;
                                    }
                                    else
                                    {
                                        application.OtherAttributes.Add(attrib.Name.ToString(), attrib.Value);
                                    }
                                }
                            }
                            fileAssociation.Application = application;
                        }

                        var xeWeb = item.Element("Web");
                        if (xeWeb != null)
                        {
                            var web = new Web
                            {
                                Method = xeWeb.Attribute("Method")?.Value
                            };
                            fileAssociation.Web = web;
                        }

                        fileAssociations.Add(fileAssociation);
                    }
                }
            }
            catch
            {
            }
            return fileAssociations;
        }

        /// <summary>
        /// Rejects anything but an absolute http or https URL before doing any work. An empty
        /// openType falls back to the association's Default. Only a case-insensitive "application",
        /// together with an Application element, changes what is started; in every other case the
        /// original, untrimmed URL is used.
        /// </summary>
        public static void OpenFile(List<FileAssociation> fileAssociations, string fileUrl, string openType = "")
        {
            if (!IsWebUrl(fileUrl))
            {
                throw new ArgumentException("File URL must be an absolute http or https address.", nameof(fileUrl));
            }

            string fileUrlEncoded = fileUrl;
            fileUrl = fileUrl.TrimEnd('/');
            string fileExtension = fileUrl.Substring(fileUrl.LastIndexOf('.') + 1).ToLower();

            FileAssociation fileAssociation = fileAssociations.FirstOrDefault(fa => fa?.Ext?.ToLower() == fileExtension);
            if (fileAssociation == null)
            {
                //try to get default file association
                fileAssociation = fileAssociations.FirstOrDefault(fa => fa?.Ext?.ToLower() == "default");
            }

            if (fileAssociation != null)
            {
                if (string.IsNullOrEmpty(openType))
                {
                    openType = fileAssociation.Default;
                }

                if (openType?.ToLower() == "application" && fileAssociation.Application != null)
                {
                    FileAssociationApplication application = fileAssociation.Application;
                    string applicationName = application.Type;
                    var applicationArgs = application.Arguments == null ? string.Empty : (application.Arguments.EndsWith("|") ? application.Arguments : application.Arguments + "|");
                    fileUrlEncoded = applicationName + ":" + applicationArgs + fileUrl?.EncodeUrlForSpecialChars();
                }
            }

            Process.Start(fileUrlEncoded?.EncodeUrlForSpecialChars());
        }

        private static bool IsWebUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Unlike OpenFile, does not encode fileUrl.
        /// </summary>
        public static string GetFileApplicationUrl(string fileUrl, FileAssociation fileAssociation)
        {
            FileAssociationApplication application = fileAssociation.Application;
            if (application == null)
            {
                return fileUrl;
            }

            string applicationName = application.Type;
            string applicationArgs = string.Empty;
            if (application.Arguments != null)
            {
                applicationArgs = application.Arguments.EndsWith("|") ? application.Arguments : application.Arguments + "|";
            }

            return applicationName + ":" + applicationArgs + fileUrl;
        }

        /// <summary>
        /// Method is compared case-insensitively. A missing association, Web element or Method, or
        /// any value other than preview and officewebapp, returns fileUrl unchanged.
        /// </summary>
        public static async Task<string> GetFileWebUrl(string fileUrl, FileAssociation fileAssociation, string fullWebUrl, string folderUrl, string fileGuid, string tenantUrl)
        {
            string webFileUrl = fileUrl;
            switch (fileAssociation?.Web?.Method?.ToLower())
            {
                case "preview":
                    webFileUrl = await GetFilePreviewUrl(fileUrl, fileAssociation, fullWebUrl, folderUrl, tenantUrl);
                    break;
                case "officewebapp":
                    webFileUrl = GetOfficeWebAppUrl(fileUrl, fileAssociation, fullWebUrl, folderUrl, fileGuid, tenantUrl);
                    break;
            }
            return webFileUrl;
        }

        private static async Task<string> GetFilePreviewUrl(string fileUrl, FileAssociation fileAssociation, string fullWebUrl, string folderUrl, string tenantUrl)
        {
            Uri fileUri = new Uri(fileUrl);
            // to get the tenant url ie https://domain.sharepoint.com
            tenantUrl = fileUri.GetLeftPart(UriPartial.Authority);
            string docLibraryUrl = folderUrl.Replace(fullWebUrl, string.Empty).Split('/')[1];   //names with slashes wont work
            string idUrl = fileUrl.Replace(tenantUrl, string.Empty);
            string parentUrl = folderUrl.Replace(tenantUrl, string.Empty);
            // Files on the configured OneDrive host get the onedrive.aspx viewer, and all others
            // get their library's AllItems.aspx view. Both address the file by its server-relative
            // id and its folder by parent, e.g. /sites/a/Docs/b.pdf and /sites/a/Docs.
            if (await OneDriveUrlVerifier.IsOneDriveUrl(fileUrl))
            {
                return fullWebUrl + "/_layouts/15/onedrive.aspx?id=" + idUrl + "&parent=" + parentUrl;
            }
            else
            {
                return fullWebUrl + "/" + docLibraryUrl + "/Forms/AllItems.aspx?id=" + idUrl + "&parent=" + parentUrl;
            }
        }

        private static string GetOfficeWebAppUrl(string fileUrl, FileAssociation fileAssociation, string fullWebUrl, string folderUrl, string fileGuid, string tenantUrl)
        {
            string docLibraryUrl = folderUrl.Replace(fullWebUrl, string.Empty).Split('/')[1];
            string idUrl = fileUrl.Replace(tenantUrl, string.Empty);
            string parentUrl = folderUrl.Replace(tenantUrl, string.Empty);
            string fileExtension = fileUrl.Substring(fileUrl.LastIndexOf('.') + 1).ToLower();
            string previewDocumentUrl = fullWebUrl + "/" + docLibraryUrl + "/Forms/AllItems.aspx?id=" + idUrl + "&parent=" + parentUrl + "&action=interactivepreview";//open file in DMS
            string connectedSPTenantURL = fullWebUrl.Remove(0, tenantUrl.Length);
            string openWithOffice;
            // The old and new format of each pair share a w, x or p marker. Any other extension
            // leaves the marker empty, and the library preview URL is returned instead.
            switch (fileExtension)
            {
                case "doc":
                    openWithOffice = "/:w:/r";
                    break;

                case "docx":
                    openWithOffice = "/:w:/r";
                    break;

                case "xls":
                    openWithOffice = "/:x:/r";
                    break;

                case "xlsx":
                    openWithOffice = "/:x:/r";
                    break;

                case "ppt":
                    openWithOffice = "/:p:/r";
                    break;

                case "pptx":
                    openWithOffice = "/:p:/r";
                    break;

                default:
                    openWithOffice = string.Empty;
                    break;
            }
            // Braces are added only where missing, so "abc", "{abc" and "abc}" all become "{abc}".
            if (!fileGuid.StartsWith("{"))
            {
                fileGuid = "{" + fileGuid;
            }
            if (!fileGuid.EndsWith("}"))
            {
                fileGuid = fileGuid + "}";
            }
            string tempOfficeWebUrl = tenantUrl + openWithOffice + connectedSPTenantURL + "/_layouts/15/Doc.aspx?sourcedoc=" + fileGuid + "&action=interactivepreview";
            if (string.IsNullOrEmpty(openWithOffice))
            {
                tempOfficeWebUrl = previewDocumentUrl;
            }

            return tempOfficeWebUrl;
        }
    }
}
