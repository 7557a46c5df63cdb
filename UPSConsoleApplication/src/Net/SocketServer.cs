using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UPSConsoleApplication.Net
{
    public delegate void ReceiveDataDelagte(SocketServerOneTcpUser TcpUser, byte[] Data);

    /// <summary>The service's end of the link to its GUI client, on 127.0.0.1 at GUIPort.</summary>
    public class SocketServer : TcpServer
    {
        public event ReceiveDataDelagte ReceiveDataEvent;

        public void StartService()
        {
            Listen(IPAddress.Loopback, TcpLink.GUIPort);
        }

        protected override TcpLink Accept(TcpClient Client)
        {
            return new SocketServerOneTcpUser(this, Client);
        }

        internal void OnReceive(SocketServerOneTcpUser TcpUser, byte[] Data)
        {
            ReceiveDataDelagte Handler = ReceiveDataEvent;
            if (Handler != null)
                Handler(TcpUser, Data);
        }
    }

    /// <summary>
    /// One GUI client. Its last command stays in GUIRequest until MainThread takes it;
    /// ConnectCorrect is true while a GUI client is connected.
    /// </summary>
    public class SocketServerOneTcpUser : TcpLink
    {
        private static int Connected = 0;
        public static string GUIRequest;
        private readonly SocketServer Server;

        public static bool ConnectCorrect
        {
            get { return Connected > 0; }
        }

        public SocketServerOneTcpUser(SocketServer server, TcpClient client)
        {
            Server = server;
            Interlocked.Increment(ref Connected);
            Run(client);
        }

        protected override void Received(byte[] Data)
        {
            GUIRequest = Encoding.UTF8.GetString(Data).TrimEnd('\r');
            Server.OnReceive(this, Data);
        }

        protected override void Closed()
        {
            Interlocked.Decrement(ref Connected);
        }
    }
}
