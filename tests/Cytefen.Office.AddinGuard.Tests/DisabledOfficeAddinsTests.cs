/*
 * Runs the add-in guard against the current user's registry: each test lays out Office keys, calls
 * the guard's static methods and reads back what they wrote. xUnit builds a fresh instance for
 * each test, and both the constructor and Dispose delete the 16.0 and Outlook trees. So every test
 * starts from an empty tree and leaves none behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Cytefen.Office.AddinGuard;
using Microsoft.Win32;
using Xunit;

namespace Cytefen.Office.AddinGuard.Tests
{
    /// <summary>
    /// Runs the guard's three jobs against the current user's registry (under Mono, Mono's own files),
    /// on an Office 16.0 tree that the test lays out and removes again.
    /// </summary>
    public class DisabledOfficeAddinsTests : IDisposable
    {
        /// <summary>
        /// Relative to HKEY_CURRENT_USER; the versioned Resiliency keys and the unversioned Addins
        /// keys both hang below it.
        /// </summary>
        private const string Office = @"Software\Microsoft\Office";

        public DisabledOfficeAddinsTests() => Dispose();

        public void Dispose()
        {
            // Passing false means a missing tree is no error, which the constructor depends on
            // before anything has been created.
            Registry.CurrentUser.DeleteSubKeyTree(Office + @"\16.0", false);
            Registry.CurrentUser.DeleteSubKeyTree(Office + @"\Outlook", false);
        }

        /// <summary>
        /// Builds a DisabledItems value: three little-endian 32-bit ints (1, the byte length of the
        /// path, 0), then the path as UTF-16 with a terminating NUL. For "/a" the path takes 3
        /// chars × 2 = 6 bytes, so the value is 12 + 6 = 18 bytes.
        /// </summary>
        private static byte[] DisabledItem(string addinPath)
        {
            // The NUL is appended before encoding, so it is counted in the length written next.
            var path = Encoding.Unicode.GetBytes(addinPath + "\0");
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(1);
                writer.Write(path.Length);
                writer.Write(0);
                writer.Write(path);
                return stream.ToArray();
            }
        }

        [Fact]
        public void RemovesOnlyDisabledCytefenEntries()
        {
            using (var disabled = Registry.CurrentUser.CreateSubKey(Office + @"\16.0\Outlook\Resiliency\DisabledItems"))
            {
                disabled.SetValue("ours", DisabledItem("/addins/Cytefen.Connect.vsto"), RegistryValueKind.Binary);
                disabled.SetValue("theirs", DisabledItem("/addins/Other.Addin.vsto"), RegistryValueKind.Binary);
            }

            // Both entries parse before deletion, so reading covers other add-ins' entries too.
            Assert.Equal(2, DisabledOfficeAddins.GetDisabledAddinRegistryEntries().Count);
            // Only the entry naming the Connect add-in goes; the other entry stays, and its path
            // still reads back intact.
            DisabledOfficeAddins.DeleteAllDisabledCytefenAddinRegistryValues();

            var left = DisabledOfficeAddins.GetDisabledAddinRegistryEntries();
            Assert.Equal("theirs", left.Single().ValueName);
            Assert.Equal("/addins/Other.Addin.vsto", left.Single().AddinPath);
        }

        [Fact]
        public void WritesDoNotDisableListAndLoadBehavior()
        {
            // Creates the versioned Outlook key but no Resiliency key below it, so the guard must
            // create DoNotDisableAddinList itself.
            Registry.CurrentUser.CreateSubKey(Office + @"\16.0\Outlook").Close();
            using (var addin = Registry.CurrentUser.CreateSubKey(Office + @"\Outlook\Addins\Cytefen AS.Cytefen Connect"))
                addin.SetValue("LoadBehavior", 2, RegistryValueKind.DWord);
            using (var other = Registry.CurrentUser.CreateSubKey(Office + @"\Outlook\Addins\Other.Addin"))
                other.SetValue("LoadBehavior", 2, RegistryValueKind.DWord);

            DisabledOfficeAddins.EnsureOfAllCytefenConnectAddinsInDoNotDisableAddinList();
            DisabledOfficeAddins.EnsureLoadBehaviorOfAllCytefenConnectAddins();

            using (var list = Registry.CurrentUser.OpenSubKey(Office + @"\16.0\Outlook\Resiliency\DoNotDisableAddinList"))
            {
                // The main add-in and its Compose entry are both listed, each with the DWORD value
                // 1.
                Assert.Equal(1, list.GetValue("Cytefen AS.Cytefen Connect"));
                Assert.Equal(1, list.GetValue("Cytefen AS.Cytefen Connect.Compose"));
            }
            using (var addins = Registry.CurrentUser.OpenSubKey(Office + @"\Outlook\Addins"))
            {
                Assert.Equal(3, addins.OpenSubKey("Cytefen AS.Cytefen Connect").GetValue("LoadBehavior"));
                Assert.Equal(2, addins.OpenSubKey("Other.Addin").GetValue("LoadBehavior"));
            }
        }
    }
}
