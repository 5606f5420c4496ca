/*
 * Reads and rewrites the current user's Office registry so that the vendor's add-ins are not left
 * disabled. GetDisabledAddinRegistryEntries scans Resiliency\DisabledItems under each Office
 * version key from 15 up and each listed application, and decodes an add-in path from each binary
 * value. DeleteAllDisabledCytefenAddinRegistryValues filters those entries by file name and
 * removes them one at a time through DeleteDisabledAddinEntry. Two other methods write the product
 * names into each version's DoNotDisableAddinList and set LoadBehavior on matching keys under each
 * application's Addins key. Key paths pass between methods as full names starting with
 * HKEY_CURRENT_USER, and the deleting and updating methods strip that prefix before reopening.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace Cytefen.Office.AddinGuard
{
    public static class DisabledOfficeAddins
    {
        /// <summary>
        /// Returns every decodable DisabledItems value for all qualifying versions and
        /// applications. Missing keys are skipped, so a machine without Office gives an empty list.
        /// </summary>
        public static IReadOnlyList<DisabledAddinRegistryValue> GetDisabledAddinRegistryEntries()
        {
            var disabledAddinRegistryValues = new List<DisabledAddinRegistryValue>();

            using (var officeKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office"))
            {
                if (officeKey != null)
                {

                    // A subkey qualifies only if it ends in ".0" and the digits before its first
                    // dot parse to at least MinimumVersion. "16.0" passes, "14.0" fails, and
                    // "Common" is dropped by the suffix test.
                    var officeVersionKeys = officeKey.GetSubKeyNames().Where(k => k.EndsWith(".0") && int.TryParse(k.Substring(0, k.IndexOf(".", StringComparison.Ordinal)), out int version) && version >= MinimumVersion);
                    foreach (var versionKey in officeVersionKeys)
                    {
                        foreach (var officeAppKey in OfficeAppKeys)
                        {
                            // Path relative to the Office key, for example
                            // "16.0\Excel\Resiliency\DisabledItems". OpenSubKey returns null when
                            // it does not exist.
                            using (var resiliencyDisabledItmesKey = officeKey.OpenSubKey(versionKey + @"\" + officeAppKey + @"\Resiliency\DisabledItems"))
                            {
                                if (resiliencyDisabledItmesKey != null)
                                {
                                    foreach (var valueName in resiliencyDisabledItmesKey.GetValueNames())
                                    {
                                        // The as-cast turns non-binary values into null, and these
                                        // are skipped along with empty ones.
                                        var valueBytes = resiliencyDisabledItmesKey.GetValue(valueName) as byte[];

                                        if (valueBytes != null && valueBytes.Length > 0)
                                        {
                                            int addinPathLength;

                                            using (var memStream = new MemoryStream(valueBytes))
                                            {
                                                using (var binReader = new BinaryReader(memStream))
                                                {
                                                    // The first four bytes are skipped and the next four
                                                    // give the path's byte length. A value shorter than
                                                    // eight bytes makes ReadInt32 throw, which ends the
                                                    // whole scan.
                                                    binReader.ReadInt32();
                                                    addinPathLength = binReader.ReadInt32();
                                                }
                                            }

                                            // The path bytes start at offset 12, so the value must
                                            // hold 12 plus that length. For a length of 20, at
                                            // least 32 bytes are needed.
                                            if (valueBytes.Length >= 12 + addinPathLength)
                                            {
                                                // Decodes the length minus 2 bytes as UTF-16,
                                                // leaving out the final two-byte character. A length
                                                // of 20 yields 18 bytes, that is 9 characters.
                                                var addinPath = Encoding.Unicode.GetString(valueBytes, 12, addinPathLength - 2);
                                                // Name is the full path including the
                                                // HKEY_CURRENT_USER root, and
                                                // DeleteDisabledAddinEntry relies on that prefix.
                                                disabledAddinRegistryValues.Add(new DisabledAddinRegistryValue(resiliencyDisabledItmesKey.Name, valueName, addinPath));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return disabledAddinRegistryValues;
        }

        /// <summary>
        /// Removes one value from its key. The catch only rethrows, so any failure reaches the
        /// caller unchanged.
        /// </summary>
        public static void DeleteDisabledAddinEntry(DisabledAddinRegistryValue disabledAddinRegistryValue)
        {
            try
            {
                var key = disabledAddinRegistryValue.Key;
                // Also rejects a null Key, as in a default-constructed struct, because the
                // null-conditional result is then not true.
                if (key?.StartsWith(CurrentUserKey) != true)
                {
                    throw new Exception($"Unsupported Key: {key}. Only supports {CurrentUserKey}-keys");
                }

                // Drops the root name and the backslash after it, so
                // "HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Word\Resiliency\DisabledItems"
                // becomes "Software\Microsoft\Office\16.0\Word\Resiliency\DisabledItems".
                key = key.Substring(CurrentUserKey.Length + 1);

                // CreateSubKey opens the key writable and creates it if it is absent, instead of
                // returning null for a missing key.
                using (var subKey = Registry.CurrentUser.CreateSubKey(key))
                {
                    if (subKey == null)
                    {
                        throw new Exception($"Key: {disabledAddinRegistryValue.Key} not found");
                    }

                    // DeleteValue with no second argument throws when the value is already gone,
                    // so deleting the same entry twice fails the second time.
                    subKey.DeleteValue(disabledAddinRegistryValue.ValueName);
                }
            }
            catch
            {
                // nothing to do here...
                throw;
            }
        }

        public static void DeleteDisabledAddinEntries(IEnumerable<DisabledAddinRegistryValue> disabledAddinRegistryValues)
        {
            // A null sequence deletes nothing. The first entry that throws stops the loop, and
            // later entries stay in place.
            foreach (var disabledAddinRegistryValue in disabledAddinRegistryValues ?? Enumerable.Empty<DisabledAddinRegistryValue>())
            {
                DeleteDisabledAddinEntry(disabledAddinRegistryValue);
            }
        }

        /// <summary>
        /// Does not throw, because both the logging and the deletion run inside catches, and
        /// deletion errors are written to the log file instead.
        /// </summary>
        public static void DeleteAllDisabledCytefenAddinRegistryValues()
        {
            // Fixed log location. If the folder is missing or cannot be written, the append fails
            // and is ignored.
            var logFilePath = @"c:\temp\DeleteAllDisabledCytefenAddinRegistryLog.txt";
            try
            {
                File.AppendAllLines(logFilePath, new[] { "DeleteAllDisabledCytefenAddinRegistryValues() called" });
            }
            catch (Exception)
            {
            }

            try
            {
                // Only add-ins whose file name starts with "cytefen." in any letter case are
                // removed; other vendors' disabled entries stay.
                DeleteDisabledAddinEntries(GetDisabledAddinRegistryEntries().Where(da => Path.GetFileName(da.AddinPath).StartsWith("cytefen.", StringComparison.OrdinalIgnoreCase)));
            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(logFilePath, new[] { $"Error:        {ex}\\n\\n" });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// For each application, walks Office\&lt;App&gt;\Addins, which sits outside any version
        /// key, and sets LoadBehavior on every subkey whose name starts with "Cytefen AS".
        /// </summary>
        public static void EnsureLoadBehaviorOfAllCytefenConnectAddins()
        {
            using (var officeKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office"))
            {
                if (officeKey != null)
                {
                    foreach (var officeAppKey in OfficeAppKeys)
                    {
                        var addinsKey = officeKey.OpenSubKey(officeAppKey + @"\Addins");

                        if (addinsKey != null)
                        {
                            // Registry key names ignore case (Mono's registry even stores them in
                            // lower case), so the match ignores case like the file-name match used for deletion.
                            foreach (var addInKey in addinsKey.GetSubKeyNames().Where(k => k.StartsWith("Cytefen AS", StringComparison.OrdinalIgnoreCase)))
                            {

                                // addinsKey.Name is the full path with the HKEY_CURRENT_USER
                                // prefix, which UpdateLoadBehavior strips.
                                UpdateLoadBehavior(addinsKey.Name + @"\" + addInKey);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes DWORD entries into Resiliency\DoNotDisableAddinList for every qualifying version
        /// and every listed application.
        /// </summary>
        public static void EnsureOfAllCytefenConnectAddinsInDoNotDisableAddinList()
        {
            // Opened writable because CreateSubKey is called on this key below.
            using (var officeKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office", true))
            {
                if (officeKey != null)
                {
                    var officeVersionKeys = officeKey.GetSubKeyNames().Where(k => k.EndsWith(".0") && int.TryParse(k.Substring(0, k.IndexOf(".", StringComparison.Ordinal)), out int version) && version >= MinimumVersion);
                    foreach (var versionKey in officeVersionKeys)
                    {
                        foreach (var officeAppKey in OfficeAppKeys)
                        {
                            // Creates the whole path when needed, so each version and application
                            // gets the key even if it never had one.
                            using (var officeAddinKey = officeKey.CreateSubKey(versionKey + @"\" + officeAppKey + @"\Resiliency\DoNotDisableAddinList", true))
                            {
                                // Access has no case, so its key is created but gets no values.
                                // Only Outlook also gets the "Cytefen AS.Cytefen Connect.Compose"
                                // name.
                                switch (officeAppKey)
                                {
                                    case "Excel":
                                        // The string "1" is stored as a DWORD of 1 under the name
                                        // "Cytefen AS.Cytefen Connect".
                                        officeAddinKey.SetValue(Manufacturer + "." + ProductName, "1", RegistryValueKind.DWord);

                                        officeAddinKey.Close();
                                        break;
                                    case "Outlook":
                                        officeAddinKey.SetValue(Manufacturer + "." + ProductName, "1", RegistryValueKind.DWord);
                                        officeAddinKey.SetValue(Manufacturer + "." + ProductName + "." + CytefenConnectCompose, "1", RegistryValueKind.DWord);

                                        officeAddinKey.Close();
                                        break;
                                    case "PowerPoint":
                                        officeAddinKey.SetValue(Manufacturer + "." + ProductName, "1", RegistryValueKind.DWord);

                                        officeAddinKey.Close();
                                        break;
                                    case "Word":
                                        officeAddinKey.SetValue(Manufacturer + "." + ProductName, "1", RegistryValueKind.DWord);

                                        officeAddinKey.Close();
                                        break;
                                    case "Visio":
                                        officeAddinKey.SetValue(Manufacturer + "." + ProductName, "1", RegistryValueKind.DWord);

                                        officeAddinKey.Close();
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes a full key name starting with HKEY_CURRENT_USER and sets LoadBehavior on it.
        /// Unlike DeleteDisabledAddinEntry, it does not check the prefix, and it opens rather than
        /// creates the key, so a key that has vanished throws.
        /// </summary>
        private static void UpdateLoadBehavior(string key)
        {
            try
            {
                key = key.Substring(CurrentUserKey.Length + 1);


                using (var subKey = Registry.CurrentUser.OpenSubKey(key, true))
                {
                    if (subKey == null)
                    {
                        throw new Exception($"Key: {key} not found");
                    }

                    // With the DWord kind, the string "3" is stored as the number 3.
                    subKey.SetValue("LoadBehavior", "3", RegistryValueKind.DWord);
                    subKey.Close();
                }
            }
            catch
            {
                // nothing to do here...
                throw;
            }
        }

        /// <summary>
        /// Applications searched by all three registry walks. Registry names ignore case, so the
        /// casing here only affects the paths that get written.
        /// </summary>
        private static readonly string[] OfficeAppKeys = new[] { "Access", "Excel", "Outlook", "PowerPoint", "Word", "Visio" };
        /// <summary>
        /// Lowest major version number that the version-key filter accepts.
        /// </summary>
        private static readonly int MinimumVersion = 15;
        private static readonly string Manufacturer = "Cytefen AS";
        private static readonly string ProductName = "Cytefen Connect";
        private static readonly string CytefenConnectCompose = "Compose";
        /// <summary>
        /// Root prefix of RegistryKey.Name for keys under Registry.CurrentUser. It is stripped
        /// together with its trailing backslash before a key is reopened.
        /// </summary>
        private static readonly string CurrentUserKey = "HKEY_CURRENT_USER";
    }
}
