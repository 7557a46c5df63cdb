using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UPSConsoleApplication.Net
{
    public delegate void RemoteReceiveDataDelagte(RemoteServerOneTcpUser TcpUser, byte[] Data);

    /// <summary>
    /// Serves this service's readings to other stations: listens on every address at
    /// StationPort, and each message goes to every connected station.
    /// </summary>
    public class RemoteServer : TcpServer
    {
        public event RemoteReceiveDataDelagte RemoteReceiveDataEvent;

        public void StartService()
        {
            Listen(IPAddress.Any, TcpLink.StationPort);
        }

        public void StopService()
        {
            Stop();
        }

        protected override TcpLink Accept(TcpClient Client)
        {
            return new RemoteServerOneTcpUser(this, Client);
        }

        /// <summary>The listener failed: PollTimer_Tick builds a new server.</summary>
        protected override void ListenerFailed()
        {
            RemoteServerOneTcpUser.RemoteServerRestart = true;
        }

        internal void OnReceive(RemoteServerOneTcpUser TcpUser, byte[] Data)
        {
            RemoteReceiveDataDelagte Handler = RemoteReceiveDataEvent;
            if (Handler != null)
                Handler(TcpUser, Data);
        }
    }

    /// <summary>One station following this service. NetClientCon is true while one is connected.</summary>
    public class RemoteServerOneTcpUser : TcpLink
    {
        private static int Connected = 0;
        public static bool RemoteServerRestart = false;
        private readonly RemoteServer Server;

        public static bool NetClientCon
        {
            get { return Connected > 0; }
        }

        public RemoteServerOneTcpUser(RemoteServer server, TcpClient client)
        {
            Server = server;
            Interlocked.Increment(ref Connected);
            Run(client);
        }

        protected override void Received(byte[] Data)
        {
            Server.OnReceive(this, Data);
        }

        protected override void Closed()
        {
            Interlocked.Decrement(ref Connected);
        }
    }
}
