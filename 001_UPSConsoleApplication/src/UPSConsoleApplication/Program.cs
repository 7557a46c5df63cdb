using System.ServiceProcess;

namespace UPSConsoleApplication
{
    /// <summary>JaltemexService.exe: the monitoring service.</summary>
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase.Run(new JaltemexService());
        }
    }

    internal class JaltemexService : ServiceBase
    {
        private MainThread Monitor;

        public JaltemexService()
        {
            ServiceName = "JaltemexService";
        }

        protected override void OnStart(string[] args)
        {
            Monitor = new MainThread();
            Monitor.manage();
        }
    }
}
