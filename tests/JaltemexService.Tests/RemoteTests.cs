using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UPSConsoleApplication.Net;
using Xunit;

namespace JaltemexService.Tests
{
    /// <summary>Serving readings to other stations, and following a station.</summary>
    public class RemoteTests
    {
        /// <summary>
        /// Load 045: one ordinary reading.
        /// </summary>
        private const string Q1 = "M1,Q1Data,(221.0 220.0 219.0 045 50.0 2.17 28.0 00000001\r";
        /// <summary>
        /// The same reading with load 120, expected to raise event 8.
        /// </summary>
        private const string Overload = "M1,Q1Data,(221.0 220.0 219.0 120 50.0 2.17 28.0 00000001\r";
        /// <summary>
        /// Input voltage and frequency 0 with the first status bit set, expected to raise event 1.
        /// </summary>
        private const string Failed = "M1,Q1Data,(000.0 000.0 219.0 045 00.0 2.10 28.0 10000001\r";

        private static void SendUntil(RemoteServer Station, string Message, Func<bool> Done, string What)
        {
            // Resends every 100 ms, and only while a follower is connected, until Done holds; it
            // fails after 30 s.
            Checkout.WaitUntil(() =>
            {
                if (RemoteServerOneTcpUser.NetClientCon)
                    Station.ServerSendCommand(Message);
                return Done();
            }, 30, What);
        }

        [Fact]
        public void AFollowerPassesOnStoresAndActsOnTheStationsLinesStoresNothingWhileItIsLostAndFindsItAgain()
        {
            RemoteServer Station = new RemoteServer();
            Station.StartService();
            using (ServiceRun Run = new ServiceRun(Checkout.Config("0", "127.0.0.2")))
            {
                try
                {
                    Run.Start();
                    SendUntil(Station, Q1, () => Checkout.Query(Run.Folder, "select * from Machine0 where InputVoltage = 221 and Load = 45").Rows.Count > 0, "the stored reading");
                    Run.Next(m => m == Q1, 10);
                    SendUntil(Station, Overload, () => Checkout.Events(Run.Folder).Contains(8), "the overload event");
                    // The overload keeps being sent while the event is awaited. After 3 s more,
                    // exactly one 8 must be in the log, so a repeated overload is logged once.
                    Thread.Sleep(3000);
                    Assert.Single(Checkout.Events(Run.Folder), 8);
                    SendUntil(Station, Failed, () => Checkout.Events(Run.Folder).Contains(1), "the utility failed event");

                    // Once the station is gone, the number of stored rows must not change over the
                    // next 3 s.
                    Station.StopService();
                    Thread.Sleep(2000);
                    int Stored = Checkout.Query(Run.Folder, "select * from Machine0").Rows.Count;
                    Thread.Sleep(3000);
                    Assert.Equal(Stored, Checkout.Query(Run.Folder, "select * from Machine0").Rows.Count);
                    Station = new RemoteServer();
                    Station.StartService();
                    // Resent until the follower reconnects. The extra send after that makes sure
                    // one copy goes out on the new connection.
                    SendUntil(Station, "M1,FData,#220.0 005 24.00 50.0\r", () => RemoteServerOneTcpUser.NetClientCon, "the follower back");
                    Station.ServerSendCommand("M1,FData,#220.0 005 24.00 50.0\r");
                    Run.Next(m => m == "M1,FData,#220.0 005 24.00 50.0\r", 10);
                }
                finally
                {
                    // Stops whichever station is current, the first or the new one.
                    Station.StopService();
                }
            }
        }

        [Fact]
        public void AStationServerWhoseListenerFailsIsBuiltAgainByThePollLoop()
        {
            // Holding the station port makes the next StartService fail, which sets
            // RemoteServerRestart.
            TcpListener Taken = new TcpListener(IPAddress.Any, TcpLink.StationPort);
            Taken.Start();
            RemoteServer Failing = new RemoteServer();
            Failing.StartService();
            Assert.True(RemoteServerOneTcpUser.RemoteServerRestart);
            // The port is freed before the poll tick so the rebuild can bind it.
            Taken.Stop();

            // A serial port name that does not exist, so the tick cannot reach a UPS.
            object Main = Inside.NewMainThread(Checkout.Config("2", "UPS1,Q1,/dev/null-none,1,2400"));
            // Invoked as the timer would invoke it, with null sender and empty args. It must clear
            // the flag and leave a working server in NetSocketServer.
            Inside.Call(Main, "PollTimer_Tick", null, EventArgs.Empty);
            Assert.False(RemoteServerOneTcpUser.RemoteServerRestart);
            RemoteServer Rebuilt = (RemoteServer)Inside.Get(Main, "NetSocketServer");
            try
            {
                using (TcpClient Follower = new TcpClient("127.0.0.1", TcpLink.StationPort))
                    Assert.True(Follower.Connected);
            }
            finally
            {
                Rebuilt.StopService();
            }
        }
    }
}
