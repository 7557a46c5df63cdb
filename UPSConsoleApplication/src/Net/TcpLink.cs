using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UPSConsoleApplication.Net
{
    /// <summary>
    /// One TCP connection carrying messages. Each message is its text in UTF-8 followed by a line
    /// feed, which no message holds (Q1 lines end in CR, which is kept), so the far end gets every
    /// message whole and unchanged.
    /// </summary>
    public abstract class TcpLink
    {
        /// <summary>The port of the GUI client, on 127.0.0.1.</summary>
        public const int GUIPort = 6001;
        /// <summary>The port on which a watching service serves other stations.</summary>
        public const int StationPort = 6002;

        protected TcpClient Client;

        public bool IsOpen
        {
            get { return Client != null && Client.Connected; }
        }

        /// <summary>Takes over a connected client and reads its messages on a thread of its own.</summary>
        protected void Run(TcpClient client)
        {
            Client = client;
            Thread Reader = new Thread(ReadLoop);
            Reader.IsBackground = true;
            Reader.Start(client);
        }

        private void ReadLoop(object state)
        {
            TcpClient client = (TcpClient)state;
            List<byte> Message = new List<byte>();
            byte[] Buffer = new byte[4096];
            try
            {
                NetworkStream Stream = client.GetStream();
                int Count;
                while ((Count = Stream.Read(Buffer, 0, Buffer.Length)) > 0)
                {
                    for (int i = 0; i < Count; i++)
                    {
                        if (Buffer[i] == 0x0A)
                        {
                            Received(Message.ToArray());
                            Message.Clear();
                        }
                        else
                            Message.Add(Buffer[i]);
                    }
                }
            }
            catch (Exception)
            {
            }
            client.Close();
            Closed();
        }

        public void Send(string Text)
        {
            byte[] Data = Encoding.UTF8.GetBytes(Text + "\n");
            try
            {
                lock (this)
                    Client.GetStream().Write(Data, 0, Data.Length);
            }
            catch (Exception)
            {
                Client.Close();
            }
        }

        public void Close()
        {
            Client.Close();
        }

        protected abstract void Received(byte[] Data);

        protected virtual void Closed()
        {
        }
    }

    /// <summary>Listens on one port and keeps a TcpLink for every client that connects.</summary>
    public abstract class TcpServer
    {
        protected TcpListener Listener;
        protected readonly List<TcpLink> Users = new List<TcpLink>();

        protected void Listen(IPAddress Address, int Port)
        {
            if (Listener != null)
                return;
            try
            {
                Listener = new TcpListener(Address, Port);
                Listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                Listener.Start();
                Thread Acceptor = new Thread(AcceptLoop);
                Acceptor.IsBackground = true;
                Acceptor.Start(Listener);
            }
            catch (SocketException)
            {
                ListenerFailed();
            }
        }

        private void AcceptLoop(object state)
        {
            TcpListener listener = (TcpListener)state;
            try
            {
                while (true)
                {
                    TcpClient Client = listener.AcceptTcpClient();
                    lock (Users)
                        Users.Add(Accept(Client));
                }
            }
            catch (Exception)
            {
                if (Listener == listener)
                    ListenerFailed();
            }
        }

        /// <summary>Stops listening and closes every connection.</summary>
        protected void Stop()
        {
            TcpListener listener = Listener;
            Listener = null;
            if (listener != null)
                listener.Stop();
            lock (Users)
            {
                foreach (TcpLink User in Users)
                    User.Close();
                Users.Clear();
            }
        }

        /// <summary>Sends the text as one message to every connected client.</summary>
        public void ServerSendCommand(string Text)
        {
            lock (Users)
            {
                Users.RemoveAll(User => !User.IsOpen);
                foreach (TcpLink User in Users)
                    User.Send(Text);
            }
        }

        protected abstract TcpLink Accept(TcpClient Client);

        protected virtual void ListenerFailed()
        {
        }
    }
}
