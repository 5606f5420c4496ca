/*
 * Supports opening files outside the browser view in three ways. It checks whether a registry
 * value named in an association's OtherAttributes exists, and it starts the program given by an
 * entry's FileName attribute with a URL. It also looks up which program the system registers for
 * an extension. The first two read FileAssociation entries such as those ParseFileAssociations
 * builds. The lookup keeps non-empty results in CacheManager.Current, so each extension with a
 * registered program is queried once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Cytefen.Connect.ViewModel;
using System.Net.Http;
using Cytefen.Connect.Common;
using Cytefen.Connect.LoggerHelp;
using Microsoft.Win32;

namespace Cytefen.Connect.Controllers
{
    public class GlobalSearch
    {
        static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Get menu item status
        /// </summary>
        /// <param name="fileAssociation">FileAssociation object</param>
        /// <returns></returns>
        public static bool GetTelrikMenuItemPropertiesForPdf(FileAssociation fileAssociation)
        {
            Logger.LogVerbose("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            string keyPath = string.Empty;
            string keyValue = string.Empty;
            Logger.LogVerbose("[GetTelrikMenuItemPropertiesForPDF] getting the attribute value from config file association xml");
            // Returns true when there is no Key attribute or it is empty, so only an association
            // that names a key can report false. A missing Value attribute leaves an empty value
            // name, which Registry.GetValue reads as the key's default value.
            if (fileAssociation.Application.OtherAttributes.TryGetValue("Key", out keyPath)&& !string.IsNullOrEmpty(keyPath))
            {
                Logger.LogVerbose("[GetTelrikMenuItemPropertiesForPDF] keyPath isnot empty");
                if (!fileAssociation.Application.OtherAttributes.TryGetValue("Value", out keyValue))
                {
                    keyValue = string.Empty;
                }

                Logger.LogVerbose("[GetTelrikMenuItemPropertiesForPDF] getting exe path");
                // Registry.GetValue returns null when the key does not exist; that is treated
                // as an empty value and returns false.
                if(string.IsNullOrEmpty(Convert.ToString(Registry.GetValue(keyPath, keyValue, string.Empty))))
                {
                    return false;
                }
            }
            // Only the true path reaches this exit log; the false return skips it.
            Logger.LogVerbose("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            return true;
        }
        /// <summary>
        /// Open the pdf file
        /// </summary>
        /// <param name="fileAssociations">File associations</param>
        /// <param name="fileExtension">file extension</param>
        /// <param name="fileUrl">file url</param>
        public static void OpenPdfFile(List<FileAssociation> fileAssociations, string fileExtension, string fileUrl)
        {
            Logger.LogVerbose("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            Logger.LogVerbose("[OpenPDFFile] Getting file association object");
            // Ext is lowercased but fileExtension is not, so callers must pass the extension
            // lowercase and in the same form as the configured Ext.
            var fileAssociation = fileAssociations.Where(fa => fa.Ext.ToLower() == fileExtension).FirstOrDefault();
            var programFileName = string.Empty;
            // When no entry matches, or the entry has no FileName attribute, nothing is started
            // and no error is raised. The key is case-sensitive, because OtherAttributes keeps
            // names as written.
            if (fileAssociation != null
                && fileAssociation.Application.OtherAttributes.TryGetValue("FileName", out programFileName))
            {
                Logger.LogVerbose("[OpenPDFFile] fileAssociation is not null");
                Process p = new Process();
                // The URL is wrapped in double quotes so that a URL containing spaces reaches the
                // program as a single argument.
                p.StartInfo.Arguments = "\"" + fileUrl + "\"";
                p.StartInfo.FileName = programFileName;
                p.Start();
            }
            Logger.LogVerbose("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath());
        }
        /// <summary>
        /// Get default application
        /// </summary>
        /// <param name="fileExtension"> given file extension</param>
        /// <returns>return the default application</returns>
        public static string GetDefaultApplicationForFile(string fileExtension)
        {
            Logger.LogInformation($"[GlobalSearch][getDefaultApplicationForFile] entered in method");
            string program = string.Empty;

            try
            {
                // "pdf" and ".pdf" both normalise to ".pdf", which gives the cache key
                // "defaultfileprogram.pdf".
                if (!fileExtension.StartsWith("."))
                {
                    fileExtension = "." + fileExtension;
                }

                Logger.LogVerbose($"[GlobalSearch][getDefaultApplicationForFile] checking the cache for file extension {fileExtension}");
                if (!CacheManager.Current.TryGet("defaultfileprogram" + fileExtension, out program))
                {
                    Logger.LogVerbose($"[GlobalSearch][getDefaultApplicationForFile] File extension not found in cache");
                    program = FileDefaultApplication.Query(fileExtension);
                    Logger.LogVerbose($"[GlobalSearch][getDefaultApplicationForFile] Default application {program}");

                    // Empty results are not cached, so an extension with no registered program is
                    // queried again on every call.
                    if (!string.IsNullOrEmpty(program))
                    {
                        Logger.LogVerbose($"[GlobalSearch][getDefaultApplicationForFile] Updating the cache");
                        CacheManager.Current.AddOrUpdate("defaultfileprogram" + fileExtension, program);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are only logged, and the method then returns program as it stood. That is
                // the empty string if the failure came before the cache lookup, such as with a
                // null fileExtension.
                Logger.LogError(exception, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
            Logger.LogInformation($"[GlobalSearch][getDefaultApplicationForFile] method exited");
            return program;
        }
    }
}
