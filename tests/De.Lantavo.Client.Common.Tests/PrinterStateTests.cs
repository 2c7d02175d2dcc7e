/*
 * Checks the display text and icon that LantavoClientCommonExtensions derives from printer,
 * finisher, scanner and toner state, in the en-US culture. The State helper gives every argument
 * of GetPrinterStateString a neutral default, so each case sets only the flags it tests. Expected
 * strings fix the order of the parts: scanner, numeric codes, errors, warnings, then activities. A
 * null culture yields null. Toner levels outside the range 0 to 1 show the text of a resource key,
 * or null when no key is given.
 */
using System;
using System.Globalization;
using System.Threading;
using De.Lantavo.Client.Common;
using De.Lantavo.Common.Model;
using Xunit;

namespace De.Lantavo.Client.Common.Tests
{
    public class PrinterStateTests
    {
        /// <summary>
        /// A fixed culture keeps the expected English texts independent of the machine's settings.
        /// </summary>
        private static readonly CultureInfo En = CultureInfo.GetCultureInfo("en-US");

        private static string State(LantavoPrinterErrors errors = LantavoPrinterErrors.None, LantavoPrinterWarnings warnings = 0, LantavoPrinterActivities activities = 0,
            LantavoFinishingDeviceErrors folder = LantavoFinishingDeviceErrors.None, LantavoFinishingDeviceErrors stacker = LantavoFinishingDeviceErrors.None,
            long codeError = 0, long codeDoor = 0, long codeJam = 0, LantavoScannerStateInfo scanner = null, bool breakLines = false, CultureInfo culture = null)
        {
            // The 0 is the finishing-device activity, so no finisher activity text appears in
            // cases built through this helper.
            return LantavoClientCommonExtensions.GetPrinterStateString(culture ?? En, errors, warnings, activities, folder, 0, stacker, codeError, codeDoor, codeJam, scanner, breakLines);
        }

        [Fact]
        public void PrinterStateForDisplay()
        {
            var scanner = new LantavoScannerStateInfo { Errors = LantavoScannerError.ScanDocumentJam, Activities = LantavoScannerActivity.Copying };
            var text = LantavoClientCommonExtensions.GetPrinterStateString(En, LantavoPrinterErrors.OutOfPaper | LantavoPrinterErrors.MarginError, LantavoPrinterWarnings.CoverOpen,
                LantavoPrinterActivities.Printing, LantavoFinishingDeviceErrors.None, LantavoFinishingDeviceActivity.StapleOperation, LantavoFinishingDeviceErrors.None, 12, 3, 0, scanner, false);

            // Worked order: scanner error and activity, error code 12 as E12, door code 3 as
            // 'Printer status: Warning U3', the errors with margin before out of paper, the cover
            // warning, Printing, and the stapling finisher activity.
            Assert.Equal("Scanner: document jam, Copying, Error E12, Printer status: Warning U3, Margin error, Out of paper, Cover open, Printing, Finisher stapling", text);
            // An error outranks activity, so out of paper while printing shows as Offline.
            Assert.Equal(IconStatus.Offline, LantavoClientCommonExtensions.GetPrinterStateIconStatus(LantavoPrinterErrors.OutOfPaper, LantavoPrinterActivities.Printing));
            // The cartridge error texts appear and the 0.5 level is not shown as a percentage.
            Assert.Equal("Toner low, No cartridge", LantavoClientCommonExtensions.GetTonerStateString(En, LantavoCartridgeErrors.LowLevelError | LantavoCartridgeErrors.NoCartridge, 0.5, null, false));
        }

        [Theory]
        [InlineData(LantavoPrinterErrors.MarginError, LantavoPrinterActivities.Sleep20Min | LantavoPrinterActivities.WarmingUp, IconStatus.Offline)]
        [InlineData(LantavoPrinterErrors.None, LantavoPrinterActivities.Sleep90Min | LantavoPrinterActivities.OfflineStarting, IconStatus.WarmingUp)]
        [InlineData(LantavoPrinterErrors.None, LantavoPrinterActivities.Sleep90Min | LantavoPrinterActivities.Printing, IconStatus.SleepMode)]
        [InlineData(LantavoPrinterErrors.None, LantavoPrinterActivities.Printing | LantavoPrinterActivities.Job, IconStatus.Ready)]
        public void IconStatusRanksErrorsThenBusyThenSleep(LantavoPrinterErrors errors, LantavoPrinterActivities activities, IconStatus expected)
        {
            // Ranking: any error gives Offline even while warming up. Without errors, warming up
            // or starting gives WarmingUp ahead of sleep. Sleep gives SleepMode even while
            // printing. Plain activity is Ready.
            Assert.Equal(expected, LantavoClientCommonExtensions.GetPrinterStateIconStatus(errors, activities));
#pragma warning disable CS0618
            // The obsolete overload also takes warnings and finisher state, yet must rank the
            // same, so an open cover and a full folder change nothing.
            Assert.Equal(expected, LantavoClientCommonExtensions.GetPrinterStateIconStatus(errors, LantavoPrinterWarnings.CoverOpen, activities, LantavoFinishingDeviceErrors.FolderIsFull, LantavoFinishingDeviceActivity.FoldOperation));
#pragma warning restore CS0618
        }

        [Theory]
        [InlineData(0L, "Integrated finisher error")]
        [InlineData(7L, "Error E7")]
        public void OpenApiErrorCodeReplacesIntegratedFinishingError(long codeError, string expected)
        {
            // Worked: code 0 leaves the generic finisher text, while code 7 replaces it with
            // 'Error E7'.
            Assert.Equal(expected, State(LantavoPrinterErrors.IntegratedFinishingError, codeError: codeError));
        }

        [Theory]
        [InlineData(LantavoFinishingDeviceErrors.StackerFull | LantavoFinishingDeviceErrors.StackerIsClosed, LantavoFinishingDeviceErrors.FolderIsOpen, true, "Stacker full, Finishing device output not correctly connected")]
        [InlineData(LantavoFinishingDeviceErrors.None, LantavoFinishingDeviceErrors.FolderIsOpen | LantavoFinishingDeviceErrors.StackerIsClosed, true, "Folder open, Finishing device output not correctly connected")]
        [InlineData(LantavoFinishingDeviceErrors.None, LantavoFinishingDeviceErrors.None, true, "Finisher sensing error")]
        [InlineData(LantavoFinishingDeviceErrors.StackerFull, LantavoFinishingDeviceErrors.FolderIsOpen, false, "Ready")]
        public void FinisherDetailsOnlyUnderGroupFlagStackerFirst(LantavoFinishingDeviceErrors stacker, LantavoFinishingDeviceErrors folder, bool groupFlag, string expected)
        {
            // Stacker and folder details appear only when this group flag is set. Without the flag
            // the state reads Ready even with both details present.
            var errors = groupFlag ? LantavoPrinterErrors.FinishingDeviceOutputNotCorrectlyConnected : LantavoPrinterErrors.None;
            // A stacker detail wins over a folder detail, StackerIsClosed adds no text, and the
            // flag's own text follows the detail. When there is no detail at all, the whole entry
            // reads 'Finisher sensing error'.
            Assert.Equal(expected, State(errors, folder: folder, stacker: stacker));
        }

        [Fact]
        public void LineBreaksJamCodeAndNullCulture()
        {
            // With breakLines the separator after the code becomes a comma and a newline. Jam code
            // 5 shows as 'Warning J5'.
            Assert.Equal("Printer status: Warning J5," + Environment.NewLine + "Paper jam in the duplex unit",
                State(warnings: LantavoPrinterWarnings.PaperJamInDuplex, codeJam: 5, breakLines: true));
            // A null culture returns null even when there are errors or codes to report.
            Assert.Null(LantavoClientCommonExtensions.GetPrinterStateString(null, LantavoPrinterErrors.OutOfPaper, 0, 0, 0, 0, 0, 1, 0, 0, null, false));
            Assert.Null(LantavoClientCommonExtensions.GetTonerStateString(null, LantavoCartridgeErrors.NoCartridge, 0.5, null, false));
        }

        [Theory]
        [InlineData(0.456, null, "46%")]
        [InlineData(0.0, "_EditorString_Ready", "0%")]
        [InlineData(1.2, "_EditorString_Ready", "Ready")]
        [InlineData(-0.1, null, null)]
        public void TonerLevelAsPercentOrKeyTextOutOfRange(double level, string key, string expected)
        {
            // The thread's UI culture is pinned to en-US and restored in finally, so 'Ready' is
            // expected even though the culture argument is invariant.
            var previous = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = En;
            try
            {
                // Worked: 0.456 rounds to '46%'. 0.0 is in range, so it still shows '0%' despite
                // the key. 1.2 is out of range and shows the key's text. -0.1 with no key gives
                // null.
                Assert.Equal(expected, LantavoClientCommonExtensions.GetTonerStateString(CultureInfo.InvariantCulture, 0, level, key, false));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }
    }
}
