/*
 * Runs each user-interface job in a separate mono process of UserInterface.Driver.exe, started in
 * a temporary folder that Checkout.Install prepares and the driver is copied into. A job passes
 * only if the process exits 0 within two minutes. The folder is deleted whether the job passes or
 * fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace JaltemexService.Tests
{
    /// <summary>
    /// UserInterface's jobs, each run by UserInterface.Driver from a folder of its own, since the
    /// windows read config.co and Data.mdb beside the program that runs them.
    /// </summary>
    public class UserInterfaceTests
    {
        private static void Run(string Job)
        {
            // A GUID in the name keeps repeated or parallel runs in separate folders.
            string Folder = Path.Combine(Path.GetTempPath(), "jaltemex-ui-" + Guid.NewGuid().ToString("N"));
            Checkout.Install(Folder, Checkout.Config("1", "2", "2", "UPS1,Q1,/dev/null,1,2400", "3", "UPS2,Q1,/dev/null,2,2400"));
            File.Copy(Path.Combine(Checkout.Root, "tests/UserInterface.Driver/bin/Debug/UserInterface.Driver.exe"), Path.Combine(Folder, "UserInterface.Driver.exe"));
            try
            {
                Process Driver = Checkout.Start("mono", "UserInterface.Driver.exe " + Job, Folder);
                // Standard output is read to its end before waiting, so the child cannot stall on
                // a full pipe.
                string Output = Driver.StandardOutput.ReadToEnd();
                Assert.True(Driver.WaitForExit(120000), "the driver did not finish");
                // On failure the message carries the driver's output, which holds its exception
                // and the message-box texts it collected.
                Assert.True(Driver.ExitCode == 0, Output + Driver.StandardError.ReadToEnd());
            }
            finally
            {
                Directory.Delete(Folder, true);
            }
        }

        /// <summary>
        /// Each string names a private static method of Driver that the driver looks up by
        /// reflection.
        /// </summary>
        [Fact]
        public void DataLogShowsAUnitsReadingsOfADayNewestFirst() { Run("DataLog"); }

        [Fact]
        public void DataLogExportsTheGridToTextAndThroughExcel() { Run("Export"); }

        [Fact]
        public void OscillographDrawsTheChosenSeriesOfItsWindowAndRefusesABadTime() { Run("Oscillograph"); }

        [Fact]
        public void EachLanguageChangesTheOpenWindows() { Run("Language"); }
    }
}
