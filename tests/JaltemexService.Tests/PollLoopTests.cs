using System;
using System.Data;
using System.IO;
using Xunit;

namespace JaltemexService.Tests
{
    /// <summary>The service's poll loop, run as the README starts it, against the UPS stand-in.</summary>
    public class PollLoopTests
    {
        [Fact]
        public void WithNoUpsOnTheLineTheGuiClientHearsTheUnitIsNotConnected()
        {
            using (ServiceRun Run = new ServiceRun(Checkout.Config("2", "UPS1,Q1," + Checkout.NewLink() + ",1,2400")))
            {
                Run.Start();
                Run.Next(m => m == "M1,Machine not connect", 20);
                Checkout.WaitUntil(() => Checkout.Events(Run.Folder).Count > 0, 5, "the event log");
                // Exactly one event, 11, is logged for the unit that never answers.
                Assert.Equal(new[] { 11 }, Checkout.Events(Run.Folder));
            }
        }

        [Fact]
        public void TheReadingsReachTheGuiClientAndDataMdbAndALostUpsIsFoundAgain()
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Checkout.Config("2", "UPS1,Q1," + Line.Link + ",1,2400")))
            {
                Line.StartUps();
                Run.Start();
                string Q1 = Run.Next(m => m.StartsWith("M1,Q1Data,("), 15);
                // The whole Q1 reply is passed on with its '\r'; the fourth field, 030, is the
                // load.
                Assert.Equal("M1,Q1Data,(220.0 220.0 220.0 030 50.0 2.17 28.0 00000001\r", Q1);
                Run.Next(m => m.StartsWith("M1,IData,#STANDIN UPS     UNIT1      1.0"), 10);
                Run.Next(m => m == "M1,FData,#220.0 005 24.00 50.0\r", 10);

                Line.Type("load 80");
                Run.Next(m => m.StartsWith("M1,Q1Data,(220.0 220.0 220.0 080 "), 20);
                // A 2.17 per-cell battery is stored as capacity 100, the same value CalCap gives
                // for it in RuleTests.
                Checkout.WaitUntil(() => Checkout.Query(Run.Folder, "select * from Machine0 where Load = 80 and InputVoltage = 220 and BatteryCapacious = 100").Rows.Count > 0, 10, "a stored reading");
                Assert.Equal(new[] { 10 }, Checkout.Events(Run.Folder));

                Line.StopUps();
                Run.Next(m => m == "M1,Machine not connect", 25);
                Checkout.WaitUntil(() => Checkout.Events(Run.Folder).Count > 1, 5, "the event log");
                Assert.Equal(new[] { 10, 11 }, Checkout.Events(Run.Folder));

                // Bringing it back gives "Machine connect", fresh readings, and event 10 again.
                Line.StartUps();
                Run.Next(m => m == "M1,Machine connect", 20);
                Run.Next(m => m.StartsWith("M1,Q1Data,("), 10);
                Assert.Equal(new[] { 10, 11, 10 }, Checkout.Events(Run.Folder));
            }
        }

        [Fact]
        public void ALinkThatStopsAnsweringIsDroppedOnItsThirdError()
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            {
                Line.StartUps();
                // 2400 is the baud rate, matching the service's config rows.
                ConnectOBJ.RS232 Link = new ConnectOBJ.RS232(Line.Link, 2400);
                Assert.True(Link.TestConnect("Q1,1", true));
                Assert.True(Link.IsConnect);
                int Connects = 0;
                // The handler is added after the first success, so Connects counts only the raises
                // from here on: one after the second success and two after the reconnect.
                Link.ConnectEventHappen += () => Connects++;
                Assert.True(Link.TestConnect("Q1,1", true));
                Assert.Equal(1, Connects);

                Line.StopUps();
                // The first two failures keep IsConnect true; the third sets it false.
                Assert.False(Link.TestConnect("Q1,1", true));
                Assert.False(Link.TestConnect("Q1,1", true));
                Assert.True(Link.IsConnect);
                Assert.False(Link.TestConnect("Q1,1", true));
                Assert.False(Link.IsConnect);

                Line.StartUps();
                Assert.True(Link.TestConnect("Q1,1", true));
                Assert.Equal(2, Connects);
                Link.DisConnect();
            }
        }
    }
}
