/*
 * Registers JaltemexService with InstallUtil. One installer sets the account the process runs
 * under. The other names the service and makes Windows start it at boot; that name matches the
 * ServiceName the service gives itself.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace UPSConsoleApplication
{
    /// <summary>What InstallUtil installs, and removes with -u: the JaltemexService service.</summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            ServiceProcessInstaller Process = new ServiceProcessInstaller();
            // With LocalSystem, InstallUtil asks for no user name or password.
            Process.Account = ServiceAccount.LocalSystem;
            ServiceInstaller Service = new ServiceInstaller();
            Service.ServiceName = "JaltemexService";
            Service.StartType = ServiceStartMode.Automatic;
            Installers.Add(Process);
            Installers.Add(Service);
        }
    }
}
