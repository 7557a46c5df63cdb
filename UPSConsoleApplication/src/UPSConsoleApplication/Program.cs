using System;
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
            // |DataDirectory| is the program's folder, as Windows gives it to a service.
            AppDomain.CurrentDomain.SetData("DataDirectory", MainThread.SearchPath());
            Monitor = new MainThread();
            Monitor.manage();
        }
    }
}
