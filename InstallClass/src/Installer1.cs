/*
 * Hooks a .NET Installer's install and uninstall events to add and remove the parts of the app
 * that setup does not track itself. After install it writes an HKLM Run value that points at
 * UserInterface.exe in the install folder. At uninstall, SearchPath and UninstallService read that
 * value back to find the folder, so it must still exist until RemoveReg deletes it last. Uninstall
 * stops the two UI processes, then runs InstallUtil -u and a netsh firewall rule removal through
 * hidden cmd.exe shells, and deletes Data.mdb in between. If the registry read fails, both lookups
 * fall back to a fixed folder on drive C.
 */
namespace InstallClass
{
    using System;
    using System.Configuration.Install;
    using System.ComponentModel;
    using Microsoft.Win32;
    using System.IO;
    using System.Diagnostics;
    using System.Threading;
    using System.Management;

    /// <summary>
    /// RunInstaller(true) lets InstallUtil and setup custom actions find this class and run it.
    /// </summary>
    [RunInstaller(true)]
    public class Installer1 : Installer
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose; the shown code adds nothing to
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Installer1()
        {
            InitializeComponent();
            // The handlers are attached in the constructor, so they run on every install or
            // uninstall that uses this installer.
            this.BeforeUninstall += new InstallEventHandler(Installer1_BeforeUninstall);
            this.AfterInstall += new InstallEventHandler(Installer1_AfterInstall);
        }

        /// <summary>
        /// Remove Service and registry information before uninstalling
        /// </summary>
        private void Installer1_BeforeUninstall(object sender, InstallEventArgs e)
        { 
            // Runs the removal steps in a fixed order: stop the tools, remove the service, delete
            // the data file, remove the firewall rule, remove the startup entry. Each case sets
            // Step to the next step, and case 3 ends the loop.
            int Step = 1;
            bool Running = true;
            while (Running)
            {
                string path = "";
                switch (Step)
                {
                    case 1:
                        CloseUI();
                        // Kill does not wait for the process to exit, so the pause gives the
                        // killed processes time to end and release their files before the service
                        // is removed and the data file is deleted.
                        Thread.Sleep(5000);
                        Step = 2;
                        break;
                    case 2:            
                        // UninstallService and SearchPath both read the Run value, so they must
                        // run before RemoveReg deletes it at the end of this step.
                        UninstallService();
                        path = SearchPath();
                        // Retries the delete once a second, ten times at most, so a file held
                        // open or a folder that is not there does not hold uninstall up for good.
                        for (int Try = 0; Try < 10; Try++)
                        {
                            try { 
                                // path has no trailing backslash, so one is added; a Run value of
                                // "D:\App\UserInterface.exe" gives "D:\App" and then
                                // "D:\App\Data.mdb".
                                File.Delete(path + "\\Data.mdb"); 
                            }
                            catch { 
                                Thread.Sleep(1000); 
                                continue; 
                            }
                            // A successful delete leaves the loop. After ten failures the loop
                            // ends and uninstall goes on with the file still in place.
                            break;
                        }
                        Process processFw = new Process();
                        processFw.StartInfo.FileName = "cmd.exe";
                        processFw.StartInfo.UseShellExecute = false;
                        processFw.StartInfo.RedirectStandardInput = true;
                        processFw.StartInfo.RedirectStandardOutput = true;
                        processFw.StartInfo.RedirectStandardError = true;
                        processFw.StartInfo.CreateNoWindow = true;
                        processFw.Start();
                        processFw.StandardInput.WriteLine("netsh advfirewall firewall delete rule name = JaltemexService");
                        processFw.StandardInput.WriteLine("exit");
                        // The shell gets its commands on stdin, and "exit" ends it. Reading stdout
                        // to the end blocks until the shell exits, so the rule is gone before
                        // RemoveReg runs.
                        processFw.StandardOutput.ReadToEnd();
                        processFw.Close();
                        RemoveReg();
                        Step = 3;
                        break;
                    case 3:
                        Running = false; 
                        break;
                }
            }
        }

        /// <summary>
        /// Add app to boot after installation 
        /// </summary>
        private void Installer1_AfterInstall(object sender, InstallEventArgs e)
        {
            // assemblypath is the full path of this installer's assembly. Cutting at the last
            // backslash keeps its folder: "C:\Apps\X\Lib.dll" becomes "C:\Apps\X".
            string str = Context.Parameters["assemblypath"];
            string installPath = str.Substring(0, str.LastIndexOf('\\'));
            // The Run value written here is read back at uninstall time to find the install
            // folder. SearchPath and UninstallService both depend on the "Jaltemex Power Guardian"
            // value name.
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            // The key is opened writable. If the Run key were missing, OpenSubKey would return
            // null and this call would throw.
            key.SetValue("Jaltemex Power Guardian", installPath+@"\UserInterface.exe");
            key.Close();
        }
        private string SearchPath()
        {
            string path = "";
            try
            {
                // && binds tighter than ||, so this tests for version 6.0 or version 5.2.
                if (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 0 || System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor == 2)
                {
                    // The result is compared with the string "64". An empty result from a failed
                    // WMI query goes to the native-key branch.
                    if (Distinguish64or32System() == "64")
                    {
                        // Only this branch, for 64-bit systems with OS version 6.0 or 5.2, reads
                        // the Wow6432Node copy of the Run key.
                        RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run");
                        String RunValue = (string)rk.GetValue("Jaltemex Power Guardian");
                        // A missing value makes RunValue null. A value with no backslash gives -1,
                        // and Substring then throws. The catch below handles both cases.
                        Int32 length = RunValue.LastIndexOf("\\");
                        path = RunValue.Substring(0, length);
                    }
                    else {
                        RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                        String RunValue = (string)rk.GetValue("Jaltemex Power Guardian");
                        Int32 length = RunValue.LastIndexOf("\\");
                        path = RunValue.Substring(0, length);
                    }
                }
                else
                {
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                    String RunValue = (string)rk.GetValue("Jaltemex Power Guardian");
                    Int32 length = RunValue.LastIndexOf("\\");
                    path = RunValue.Substring(0, length);
                }
                return path;
            }
            catch { 
                // Used whenever the key or the value is missing or cannot be parsed.
                path = "C:\\Program Files\\Jaltemex Power Guardian";
                return path; 
            }
        }
        private void CloseUI()
        {
            try
            {
                Process[] Processes = Process.GetProcessesByName("UserInterface");
                if (Processes.Length > 0)
                {
                    // Only the first process with this name is stopped. Kill follows
                    // CloseMainWindow at once, whether or not the window closed.
                    Process pro = Processes[0];
                    pro.CloseMainWindow();
                    pro.Kill();
                }
                else { }
                Processes = Process.GetProcessesByName("UPSSetTool");
                if (Processes.Length > 0)
                {
                    Process pro = Processes[0];
                    pro.CloseMainWindow();
                    pro.Kill();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        private void RemoveReg()
        {
            RegistryKey rk;
            // The second argument, false, keeps DeleteValue from throwing when the value is
            // already absent. A missing key still leaves rk null and throws on the call.
            if (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 0) //Check if OS is Vista
            {
                if (Distinguish64or32System() == "64")
                {
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                    rk.DeleteValue("Jaltemex Power Guardian", false);
                }
                else {
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                    rk.DeleteValue("Jaltemex Power Guardian", false);
                }
            }
            else
            {
                rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                rk.DeleteValue("Jaltemex Power Guardian", false);
            }
        }

        /// <summary>
        /// Uninstall JaltemexService
        /// </summary>
        private void UninstallService()
        {
            Process process = new Process();
            // Configure the process using the StartInfo properties.
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            
            string path_InstallUtil;  //Path used to execute installutil
            try
            {
                // Only the native Run view is read here, unlike SearchPath. Registry paths are
                // case-insensitive, so this lowercase path opens the same key that AfterInstall
                // wrote.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\microsoft\windows\currentversion\Run");
                String RunValue = (string)rk.GetValue("Jaltemex Power Guardian");
                Int32 length = RunValue.LastIndexOf("\\");
                path_InstallUtil = RunValue.Substring(0, length);

            }
            catch{
                path_InstallUtil = "C:\\Program Files\\Jaltemex Power Guardian";

            }
            // Takes the drive letter and adds a colon; "D:\App" gives "D:". Typed alone in cmd,
            // this switches drive, which cd alone does not do.
            string disk = path_InstallUtil.Substring(0, 1) + ":";
            process.Start();
            if (disk == "c" || disk == "C")
            { 
            
            }
            else {
                process.StandardInput.WriteLine(disk);
            }
            // Quotes are removed and the path is wrapped in fresh quotes, so a folder with spaces
            // stays one argument.
            process.StandardInput.WriteLine("cd \"" + path_InstallUtil.Replace("\"", "") + "\"");

            process.StandardInput.WriteLine("InstallUtil -u JaltemexService.exe");
            process.StandardInput.WriteLine("exit");
            // Blocks until the shell has run InstallUtil and exited. This way the service is
            // removed before Data.mdb is deleted.
            process.StandardOutput.ReadToEnd();
            process.Close();
        }


        /// <summary>
        /// check if windows is 64 or 32 bit
        /// </summary>
        public string Distinguish64or32System()
        {
            try
            {
                string addressWidth = string.Empty;

                ConnectionOptions conn = new ConnectionOptions();
                // Runs the query on the local machine through the default WMI namespace.
                ManagementScope scope = new ManagementScope("\\\\localhost", conn);
                ObjectQuery objectQuery = new ObjectQuery("select AddressWidth from Win32_Processor");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, objectQuery);
                ManagementObjectCollection collection = searcher.Get();
                // Each processor overwrites addressWidth, so the last one's width is returned.
                // With no processors, the result stays empty.
                foreach (ManagementBaseObject managementBaseObject in collection)
                {
                    ManagementObject managementObject = (ManagementObject)managementBaseObject;
                    addressWidth = managementObject["AddressWidth"].ToString();
                }

                return addressWidth;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // Callers compare the result with "64", so a failed query counts as a non-64-bit
                // system.
                return string.Empty;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only on an explicit Dispose, not from a finalizer, and then
            // lets the base Installer clean up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
