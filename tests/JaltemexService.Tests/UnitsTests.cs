/*
 * Tests the service with two units sharing a link, with a JBUS unit, and with a USB link. Three
 * tests run the service beside a UpsLine and check three things: the messages Run.Next reads from
 * the service, the text the line hears or said, and the events and readings stored in the service
 * folder's database. The last test builds the main thread object and calls MakeSendByte
 * repeatedly, checking each frame it leaves in the JBus object.
 */
using System;
using System.Collections;
using System.Linq;
using UPSConsoleApplication.CommunicationProtocol;
using Xunit;

namespace JaltemexService.Tests
{
    /// <summary>Several units on one link, the JBUS protocol and the USB link.</summary>
    public class UnitsTests
    {
        [Fact]
        public void EachUnitOnTheLinkIsPolledStoredAndWatchedApart()
        {
            // Both config entries name the same link and differ in their fourth field, 1 and 2.
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Checkout.Config("1", "2", "2", "UPS1,Q1," + Line.Link + ",1,2400", "3", "UPS2,Q1," + Line.Link + ",2,2400")))
            {
                Line.StartUps();
                // Unit 2's load is set to 70 before the start, so its readings can be told apart
                // from unit 1's, which show 030.
                Line.Type("2 load 70");
                Run.Start();
                // These waits come in this order: unit 1's three replies, then unit 2's two.
                Run.Next(m => m.StartsWith("M1,Q1Data,(220.0 220.0 220.0 030 "), 20);
                Run.Next(m => m.StartsWith("M1,Q2Data,("), 10);
                Run.Next(m => m.StartsWith("M1,IData,#STANDIN UPS     UNIT1"), 10);
                Run.Next(m => m.StartsWith("M2,Q1Data,(220.0 220.0 220.0 070 "), 20);
                Run.Next(m => m.StartsWith("M2,IData,#STANDIN UPS     UNIT2"), 10);
                // Only unit 2's utility is cut.
                Line.Type("2 utility off");
                Checkout.WaitForEvent(Run.Folder, 1, 40);
                // Both units carry event 10, and event 1 is expected under Machine2 alone.
                Assert.Equal(new[] { 10 }, Checkout.Events(Run.Folder, "Machine1"));
                Assert.Equal(new[] { 10, 1 }, Checkout.Events(Run.Folder, "Machine2"));
                // UPS2's readings land in Machine1. Machine0, UPS1's table, must hold no load
                // other than 30.
                Checkout.WaitUntil(() => Checkout.Query(Run.Folder, "select * from Machine1 where Load = 70 and InputVoltage = 0").Rows.Count > 0, 20, "UPS2's reading");
                Assert.Equal(0, Checkout.Query(Run.Folder, "select * from Machine0 where Load <> 30").Rows.Count);
            }
        }

        [Fact]
        public void AJbusUnitIsReadRegisterBlockByBlockThenWritten()
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Checkout.Config("2", "UPS1,JBUS," + Line.Link + ",1,2400")))
            {
                Line.StartUps();
                Run.Start();
                // The write is awaited first. Then the first six reads heard are checked in order,
                // with their 17-character "unit 1 JBUS read " prefix cut off.
                Line.Heard("unit 1 JBUS write 15B0=1", 30);
                Assert.Equal(new[] { "1000 x1", "1000 x12", "1020 x4", "1040 x4", "1060 x48", "10E0 x32" },
                    Line.Said.Where(l => l.StartsWith("unit 1 JBUS read ")).Select(l => l.Substring(17)).Take(6));
                Checkout.WaitForEvent(Run.Folder, 10);
            }
        }

        [Fact]
        public void AUnitOnUsbIsReachedThroughItsUsbSerialDevice()
        {
            // The config's link is the word USB while the line sits on /dev/ttyUSB0, so a reading
            // arriving shows the service reached that device.
            using (UpsLine Line = new UpsLine("/dev/ttyUSB0"))
            using (ServiceRun Run = new ServiceRun(Checkout.Config("2", "UPS1,Q1,USB,1,2400")))
            {
                Line.StartUps();
                Run.Start();
                Run.Next(m => m.StartsWith("M1,Q1Data,(220.0 "), 20);
            }
        }

        [Fact]
        public void MakeSendByteWalksTheJbusRegisterReadsThenRepeatsTheWriteEachClosedByItsCrc()
        {
            // The config's unit number 7 appears as the first byte of every frame.
            object Main = Inside.NewMainThread(Checkout.Config("2", "UPS1,JBUS,/dev/null,7,2400"));
            JBus Bus = (JBus)Inside.Get(Main, "MyJBus");
            // Seven calls to MakeSendByte; each frame's first six bytes are kept as hex text.
            string[] Frames = Enumerable.Range(0, 7).Select(i =>
            {
                Inside.Call(Main, "MakeSendByte", "JBUS", null);
                byte[] Frame = Bus.GetSendData;
                // Bytes 6 and 7 hold the CRC of the first six, low byte first. Shift binds tighter
                // than the bitwise or, so Frame[7] is moved up eight bits before the two are
                // joined.
                Assert.Equal(JBus.CRC16(Frame, 6), Frame[6] | Frame[7] << 8);
                return BitConverter.ToString(Frame, 0, 6);
            }).ToArray();
            // Five frames with 03 in the second byte walk the addresses 1000, 1020, 1040, 1060 and
            // 10E0 with counts 0C, 04, 04, 30 and 20. These are 12, 4, 4, 48 and 32, the live
            // test's reads after its first. The sixth and seventh calls give the same frame with
            // 06.
            Assert.Equal(new[] { "07-03-10-00-00-0C", "07-03-10-20-00-04", "07-03-10-40-00-04", "07-03-10-60-00-30", "07-03-10-E0-00-20", "07-06-15-B0-00-01", "07-06-15-B0-00-01" }, Frames);
            // MemAddress ends at 0x1000 plus twice 0xB0, which is 0x1160, and is compared as a
            // long.
            Assert.Equal(0x1000 + 0xB0 * 2L, Inside.Get(Main, "MemAddress"));
        }
    }
}
