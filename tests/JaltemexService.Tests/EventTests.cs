using System;
using System.IO;
using System.Linq;
using Xunit;

namespace JaltemexService.Tests
{
    /// <summary>
    /// What PollTimer_Tick makes of the UPS's changes: events, mail, SMS, computer and UPS shutdown,
    /// and the GUI client's commands; the service run as the README starts it, with the UPS stand-in.
    /// </summary>
    public class EventTests
    {
        private static string[] Config(string Link, params string[] Lines)
        {
            return Checkout.Config(new[] { "2", "UPS1,Q1," + Link + ",1,2400" }.Concat(Lines).ToArray());
        }

        [Fact]
        public void EachChangeOfTheUpsLandsOnceInTheEventLog()
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Config(Line.Link)))
            {
                Line.StartUps(10);
                Run.Start();
                Checkout.WaitForEvent(Run.Folder, 10);
                Run.Send("TestSoft T");
                Checkout.WaitForEvent(Run.Folder, 6);
                Line.Type("fault on");
                Checkout.WaitForEvent(Run.Folder, 4);
                Line.Type("load 120");
                Checkout.WaitForEvent(Run.Folder, 8);
                Line.Type("utility off");
                // Utility off is expected to bring two events, 1 and then 2, before utility comes
                // back.
                Checkout.WaitForEvent(Run.Folder, 1);
                Checkout.WaitForEvent(Run.Folder, 2);
                Line.Type("utility on");
                Checkout.WaitForEvent(Run.Folder, 9);
                Line.StopUps();
                Checkout.WaitForEvent(Run.Folder, 11, 30);
                // The whole log must equal the codes waited for, in that order, so a change logged
                // twice or out of order fails.
                Assert.Equal(new[] { 10, 6, 4, 8, 1, 2, 9, 11 }, Checkout.Events(Run.Folder));
            }
        }

        [Fact]
        public void AnEventsMailGoesThroughMailToToTheSmtpServer()
        {
            using (SmtpSink Sink = new SmtpSink())
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Config(Line.Link, "8", "From:ups@example.com,UPS Monitor,secret", "9", "SMTP Server:127.0.0.1," + Sink.Port,
                "10", "To:Operator,ops@example.com,UPS event", "16", "True,Utility failed")))
            {
                Line.StartUps();
                Run.Start();
                Checkout.WaitForEvent(Run.Folder, 10);
                Line.Type("utility off");
                string Mail;
                // TryTake waits up to 20 seconds, so a mail that never comes fails with the
                // message instead of hanging the test.
                Assert.True(Sink.Mails.TryTake(out Mail, TimeSpan.FromSeconds(20)), "no mail came");
                Assert.Contains("From: \"UPS Monitor\" <ups@example.com>", Mail);
                Assert.Contains("To: \"Operator\" <ops@example.com>", Mail);
                Assert.Contains("Subject: UPS event", Mail);
                // CR is trimmed from each line to allow CRLF line ends. The body is taken as the
                // last non-empty line.
                Assert.Equal("Utility failed", Mail.Split('\n').Select(l => l.TrimEnd('\r')).Last(l => l != ""));
            }
        }

        [Fact]
        public void AnEventsSmsGoesThroughSmsTo()
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Config(Line.Link, "24", "http://www.every8d.com/,", "25", "acct,pass", "26", "0912345678", "29", "True,Machine connect")))
            {
                Line.StartUps();
                Run.Start();
                string Log = Path.Combine(Run.Folder, "SMSTo.log");
                // The log counts as done once it ends in a newline, since SMSTo writes its line
                // and the newline in one Write.
                Checkout.WaitUntil(() => File.Exists(Log) && File.ReadAllText(Log).EndsWith("\n"), 20, "the SMS");
                // Exactly one line is expected: gateway 0, with the text as the UPS name, a comma,
                // and the message with its space turned to '_'.
                Assert.Equal(new[] { "gateway=0 account=acct password=pass text=UPS1,Machine_connect phone=0912345678" }, File.ReadAllLines(Log));
            }
        }

        [Fact]
        public void UtilityFailureBatteryLowAndCapacityLowCountDownToShuttingTheComputerDown()
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Config(Line.Link, "6", "0,T,1,T,5", "59", "80,T,1", "48", "0")))
            {
                Line.StartUps(5);
                Run.Start();
                Line.Type("load 100");
                Line.Type("utility off");
                Run.Next(m => m == "ShutdownPF:1", 20);
                Run.Next(m => m == "ShutdownBatCL:1", 20);
                Run.Next(m => m == "ShutdownBatL:5", 30);
                string Record = Path.Combine(Run.Folder, "winapi.log");
                Checkout.WaitUntil(() => File.Exists(Record) && File.ReadAllText(Record).Contains("ExitWindowsEx 4 0"), 120, "the power-off");
                // Distinct keeps first appearances in order, so repeats pass. Any other
                // ExitWindowsEx call, or 4 before 1, fails.
                Assert.Equal(new[] { "ExitWindowsEx 1 0", "ExitWindowsEx 4 0" }, File.ReadAllLines(Record).Where(l => l.StartsWith("ExitWindowsEx")).Distinct());
            }
        }

        [Theory]
        [InlineData("1", "")]
        [InlineData("2", ",1")]
        public void ABatteryLowWithUtilityOnArmsTheUpsShutdownByItsOwnOptionAndRecoveryStopsTheCountdown(string Units, string Power)
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Config(Line.Link, "1", Units, "3", "UPS2,Q1," + Line.Link + ",2,2400", "6", "0,F,0,T,5", "56", "T,.1")))
            {
                Line.StartUps(5);
                Run.Start();
                Line.Type("load 100");
                Run.Next(m => m == "M1,Machine connect", 20);
                Run.Send("TestSoft T05" + Power);
                Run.Next(m => m == "ShutdownBatL:5", 60);
                Run.Send("ShutdownFormClose");
                Run.Next(m => m == "UPSShutdown:.1,1", 10);
                Run.Send("TestSoft CT" + Power);
                Run.Next(m => m == "ShutdownBatL Stop", 30);
                Line.Heard("unit 1 C");
            }
        }

        [Fact]
        public void TheUpsIsShutDownWhenTheGuiClosesItsFormAndRestoredWhenUtilityComesBack()
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Config(Line.Link, "6", "0,T,5,F,0", "52", "T", "56", "T,.1", "61", "T")))
            {
                Line.StartUps();
                Run.Start();
                Line.Type("utility off");
                Run.Next(m => m == "ShutdownPF:5", 20);
                Run.Send("ShutdownFormClose");
                Run.Next(m => m == "UPSShutdown:.1,1", 10);
                Line.Heard("unit 1 S.1R0001");
                Checkout.WaitForEvent(Run.Folder, 7);
                Run.Next(m => m.StartsWith("M1,Q1Data,(000.0 000.0 000.0 000 "), 30);

                Line.Type("utility on");
                Run.Next(m => m == "ShutdownPF Stop", 20);
                Line.Heard("unit 1 C");
                string[] Settings = File.ReadAllLines(Path.Combine(Run.Folder, "config.co"));
                // Settings 52 and 61 began as T and are expected to read F after recovery, at the
                // indexes Config gave them.
                Assert.Equal("F", Settings[52]);
                Assert.Equal("F", Settings[61]);
            }
        }

        [Fact]
        public void TheGuiClientsCommandsReachTheUpsAndItsSettingChangesAreRead()
        {
            using (UpsLine Line = new UpsLine(Checkout.NewLink()))
            using (ServiceRun Run = new ServiceRun(Config(Line.Link)))
            {
                Line.StartUps();
                Run.Start();
                Run.Next(m => m == "M1,Machine connect", 20);
                foreach (string Command in new[] { "T", "TL", "T05", "CT", "Q" })
                {
                    Run.Send("TestSoft " + Command);
                    Line.Heard("unit 1 " + Command);
                }
                // A command that cannot be built, then a stray short request: polling goes on.
                Run.Send("TestSoft T0");
                // The sleeps give the service time to deal with the bad command, and then with the
                // stray Q, before the load change. A later Q1 reading with the new load then shows
                // that polling still runs.
                System.Threading.Thread.Sleep(2000);
                Line.Type("load 70");
                Run.Next(m => m.StartsWith("M1,Q1Data,(220.0 220.0 220.0 070 "), 20);
                Run.Send("Q");
                System.Threading.Thread.Sleep(2000);
                Line.Type("load 60");
                Run.Next(m => m.StartsWith("M1,Q1Data,(220.0 220.0 220.0 060 "), 20);

                string Settings = Path.Combine(Run.Folder, "config.co");
                // The rewritten settings use the second gateway URL and an Overload message for
                // setting 36. After the reload, the expected line has gateway 1 and text with no
                // UPS-name prefix.
                File.WriteAllLines(Settings, Config(Line.Link, "24", "http://www.VOIPcheap.com,", "25", "acct,pass", "26", "0912345678", "36", "True,Overload"));
                Run.Send("SMS Setting Change");
                Line.Type("load 120");
                string Log = Path.Combine(Run.Folder, "SMSTo.log");
                Checkout.WaitUntil(() => File.Exists(Log) && File.ReadAllText(Log).EndsWith("\n"), 20, "the overload SMS");
                Assert.Equal(new[] { "gateway=1 account=acct password=pass text=Overload phone=0912345678" }, File.ReadAllLines(Log));

                // UPS1 now names Link with "-moved" appended. After General Setting Change, the
                // service is expected to report the machine as not connected.
                File.WriteAllLines(Settings, Config(Line.Link + "-moved"));
                Run.Send("General Setting Change");
                Run.Next(m => m == "M1,Machine not connect", 30);
            }
        }
    }
}
