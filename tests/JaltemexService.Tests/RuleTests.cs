/*
 * Tests the rules the poll loop uses, mostly by reaching into a MainThread through Inside: the
 * frames MakeSendByte builds, the Q1 noise filter, config reading and rotation between units,
 * shutdown queuing, the low-capacity check, and the SMS and mail senders' field checks. JBus CRC,
 * DataHub capacity and UPSDataType storing are tested on their own. Each MainThread is built over
 * a config.co with chosen lines replaced. Some tests write Data.mdb or helper programs into the
 * test folder itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DataHub_Library;
using DataOBJ;
using UPSConsoleApplication.CommunicationProtocol;
using Xunit;

namespace JaltemexService.Tests
{
    /// <summary>The rules the poll loop rests on, inside one MainThread.</summary>
    public class RuleTests
    {
        private static string Frame(object MainThread)
        {
            // MakeSendByte leaves its frame in Q1SendComand, read here as ASCII.
            return Encoding.ASCII.GetString((byte[])Inside.Get(MainThread, "Q1SendComand"));
        }

        private static string Send(object MainThread, string Protocol, string Request)
        {
            Inside.Call(MainThread, "MakeSendByte", Protocol, Request);
            return Frame(MainThread);
        }

        [Fact]
        public void JBusClosesAFrameWithItsModbusCrcLowByteFirst()
        {
            // The standard Modbus example request. Its CRC-16 is 0xCDC5, sent low byte first as C5
            // CD.
            ArrayList Frame_ = new ArrayList { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A };
            JBus Bus = new JBus();
            Bus.AddCRC(ref Frame_);
            Bus.ArrayToByte(Frame_);
            Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0xC5, 0xCD }, Bus.GetSendData);
        }

        [Fact]
        public void MakeSendBytePollsQ1ThriceThenIThenFAndBuildsTheCommands()
        {
            object Main = Inside.NewMainThread(Checkout.Config());
            // Six empty requests: Q1 three times, then I, then F, after which the cycle of five
            // starts again with Q1.
            string[] Poll = Enumerable.Range(0, 6).Select(i => Send(Main, "Q1", "")).ToArray();
            Assert.Equal(new[] { "Q1\r", "Q1\r", "Q1\r", "I\r", "F\r", "Q1\r" }, Poll);
            // A named command is sent as given, with '\r' appended.
            Assert.Equal("T\r", Send(Main, "Q1", "T"));
            Assert.Equal("TL\r", Send(Main, "Q1", "TL"));
            Assert.Equal("T05\r", Send(Main, "Q1", "T05"));
            Assert.Equal("CT\r", Send(Main, "Q1", "CT"));
            Assert.Equal("C\r", Send(Main, "Q1", "C"));
            Assert.Equal("Q\r", Send(Main, "Q1", "Q"));
            Assert.Equal("S05R0010\r", Send(Main, "Q1", "S05R0010"));
            Assert.Equal("S.5\r", Send(Main, "Q1", "S.5"));
        }

        [Fact]
        public void MakeSendByteGivesEachUnitsFramesItsPowerByte()
        {
            object Main = Inside.NewMainThread(Checkout.Config("1", "2", "2", "A,Q1,/dev/null,1,2400", "3", "B,Q1,/dev/null,3,2400"));
            Inside.Set(Main, "MachineIndex", 2);
            string[] Poll = new[] { 1, 2, 3, 4 }.Select(State => { Inside.Set(Main, "States1", State); return Send(Main, "Q1", ""); }).ToArray();
            Assert.Equal(new[] { "Q1\x03\r", "Q2\x03\r", "I\x03\r", "F\x03\r" }, Poll);
            // A ",n" suffix puts the byte n before '\r'; ",0" adds none.
            Assert.Equal("T\x02\r", Send(Main, "Q1", "T,2"));
            Assert.Equal("T\r", Send(Main, "Q1", "T,0"));
            Assert.Equal("S05R0010\x04\r", Send(Main, "Q1", "S05R0010,4"));
        }

        [Fact]
        public void MakeSendByteBuildsTheShutdownAndTestFramesOfEachForm()
        {
            object Main = Inside.NewMainThread(Checkout.Config());
            Assert.Equal("S05R0010\r", Send(Main, "Command", "S05R0010"));
            Assert.Equal("S05\r", Send(Main, "Command", "S05"));

            Main = Inside.NewMainThread(Checkout.Config("1", "2", "56", "T,5"));
            Assert.Equal("T\x02\r", Send(Main, "Command", "T,2"));
            Assert.Equal("S05R0010\x03\r", Send(Main, "Command", "S05R0010,3"));
            Assert.Equal("S05\x03\r", Send(Main, "Command", "S05,3"));
            // The "---" and "--" in the request are filled from tmpSTime and tmpRTime. With these
            // values the frame comes out as S05R0055 followed by byte 2.
            Inside.Set(Main, "tmpSTime", DateTime.Today.ToString("yyyy/MM/dd") + ",2");
            Inside.Set(Main, "tmpRTime", "01:00,2");
            Assert.Equal("S05R0055\x02\r", Send(Main, "Q1", "S05---R--,2"));
        }

        [Fact]
        public void Q1NoiseCheckTakesAJumpOnlyOnItsThirdReplyInARow()
        {
            object Main = Inside.NewMainThread(Checkout.Config());
            Func<string, string> Check = Q1 => (string)Inside.Call(Main, "Q1NoiseCheck", Q1);
            // Jump differs from Steady by 20 V on input and in the first status bit.
            string Steady = "(220.0 220.0 220.0 030 50.0 2.17 28.0 00000001\r";
            string Jump = "(240.0 220.0 220.0 030 50.0 2.17 28.0 10000001\r";
            Assert.Equal(Steady, Check(Steady));
            // The first two jumps in a row return the last accepted reply; the third is taken.
            Assert.Equal(Steady, Check(Jump));
            Assert.Equal(Steady, Check(Jump));
            Assert.Equal(Jump, Check(Jump));
            // Once a jump is taken, a 1 V change passes at once.
            Assert.Equal("(241.0 220.0 220.0 030 50.0 2.17 28.0 10000001\r", Check("(241.0 220.0 220.0 030 50.0 2.17 28.0 10000001\r"));
            // A single reply back at Steady is itself a jump from 241 and is held back, returning
            // the 241 reading.
            Assert.Equal("(241.0 220.0 220.0 030 50.0 2.17 28.0 10000001\r", Check(Steady));
            Assert.Equal("(241.0 220.0 220.0 030 50.0 2.17 28.0 10000001\r", Check("(241.0 220.0 220.0 030 50.0 2.17 28.0 10000001\r"));
            Assert.Equal("(241.0 220.0 220.0 030 50.0 2.17 28.0 10000001\r", Check(Steady));
        }

        /// <summary>
        /// Without an F reply the battery is read per cell: 2.17 gives 100 and 1.75 gives 0. With
        /// an F reply of nominal 24.00 it is read as the whole battery: 24.0 gives 60, 27.4 gives
        /// 100 and 20.0 gives 0. A whole-battery 12.0 with no F gives 60.
        /// </summary>
        [Theory]
        [InlineData("2.17", "", 100)]
        [InlineData("1.75", "", 0)]
        [InlineData("24.0", "#220.0 005 24.00 50.0\r", 60)]
        [InlineData("27.4", "#220.0 005 24.00 50.0\r", 100)]
        [InlineData("20.0", "#220.0 005 24.00 50.0\r", 0)]
        [InlineData("12.0", "", 60)]
        public void CalCapReadsTheBatteryPerCellOrWholeWithinZeroToAHundred(string Battery, string F, int Percent)
        {
            DataHub Hub = new DataHub();
            Hub.getQ1("(220.0 220.0 220.0 030 50.0 " + Battery + " 28.0 00000001\r");
            Hub.getF(F);
            Assert.Equal(Percent, Hub.calCap());
        }

        [Fact]
        public void ReadConfigTakesTheUnitRowsAndNextMachineGoesRoundThem()
        {
            object Main = Inside.NewMainThread(Checkout.Config("1", "2", "2", "A,Q1,/dev/null,1,2400", "3", "B,JBUS,/dev/null,5"));
            string[,] Rows = (string[,])Inside.Get(Main, "ConfigData");
            Assert.Equal("A", Rows[0, 0]);
            Assert.Equal("JBUS", Rows[1, 1]);
            Assert.Equal("5", Rows[1, 3]);
            // Row B has four fields, so its fifth is "". The unused fourth row is blank, and
            // ConnectStatus has one entry per row slot, four in all.
            Assert.Equal("", Rows[1, 4]);
            Assert.Equal("", Rows[3, 0]);
            Assert.Equal("2", Inside.Get(Main, "MachineCount"));
            Assert.Equal(1, Inside.Get(Main, "MachineIndex"));
            Assert.Equal(4, ((bool[])Inside.Get(Main, "ConnectStatus")).Length);

            Inside.Set(Main, "States1", 3);
            // NextMachine moves on to unit 2 and resets States1 to 1 and stage to TestCon; a
            // second call wraps back to unit 1 after the two units.
            Inside.Call(Main, "NextMachine");
            Assert.Equal(2, Inside.Get(Main, "MachineIndex"));
            Assert.Equal(1, Inside.Get(Main, "States1"));
            Assert.Equal("TestCon", Inside.Get(Main, "stage").ToString());
            Inside.Call(Main, "NextMachine");
            Assert.Equal(1, Inside.Get(Main, "MachineIndex"));
        }

        [Fact]
        public void AddToBankStoresTheReadingReceivedSinceItsLastStore()
        {
            string Folder = AppDomain.CurrentDomain.BaseDirectory;
            // A fresh Data.mdb in the test folder, where UPSDataType stores its rows.
            Checkout.NewDataMdb(Folder);
            // Unit 2, so rows go to Machine2 and Machine0 stays empty.
            UPSDataType Unit = new UPSDataType(2);
            Unit.ReceiveToRoating("#220.0 005 24.00 50.0\r", "Q1");
            Unit.ReceiveToData("(219.5 220.0 221.0 045 49.9 2.00 31.5 00000001\r", "Q1");
            Unit.AddToBank();
            // The second AddToBank has no new reading since the first, so it adds no row.
            Unit.AddToBank();
            DataTable Rows = Checkout.Query(Folder, "select InputVoltage, OutputVoltage, Load, Frequency, BatteryCapacious, Temperature, [date] from Machine2");
            Assert.Equal(1, Rows.Rows.Count);
            // Input 219.5, output 221.0, load 45, 49.9 Hz, capacity 60 and 31.5 °C, each compared
            // at one decimal place.
            Assert.Equal(new object[] { 219.5, 221.0, 45.0, 49.9, 60.0, 31.5 }, Rows.Rows[0].ItemArray.Take(6).Select(v => Math.Round(Convert.ToDouble(v), 1)).Cast<object>().ToArray());
            Assert.True((DateTime.Now - Convert.ToDateTime(Rows.Rows[0][6])).TotalMinutes < 1);
            Assert.Equal(0, Checkout.Query(Folder, "select * from Machine0").Rows.Count);
        }

        [Fact]
        public void UPSShutdownQueuesTheOutputOffCommandWithARestoreAfterAMinute()
        {
            object Main = Inside.NewMainThread(Checkout.Config());
            // Minutes "5" are padded to "05" and ".5" is kept as it is; both requests restore
            // after R0001. The true call gets no unit suffix, and the false one gets ",3".
            Inside.Call(Main, "UPSShutdown", "5", "1", true);
            Inside.Call(Main, "UPSShutdown", ".5", "3", false);
            Assert.Equal(new[] { "S05R0001", "S.5R0001,3" }, (Queue<string>)Inside.Get(Main, "CommandQueue"));
        }

        [Fact]
        public void CountCapCountsACapacityAtTheThresholdAsLow()
        {
            object Main = Inside.NewMainThread(Checkout.Config("59", "20,T,5"));
            DataHub Hub = (DataHub)Inside.Get(Main, "Hub");
            // 11.0 V gives a capacity at the threshold, which counts as low; 11.1 V does not.
            Hub.getQ1("(220.0 220.0 220.0 030 50.0 11.0 28.0 00000001\r");
            Assert.True((bool)Inside.Call(Main, "countCap"));
            Assert.Equal("5", Inside.Get(Main, "OSShutBatLowCapMin"));
            Hub.getQ1("(220.0 220.0 220.0 030 50.0 11.1 28.0 00000001\r");
            Assert.False((bool)Inside.Call(Main, "countCap"));
        }

        [Fact]
        public void SenSMSPicksTheGatewayByItsAddressAndSendsNothingWithoutTheNeededFields()
        {
            string Folder = AppDomain.CurrentDomain.BaseDirectory;
            string Log = Path.Combine(Folder, "SMSTo.log");
            // SMSTo.exe is copied beside the test, where SendSMS starts it. The test then reads
            // the lines it writes to SMSTo.log.
            File.Copy(Path.Combine(Checkout.Build, "SMSTo.exe"), Path.Combine(Folder, "SMSTo.exe"), true);
            File.Delete(Log);
            object Main = Inside.NewMainThread(Checkout.Config());
            // Seven sends; the last four must be dropped: clickatell without an api value, a
            // two-letter account, a two-letter password, a two-digit phone.
            Inside.Call(Main, "SendSMS", "http://www.every8d.com/", "acct", "pass", "a two", "0912345678", "");
            Inside.Call(Main, "SendSMS", "http://www.VOIPcheap.com", "acct", "pass", "b", "0912345678", "");
            Inside.Call(Main, "SendSMS", "http://www.clickatell.com/", "acct", "pass", "c", "0912345678", "api");
            Inside.Call(Main, "SendSMS", "http://www.clickatell.com/", "acct", "pass", "d", "0912345678", "");
            Inside.Call(Main, "SendSMS", "http://www.every8d.com/", "ac", "pass", "e", "0912345678", "");
            Inside.Call(Main, "SendSMS", "http://www.every8d.com/", "acct", "pa", "f", "0912345678", "");
            Inside.Call(Main, "SendSMS", "http://www.every8d.com/", "acct", "pass", "g", "09", "");
            Checkout.WaitUntil(() => File.Exists(Log) && File.ReadAllLines(Log).Length >= 3, 20, "three messages");
            // Two more seconds for any send that should not happen to show up before the exact
            // compare.
            System.Threading.Thread.Sleep(2000);
            // Lines are sorted by their text, since the sends can finish in any order. The gateway
            // number comes from the address, and a space in the text comes out as '_'.
            Assert.Equal(new[]
            {
                "gateway=0 account=acct password=pass text=a_two phone=0912345678",
                "gateway=1 account=acct password=pass text=b phone=0912345678",
                "gateway=2 account=acct password=pass text=c phone=0912345678 api=api",
            }, File.ReadAllLines(Log).OrderBy(l => l.Substring(l.IndexOf("text="))));
        }

        [Fact]
        public void SendMailSendsNothingWhenAnAccountServerOrAddressIsMissing()
        {
            // MailTo.exe is copied beside the test, where SendMail starts it.
            File.Copy(Path.Combine(Checkout.Build, "MailTo.exe"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MailTo.exe"), true);
            object Main = Inside.NewMainThread(Checkout.Config());
            using (SmtpSink Sink = new SmtpSink())
            {
                string[] From = { "From:ups@example.com", "UPS", "secret" };
                string[] Smtp = { "SMTP Server:127.0.0.1", Sink.Port.ToString() };
                string[] To = { "To:Operator", "ops@example.com", "UPS event" };
                for (int Missing = 0; Missing < 7; Missing++)
                {
                    // Fresh copies each round so the final send gets all fields intact.
                    string[][] Fields = { (string[])From.Clone(), (string[])Smtp.Clone(), (string[])To.Clone() };
                    int[][] Where = { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 0, 2 }, new[] { 1, 0 }, new[] { 1, 1 }, new[] { 2, 0 }, new[] { 2, 1 } };
                    string Field = Fields[Where[Missing][0]][Where[Missing][1]];
                    Fields[Where[Missing][0]][Where[Missing][1]] = Field.Contains(":") ? Field.Substring(0, Field.IndexOf(':') + 1) : "";
                    Inside.Call(Main, "SendMail", Fields[0], Fields[1], Fields[2], "missing " + Missing);
                }
                Inside.Call(Main, "SendMail", From, Smtp, To, "all there");
                string Mail;
                Assert.True(Sink.Mails.TryTake(out Mail, TimeSpan.FromSeconds(20)), "no mail came");
                Assert.Contains("all there", Mail);
                // Exactly one mail, the complete one, must reach the sink; a second within 3 s
                // fails the test.
                Assert.False(Sink.Mails.TryTake(out Mail, TimeSpan.FromSeconds(3)), "a mail with a field missing: " + Mail);
            }
        }
    }
}
