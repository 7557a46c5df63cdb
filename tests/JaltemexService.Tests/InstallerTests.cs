using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace JaltemexService.Tests
{
    /// <summary>InstallClass.Installer1, run as InstallUtil runs it (the InstallUtil stand-in).</summary>
    public class InstallerTests
    {
        /// <summary>
        /// The installer writes its value "Jaltemex Power Guardian" under this HKLM key.
        /// </summary>
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>The Run value, read by a process of its own: Mono keeps a process's registry in memory.</summary>
        private static string Value()
        {
            // A new csharp process prints the value and exits. Empty output is taken as no value
            // at all.
            Process Reader = Checkout.Start("csharp", "-e 'print(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@\"" + RunKey + "\").GetValue(\"Jaltemex Power Guardian\"));'", "/tmp");
            string Output = Reader.StandardOutput.ReadToEnd().Trim();
            Reader.WaitForExit();
            return Output == "" ? null : Output;
        }

        private static void InstallUtil(string Folder, string Arguments)
        {
            Process Tool = Checkout.Start("mono", "InstallUtil.exe " + Arguments, Folder);
            // Stdout is read to the end before stderr. Both go into the assert message if the exit
            // code is not 0.
            string Output = Tool.StandardOutput.ReadToEnd() + Tool.StandardError.ReadToEnd();
            Tool.WaitForExit();
            Assert.True(Tool.ExitCode == 0, Output);
        }

        [Fact]
        public void InstallRegistersTheUserInterfaceAndUninstallClosesItAndRemovesWhatTheProgramsLeft()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "jaltemex-install-" + Guid.NewGuid().ToString("N"));
            Checkout.Install(Folder, Checkout.Config());
            // The Run key must exist for the installer to write to it and for finally to open it.
            Registry.LocalMachine.CreateSubKey(RunKey).Close();
            // Saved so finally can put back the PATH that the stub folder is added to.
            string Path_ = Environment.GetEnvironmentVariable("PATH");
            Process UserInterface = null;
            try
            {
                InstallUtil(Folder, "InstallClass.dll");
                // The expected value joins the folder and the program with a backslash,
                // Windows-style.
                Assert.Equal(Folder + "\\UserInterface.exe", Value());

                // A copy of mono-sgen named UserInterface, so the process started from it carries
                // the name UserInterface.
                File.Copy("/usr/bin/mono-sgen", Path.Combine(Folder, "UserInterface"));
                // Mono's CloseMainWindow is a SIGTERM, which ends the process at once, so the Kill that
                // follows it may find the process gone; a window asked to close does not end before
                // that Kill on Windows, so the UserInterface here ignores SIGTERM.
                UserInterface = Checkout.Start("sh", "-c 'trap \"\" TERM; exec ./UserInterface UserInterface.exe'", Folder);
                // The name in /proc/<pid>/comm turns to UserInterface only once sh has exec'd, so
                // uninstall is not run before the process can be found by that name.
                Checkout.WaitUntil(() => File.ReadAllText("/proc/" + UserInterface.Id + "/comm") == "UserInterface\n", 10, "UserInterface");

                // Changed in this process so InstallUtil, started next, inherits it and finds the
                // cmd in stubs/cmd first.
                Environment.SetEnvironmentVariable("PATH", Path.Combine(Checkout.Root, "stubs/cmd") + ":" + Path_);
                InstallUtil(Folder, "-u InstallClass.dll");
                Assert.True(UserInterface.WaitForExit(5000), "UserInterface still runs");
                Assert.False(File.Exists(Path.Combine(Folder, "Data.mdb")));
                Assert.Null(Value());
                string Commands = Path.Combine(Folder, "cmd.log");
                // Waits for all six lines, since the netsh lines may arrive after InstallUtil has
                // exited.
                Checkout.WaitUntil(() => File.ReadAllLines(Commands).Length >= 6, 10, "the netsh line");
                // Two cmd sessions are expected: one that goes to the install folder and
                // uninstalls the service, then one that deletes its firewall rule, each ending
                // with exit.
                Assert.Equal(new[] { "/:", "cd \"" + Folder + "\"", "InstallUtil -u JaltemexService.exe", "exit",
                    "netsh advfirewall firewall delete rule name = JaltemexService", "exit" }, File.ReadAllLines(Commands));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", Path_);
                Checkout.Stop(UserInterface);
                // false keeps DeleteValue from throwing when uninstall already removed the value.
                Registry.LocalMachine.OpenSubKey(RunKey, true).DeleteValue("Jaltemex Power Guardian", false);
                Directory.Delete(Folder, true);
            }
        }

        [Fact]
        public void UninstallEndsWhenTheDataFileCannotBeDeleted()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "jaltemex-install-" + Guid.NewGuid().ToString("N"));
            Checkout.Install(Folder, Checkout.Config());
            Registry.LocalMachine.CreateSubKey(RunKey).Close();
            string Path_ = Environment.GetEnvironmentVariable("PATH");
            Process Tool = null;
            try
            {
                InstallUtil(Folder, "InstallClass.dll");
                // Windows refuses to delete a file held open; here a folder named Data.mdb is refused.
                File.Delete(Path.Combine(Folder, "Data.mdb"));
                Directory.CreateDirectory(Path.Combine(Folder, "Data.mdb"));
                Environment.SetEnvironmentVariable("PATH", Path.Combine(Checkout.Root, "stubs/cmd") + ":" + Path_);
                Tool = Checkout.Start("mono", "InstallUtil.exe -u InstallClass.dll", Folder);
                // Uninstall must finish within 60 s, exit 0, and still remove the Run value
                // despite the failed delete.
                Assert.True(Tool.WaitForExit(60000), "uninstall still runs");
                Assert.True(Tool.ExitCode == 0, Tool.StandardOutput.ReadToEnd() + Tool.StandardError.ReadToEnd());
                Assert.Null(Value());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", Path_);
                Checkout.Stop(Tool);
                Registry.LocalMachine.OpenSubKey(RunKey, true).DeleteValue("Jaltemex Power Guardian", false);
                Directory.Delete(Folder, true);
            }
        }
    }
}
