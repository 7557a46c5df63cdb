/*
 * Tests the service's schedule handling and its daily purge of stored readings. The first test
 * runs the whole service against a UpsLine and waits to hear the scheduled command and then the
 * cancel. The other tests build the main thread object through Inside and work its private members
 * by name. They fill the fields a method reads, call it, and read the outcome back from fields:
 * CheckSchedule over a hand-built ScheduleArray, MonthToDay over chosen months, and PollTimer_Tick
 * after LastClearDBTime is set back a day.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using Xunit;

namespace JaltemexService.Tests
{
    /// <summary>Scheduled actions, their test cancel, and the readings purge.</summary>
    public class ScheduleTests
    {
        [Fact]
        public void AScheduledTestRunsAtItsTimeAndIsCancelledAtItsTargetCapacity()
        {
            // One link name is handed to both the UpsLine and the service config, so the service
            // talks to this test's line.
            string Link = Checkout.NewLink();
            using (UpsLine Line = new UpsLine(Link))
            using (ServiceRun Run = new ServiceRun(Checkout.Config("2", "UPS1,Q1," + Link + ",1,2400")))
            {
                // The row is due one minute ahead, so it is not yet due when the service starts.
                // Date and time come from the same instant, so a start at 23:59:30 gives
                // tomorrow's date with 00:00:30.
                DateTime At = DateTime.Now.AddMinutes(1);
                // The row goes straight into the Schedule table before Run.Start, so it is there
                // from the service's first look.
                Checkout.Execute(Run.Folder, "insert into Schedule values (1, 'UPS1', 'Once', '3', '" + At.ToString("yyyy/MM/dd") + "', '', '" + At.ToString("HH:mm") + "', '95', 'TL')");
                Line.StartUps(5);
                Run.Start();
                // The order of the waits requires the scheduled command before the cancel; the
                // larger first limit covers the minute until the row is due.
                Line.Heard("unit 1 TL", 90);
                Line.Heard("unit 1 CT", 40);
            }
        }

        [Fact]
        public void CheckScheduleMatchesOnceDailyWeeklyAndMonthlyRowsAtTheirTime()
        {
            object Main = Inside.NewMainThread(Checkout.Config());
            // After second 55 the minute could change before CheckSchedule runs. Sleeping six
            // seconds moves the test into the next minute, so every row's time matches the minute
            // CheckSchedule sees.
            if (DateTime.Now.Second > 55)
                Thread.Sleep(6000);
            DateTime Now = DateTime.Now;
            // Later holds the minute before now, a time already past today, so the Once row using
            // it must not fire. At 00:00 it gives 23:59, which still differs from now.
            string Today = Now.ToString("yyyy/MM/dd"), Time = Now.ToString("HH:mm"), Later = Now.AddMinutes(-1).ToString("HH:mm");
            string Day = Now.DayOfWeek.ToString(), OtherDay = Now.AddDays(1).DayOfWeek.ToString();
            // Each row holds kind, start date, weekdays, time, command and expected result. A
            // Monthly row dated a month back fires only if that date keeps today's day. On 31
            // March, AddMonths(-1) gives 28 or 29 February, so it expects false.
            string[][] Rows =
            {
                new[] { "Once", Today, "", Time, "T", "true" },
                new[] { "Once", Now.AddDays(-1).ToString("yyyy/MM/dd"), "", Time, "T", "false" },
                new[] { "Once", Today, "", Later, "T", "false" },
                new[] { "Daily", Now.AddDays(-3).ToString("yyyy/MM/dd"), "", Time, "TL", "true" },
                new[] { "Daily", Now.AddDays(1).ToString("yyyy/MM/dd"), "", Time, "TL", "false" },
                new[] { "Weekly", Now.AddDays(-7).ToString("yyyy/MM/dd"), Day + ",", Time, "T05", "true" },
                new[] { "Weekly", Now.AddDays(-7).ToString("yyyy/MM/dd"), OtherDay + ",", Time, "T05", "false" },
                new[] { "Monthly", Now.AddMonths(-1).ToString("yyyy/MM/dd"), "", Time, "CT", Now.AddMonths(-1).Day == Now.Day ? "true" : "false" },
                new[] { "Monthly", Now.AddDays(1).AddMonths(-1).ToString("yyyy/MM/dd"), "", Time, "CT", "false" },
            };
            foreach (string[] Row in Rows)
            {
                // Each pass gets a fresh array with only row 0 filled, so no earlier case's row
                // stays in the schedule.
                string[,] Schedule = new string[100, 9];
                string[] Fields = { "1", "UPS1", Row[0], "1", Row[1], Row[2], Row[3], Row[4], "" };
                for (int i = 0; i < 9; i++)
                    Schedule[0, i] = Fields[i];
                Inside.Set(Main, "ScheduleArray", Schedule);
                // RunSchedule is cleared before each call, so a true afterwards can only come from
                // this row.
                Inside.Set(Main, "RunSchedule", false);
                Inside.Call(Main, "CheckSchedule");
                // The failure message is the row's fields joined, naming which case went wrong.
                Assert.True(bool.Parse(Row[5]) == (bool)Inside.Get(Main, "RunSchedule"), string.Join(" ", Row));
                if (bool.Parse(Row[5]))
                    Assert.Equal(Row[4], Inside.Get(Main, "ScheduleCommand"));
            }
        }

        /// <summary>
        /// The cases cover the leap-year rule: 2024 and 2000 leap, 2100 not. They also include a
        /// 30-day month, a 31-day month, and month 13, which expects -1.
        /// </summary>
        [Theory]
        [InlineData(2024, 2, 29)]
        [InlineData(2100, 2, 28)]
        [InlineData(2000, 2, 29)]
        [InlineData(2026, 4, 30)]
        [InlineData(2026, 12, 31)]
        [InlineData(2026, 13, -1)]
        public void MonthToDayGivesTheMonthsLastDay(int Year, int Month, int Days)
        {
            object Main = Inside.NewMainThread(Checkout.Config());
            // The result comes back as an object, so it equals the expected int only if MonthToDay
            // returns a boxed int.
            Assert.Equal(Days, Inside.Call(Main, "MonthToDay", Year, Month));
        }

        [Fact]
        public void TheFirstPollOfADayPurgesTheOldReadingsOfEachUnitInUse()
        {
            string Folder = AppDomain.CurrentDomain.BaseDirectory;
            Checkout.NewDataMdb(Folder);
            // Each of Machine0 to Machine3 gets load 1 four days back at the current time, load 2
            // three days back at midnight, and load 3 now. The purge is expected to drop only load
            // 1, and only for the first two tables.
            for (int Unit = 0; Unit < 4; Unit++)
                Checkout.Execute(Folder, "insert into Machine" + Unit + " ([date], Load) values ('" + DateTime.Now.AddDays(-4).ToString("yyyy-MM-dd HH:mm:ss") + "', 1), ('" +
                    DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd 00:00:00") + "', 2), ('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', 3)");
            // The config lists two units, A and B. Machine2 and Machine3 are expected to keep
            // every row.
            object Main = Inside.NewMainThread(Checkout.Config("1", "2", "2", "A,Q1,/dev/null-a,1,2400", "3", "B,Q1,/dev/null-a,2,2400", "40", "3"));
            // Setting the last clear to yesterday makes this tick the first of a new day;
            // afterwards it must read today's date.
            Inside.Set(Main, "LastClearDBTime", DateTime.Now.AddDays(-1));
            // The handler is called directly with a null sender, in place of a real timer tick.
            Inside.Call(Main, "PollTimer_Tick", null, EventArgs.Empty);
            Assert.Equal("2,3", Loads(Folder, 0));
            Assert.Equal("2,3", Loads(Folder, 1));
            Assert.Equal("1,2,3", Loads(Folder, 2));
            Assert.Equal("1,2,3", Loads(Folder, 3));
            Assert.Equal(DateTime.Today, Inside.Get(Main, "LastClearDBTime"));
        }

        /// <summary>
        /// Returns a unit table's loads in ascending order joined by commas, such as "2,3", so one
        /// string comparison shows which rows remain.
        /// </summary>
        private static string Loads(string Folder, int Unit)
        {
            DataTable Rows = Checkout.Query(Folder, "select Load from Machine" + Unit + " order by Load");
            return string.Join(",", Rows.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));
        }
    }
}
