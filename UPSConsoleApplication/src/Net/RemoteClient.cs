using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace UPSConsoleApplication.Net
{
    public delegate void RemoteClientReceiveDataDelagte(RemoteClient MySocket, byte[] Data);

    /// <summary>
    /// Follows the station whose address is line 0 of config.co, at its StationPort.
    /// remoteClientData holds the last message received ("" before any, and once the link closes).
    /// </summary>
    public class RemoteClient : TcpLink
    {
        public static string remoteClientData = "";
        public event RemoteClientReceiveDataDelagte RemoteClientReceiveDataEvent;

        public bool ConState
        {
            get { return IsOpen; }
        }

        /// <summary>Connects unless connected already; gives up after a second.</summary>
        public void Connect()
        {
            if (IsOpen)
                return;
            string Station = File.ReadAllLines(MainThread.SearchPath() + "\\config.co")[0];
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult Attempt = client.BeginConnect(Station, StationPort, null, null);
                if (Attempt.AsyncWaitHandle.WaitOne(1000) && client.Connected)
                {
                    client.EndConnect(Attempt);
                    Run(client);
                    return;
                }
            }
            catch (Exception)
            {
            }
            client.Close();
        }

        protected override void Received(byte[] Data)
        {
            remoteClientData = Encoding.UTF8.GetString(Data);
            RemoteClientReceiveDataDelagte Handler = RemoteClientReceiveDataEvent;
            if (Handler != null)
                Handler(this, Data);
        }

        protected override void Closed()
        {
            remoteClientData = "";
        }
    }
}
