/*
 * Checks the add-in's start-up rules that need neither WPF nor Outlook: whether the connectivity
 * check counts as online, how task pane widths scale with the DPI factor, how a licence customer
 * number becomes a client id, and how names, sizes and file names are shortened for display. Three
 * tests change process-wide state (the settings singleton, the pane scale factor, the thread
 * culture) and restore it in a finally block, so tests that run afterwards see the defaults again.
 */
using System;
using System.Globalization;
using System.Threading;
using Cytefen.Connect.Context;
using Xunit;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Tests
{
    // The add-in's rules that run without WPF or Outlook (the pane and ThisAddIn's start need both).
    public class StartRulesTests
    {
        [Fact]
        public void ConnectivityCheckCountsAsOnlineWhenSwitchedOffAndAsOfflineWhenTheCheckFails()
        {
            var settings = CytefenConnectSettings.Instance;
            // Kept so the finally block can restore the shared settings instance whatever the
            // asserts do.
            var before = settings.CheckInternetConnectivity;
            try
            {
                settings.CheckInternetConnectivity = false;
                // With the check switched off, the connection is reported as online without
                // testing anything.
                Assert.True(InternetConnectivity.CheckConnection());

                // On Windows the check would really run, so its result depends on the machine and
                // is not asserted there.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    // No wininet.dll off Windows: the failing check reports offline.
                    settings.CheckInternetConnectivity = true;
                    Assert.False(InternetConnectivity.CheckConnection());
                }
            }
            finally
            {
                settings.CheckInternetConnectivity = before;
            }
        }

        [Fact]
        public void PaneWidthsFollowTheDpiScaleAndLeaveRoomForTheSidebarRule()
        {
            try
            {
                SizeController.SetScaleFactor(1.5);
                // Both expected widths are scaled values: 525 / 1.5 = 350 and 750 / 1.5 = 500.
                Assert.Equal(525, SizeController.GeCollapsedTaskPaneWidth());
                Assert.Equal(750, SizeController.GetExpandedTaskPaneWidth());
                // LoadSelectedEmailDetails hides the sidebar at widths up to expanded minus collapsed.
                Assert.True(SizeController.GetExpandedTaskPaneWidth() - SizeController.GeCollapsedTaskPaneWidth() > 0);
                // The double-width pane must stay narrower than the completely expanded one.
                Assert.True(SizeController.GetDoubleTaskPaneWidth() < SizeController.GetCompletelyExpandedTaskPaneWidth());
            }
            finally
            {
                // Reset to 1 so later tests get unscaled widths.
                SizeController.SetScaleFactor(1);
            }
        }

        [Fact]
        public void LicenceCustomerIdBecomesTheLegacyClientId()
        {
            // Zero means no customer number, which gives an empty id rather than "I0000000".
            Assert.Equal(string.Empty, Tools.GetClientId(0));
            // The number is padded with zeros to seven digits after the "I": 42 becomes "I" +
            // "0000042".
            Assert.Equal("I0000042", Tools.GetClientId(42));
            // A nine-digit number is longer than the padding, so it is kept whole and not cut.
            Assert.Equal("I123456789", Tools.GetClientId(123456789));
        }

        [Fact]
        public void NamesAndSizesAreShortenedForDisplay()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The invariant culture makes "." the decimal point and "," the group separator,
                // so the expected strings match on any machine.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // The initials come from the first two words only, and punctuation is dropped:
                // "Smith," and "John" give "SJ", while "A." is ignored.
                Assert.Equal("SJ", Tools.GetInitials("Smith, John A."));
                // Input made only of punctuation and spaces has no initials.
                Assert.Equal(string.Empty, Tools.GetInitials(" ., "));
                Assert.Equal("100.0 Bytes", Tools.GetAttachmentSize(100));
                // 2048 / 1024 = 2.0, and the value is shown with one decimal.
                Assert.Equal("2.0 KB", Tools.GetAttachmentSize(2048));
                // MB is the largest unit.
                Assert.Equal("2,048.0 MB", Tools.GetAttachmentSize(int.MaxValue));
                // Each character not allowed in a file name (":" and "?") becomes a space, and the
                // leading space is trimmed.
                Assert.Equal("a b .msg", Tools.SanitizeFileName(" a:b?.msg"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
