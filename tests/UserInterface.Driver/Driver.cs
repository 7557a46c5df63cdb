/*
 * Drives UserInterface.exe's windows in-process for the job named on the command line. Main seeds
 * Data.mdb through Rows, opens Form1, and invokes the private static method named by args[0] with
 * that form. A WinForms timer runs Answer every 100 ms while the UI thread pumps messages. Answer
 * closes message boxes, recording their text in Messages, and fills save dialogs with SaveAs, so a
 * job never stops on a prompt. Jobs click buttons, set controls found by name, pump with
 * WaitUntil, and check with Expect and Equal, which throw so Main prints the failure and exits 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace UserInterface.Driver
{
    /// <summary>
    /// Runs one job of UserInterface.exe from its own folder (beside the programs, config.co with
    /// units UPS1 and UPS2, and an empty Data.mdb): opens Form1 as Program.Main does, works its
    /// windows, answers their message boxes and save dialogs, and checks what they show. Prints
    /// "passed", or the failure and exits 1.
    /// </summary>
    internal static class Driver
    {
        /// <summary>
        /// Texts of the message boxes Answer has closed, oldest first; Answer and LastMessage lock
        /// it.
        /// </summary>
        private static readonly List<string> Messages = new List<string>();
        /// <summary>
        /// The path Answer types into the next save dialog; a job sets it before clicking export.
        /// </summary>
        private static string SaveAs = "";
        /// <summary>
        /// Computed once at start in the grid's yyyy/MM/dd form, so a run crossing midnight still
        /// compares against the start day.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy/MM/dd");
        private static readonly string Yesterday = DateTime.Today.AddDays(-1).ToString("yyyy/MM/dd");

        [STAThread]
        private static int Main(string[] args)
        {
            // The timer starts before any window opens, so a message box raised by Form1 or a
            // click is answered. It ticks only while the UI thread pumps, as in DoEvents or a
            // modal loop.
            System.Windows.Forms.Timer Watcher = new System.Windows.Forms.Timer();
            Watcher.Interval = 100;
            Watcher.Tick += Answer;
            Watcher.Start();
            try
            {
                // The rows are inserted before Form1 exists, so the windows' first loads see them.
                Rows();
                Form1 Main = new Form1();
                Main.Show();
                // A job name with no matching method makes GetMethod return null, and the Invoke
                // then throws into the catch below, as a missing argument does.
                typeof(Driver).GetMethod(args[0], BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { Main });
                Console.WriteLine("passed");
                return 0;
            }
            catch (Exception e)
            {
                // Invoke wraps a job's exception in a TargetInvocationException, so the inner
                // exception is the one printed.
                Console.WriteLine((e.InnerException ?? e).ToString());
                Console.WriteLine("messages: " + string.Join(" | ", Messages));
                // An export thread may still wait on the window; the failure ends the process.
                Environment.Exit(1);
                return 1;
            }
        }

        /// <summary>
        /// UPS1 (Machine0): today 00:00:00, 07:30:00, 08:00-08:30 every ten minutes, 08:30:01;
        /// yesterday 10:00, 10:10, 23:59:59. UPS2 (Machine1): today 09:00-09:20 every five seconds;
        /// yesterday 09:00-09:50 every ten minutes. Input voltage 220 for UPS1, 230 for UPS2; load
        /// 10, 20, ... 100 over and over in time order.
        /// </summary>
        private static void Rows()
        {
            Insert(0, DateTime.Today, "00:00:00", "07:30:00", "08:00:00", "08:10:00", "08:20:00", "08:30:00", "08:30:01");
            Insert(0, DateTime.Today.AddDays(-1), "10:00:00", "10:10:00", "23:59:59");
            // 241 times from 09:00:00 in five-second steps; 240 steps of 5 s make 20 minutes, so
            // the last is 09:20:00.
            Insert(1, DateTime.Today, Enumerable.Range(0, 241).Select(i => TimeSpan.FromSeconds(9 * 3600 + 5 * i).ToString()).ToArray());
            Insert(1, DateTime.Today.AddDays(-1), "09:00:00", "09:10:00", "09:20:00", "09:30:00", "09:40:00", "09:50:00");
        }

        private static void Insert(int Unit, DateTime Day, params string[] Times)
        {
            // Data.mdb in the driver's own folder is opened as an SQLite file.
            using (SqliteConnection Connection = new SqliteConnection("Data Source=" + Path.Combine(Application.StartupPath, "Data.mdb")))
            {
                Connection.Open();
                for (int i = 0; i < Times.Length; i++)
                {
                    // Columns go in table order: time, input voltage, 219, load, 50, the value
                    // from 100 - i % 50, and 25. Because i restarts with each call, i = 6 gives
                    // load 70 and 94 in the next value.
                    SqliteCommand Command = new SqliteCommand("insert into Machine" + Unit + " values (?, ?, 219, ?, 50, ?, 25)", Connection);
                    // Adding the parsed time to the day keeps "23:59:59" on that same day.
                    Command.Parameters.Add(new SqliteParameter { Value = Day.Add(TimeSpan.Parse(Times[i])) });
                    Command.Parameters.Add(new SqliteParameter { Value = 220 + Unit * 10 });
                    Command.Parameters.Add(new SqliteParameter { Value = 10 * (i % 10 + 1) });
                    Command.Parameters.Add(new SqliteParameter { Value = 100 - i % 50 });
                    Command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Closes message boxes, keeping their text, and answers save dialogs with SaveAs.</summary>
        private static void Answer(object sender, EventArgs e)
        {
            // The open forms are copied to an array first, since closing forms changes OpenForms
            // while it is walked.
            foreach (Form Open in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (Open.GetType().Name == "MessageBoxForm")
                {
                    lock (Messages)
                        Messages.Add((string)Field(Open, "msgbox_text"));
                    // BeginInvoke defers Close to the box's own message loop rather than closing
                    // it inside this tick.
                    Open.BeginInvoke(new MethodInvoker(Open.Close));
                }
                else if (Open.GetType().Name == "DialogForm" && Field(Open, "owner") is FileDialog)
                {
                    // The combo box and button are private fields declared on FileDialog, so
                    // FileDialog is named as the declaring type; GetField on the runtime subclass
                    // would not find them.
                    FileDialog Dialog = (FileDialog)Field(Open, "owner");
                    ((Control)Field(Dialog, "fileNameComboBox", typeof(FileDialog))).Text = SaveAs;
                    ((Button)Field(Dialog, "openSaveButton", typeof(FileDialog))).PerformClick();
                }
            }
        }

        private static object Field(object Target, string Name, Type Type_ = null)
        {
            // Type_ names the declaring type when it differs from the object's own. A missing
            // field makes GetField return null, and GetValue then throws.
            return (Type_ ?? Target.GetType()).GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Target);
        }

        private static object Call(object Target, string Name, params object[] Arguments)
        {
            // An exception thrown inside the method comes out wrapped in a
            // TargetInvocationException.
            return Target.GetType().GetMethod(Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Target, Arguments);
        }

        private static T Find<T>(Control Parent, string Name) where T : Control
        {
            // Searches all descendants and takes the first match; no match throws
            // IndexOutOfRangeException.
            return (T)Parent.Controls.Find(Name, true)[0];
        }

        private static void Click(Control Parent, string Text)
        {
            // Matches a button by its text or control name, taking the first in depth-first order.
            // DoEvents then lets the click's queued work run before the caller checks.
            All(Parent).OfType<Button>().First(b => b.Text == Text || b.Name == Text).PerformClick();
            Application.DoEvents();
        }

        private static IEnumerable<Control> All(Control Parent)
        {
            foreach (Control Child in Parent.Controls)
            {
                yield return Child;
                foreach (Control Grandchild in All(Child))
                    yield return Grandchild;
            }
        }

        private static T Window<T>() where T : Form
        {
            // Single throws if the form is not open or is open twice.
            return Application.OpenForms.OfType<T>().Single();
        }

        private static string LastMessage()
        {
            lock (Messages)
                return Messages.LastOrDefault();
        }

        private static void Expect(bool Condition, string What)
        {
            if (!Condition)
                throw new Exception("expected " + What);
        }

        private static void Equal<T>(T Expected, T Actual, string What)
        {
            if (!EqualityComparer<T>.Default.Equals(Expected, Actual))
                throw new Exception(What + ": expected " + Expected + ", got " + Actual);
        }

        private static DataTable Table(Control Grid)
        {
            // A grid bound to anything other than a DataTable throws InvalidCastException here.
            return (DataTable)((DataGridView)Grid).DataSource;
        }

        /// <summary>The Data Log's grid as shown: column 0 (the time text) of each row.</summary>
        private static List<string> Times(DataGridView Grid)
        {
            // Skips the grid's placeholder row for new entries.
            return Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Convert.ToString(r.Cells[0].Value)).ToList();
        }

        private static void WaitUntil(Func<bool> Done, string What)
        {
            // Polls every 50 ms for up to 20 seconds, pumping messages each time so Answer and
            // work queued to the UI thread can run. If time runs out, it fails with What.
            DateTime End = DateTime.Now.AddSeconds(20);
            while (!Done())
            {
                Expect(DateTime.Now < End, What);
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Data Log: the chosen unit's rows of the chosen date, newest first; Update for another
        /// unit and date keeps the sort; First and Last; a date with no rows.
        /// </summary>
        private static void DataLog(Form1 Main)
        {
            // The Data Log opens on UPS1 and today: the seven rows Rows gives Machine0 today.
            Click(Main, "Data Log");
            DataLogForm Log = Window<DataLogForm>();
            DataGridView Grid = Find<DataGridView>(Log, "dataGridView1");
            Equal("Data loaded!", LastMessage(), "the load message");
            List<string> Shown = Times(Grid);
            Equal(7, Shown.Count, "UPS1's rows of today");
            Equal(Today + " 08:30:01", Shown[0], "the newest first");
            Equal(Today + " 00:00:00", Shown[6], "the day's first row last");
            // Text order matches time order here, because the zero-padded yyyy/MM/dd HH:mm:ss form
            // puts the largest unit first.
            Expect(Shown.SequenceEqual(Shown.OrderByDescending(t => t)), "newest first throughout");

            // Index 1 picks UPS2, as the input voltage of 230 then confirms.
            Find<ComboBox>(Log, "comboBox12").SelectedIndex = 1;
            Find<DateTimePicker>(Log, "dateTimePicker1").Value = DateTime.Today.AddDays(-1);
            Click(Log, "button20");
            Shown = Times(Grid);
            Equal(6, Shown.Count, "UPS2's rows of yesterday");
            Equal(Yesterday + " 09:50:00", Shown[0], "the sort kept after Update");
            Equal(230.0, Convert.ToDouble(Grid.Rows[0].Cells[1].Value), "UPS2's input voltage");

            // button19 acts as Last and button18 as First, per the expectations after each click.
            Click(Log, "button19");
            Equal(Shown.Count - 1, Grid.SelectedRows[0].Index, "Last selects the last row");
            Click(Log, "button18");
            Equal(0, Grid.SelectedRows[0].Index, "First selects the first row");

            // Ten days back has no rows in Rows.
            Find<DateTimePicker>(Log, "dateTimePicker1").Value = DateTime.Today.AddDays(-10);
            Click(Log, "button20");
            Equal(0, Times(Grid).Count, "no rows for a date with none");
            Expect(!Log.IsDisposed && Find<Button>(Log, "button20").Enabled, "the window still usable");
        }

        /// <summary>Data Log export to text, and to .xls through Excel when its key exists.</summary>
        private static void Export(Form1 Main)
        {
            // With no excel.application key the export takes the text route; the false lets the
            // delete pass when the key is absent.
            Registry.ClassesRoot.DeleteSubKeyTree("excel.application", false);
            Click(Main, "Data Log");
            DataLogForm Log = Window<DataLogForm>();
            DataGridView Grid = Find<DataGridView>(Log, "dataGridView1");
            // The row count less one gives the number of data lines each export is expected to
            // write.
            int Written = Grid.Rows.Count - 1;
            List<string> Shown = Times(Grid);

            SaveAs = Path.Combine(Application.StartupPath, "log.txt");
            // These must be disabled right after the click, while the export thread reads them,
            // and enabled again once it ends.
            Control[] Held = { Grid, Find<ComboBox>(Log, "comboBox12"), Find<DateTimePicker>(Log, "dateTimePicker1") };
            Find<Button>(Log, "button16").PerformClick();
            Expect(Held.All(c => !c.Enabled), "the grid, unit and date held while the export reads them");
            WaitUntil(() => Find<Button>(Log, "button16").Enabled && File.Exists(SaveAs), "the text export to finish");
            Expect(Held.All(c => c.Enabled), "the grid, unit and date given back");
            Equal(100, Find<ProgressBar>(Log, "progressBar1").Value, "the progress bar");
            string[] Text = File.ReadAllLines(SaveAs);
            Equal("Machine:UPS1", Text[0], "the unit title");
            Equal("Date:" + Today, Text[1], "the date title");
            Expect(Text[4].StartsWith("Time\t\t\t\tInput Voltage\t\t"), "the headers, got " + Text[4]);
            // The header is the fifth line and one line per row follows, so the file has five
            // lines more than there are rows.
            Equal(5 + Written, Text.Length, "one line a row");
            // The newest row is 08:30:01, the seventh time inserted, i = 6. That gives load 10 *
            // (6 % 10 + 1) = 70 and 100 - 6 = 94.
            Expect(Text[5].StartsWith(Shown[0] + "\t\t220\t\t\t219\t\t\t70\t\t\t50\t\t\t94\t\t\t25"), "the newest row first, got " + Text[5]);
            WaitUntil(() => LastMessage() == "Export finished! \nFile:" + SaveAs, "the export message");
            // /proc accepts no new files, so this export must fail.
            ExportFails(Log, "/proc/log.txt");

            // With the key present the export takes the .xls route, writing tab-separated lines
            // with three lines before the rows.
            Registry.ClassesRoot.CreateSubKey("excel.application");
            try
            {
                // The bar is reset, so a value of 100 afterwards comes from this export.
                Find<ProgressBar>(Log, "progressBar1").Value = 0;
                SaveAs = Path.Combine(Application.StartupPath, "log.xls");
                Click(Log, "button16");
                WaitUntil(() => Find<Button>(Log, "button16").Enabled && File.Exists(SaveAs), "the Excel export to finish");
                Equal(100, Find<ProgressBar>(Log, "progressBar1").Value, "the progress bar");
                string[] Sheet = File.ReadAllLines(SaveAs);
                Equal("Machine:UPS1", Sheet[0].TrimEnd('\t'), "the unit title");
                Equal("Time\tInput Voltage\tOutput Voltage\tLoad\tFrequency\tBattery Capacity\tTemperature", Sheet[2], "the headers");
                Equal(3 + Written, Sheet.Length, "one row a grid row");
                Equal(Shown[0] + "\t220\t219\t70\t50\t94\t25", Sheet[3], "the newest row first");
                ExportFails(Log, "/proc/log.xls");
            }
            finally
            {
                // The key is removed even on failure, so later runs start on the text route.
                Registry.ClassesRoot.DeleteSubKeyTree("excel.application", false);
            }
        }

        /// <summary>An export to a file that cannot be made tells so, and gives the buttons back.</summary>
        private static void ExportFails(DataLogForm Log, string File_)
        {
            SaveAs = File_;
            // The count is taken before the click, so the wait needs a new message rather than an
            // old one.
            int Before = Messages.Count;
            Click(Log, "button16");
            WaitUntil(() => Find<Button>(Log, "button16").Enabled && Messages.Count > Before, "the failed export to end");
            Expect(!LastMessage().StartsWith("Export finished"), "no finished message for " + File_ + ", got " + LastMessage());
        }

        /// <summary>
        /// Oscillograph: the window's rows for a unit, date, end time and range, drawn for the
        /// chosen series or all four; a bad time loads nothing. PastTime and TimeReduce beside.
        /// </summary>
        private static void Oscillograph(Form1 Main)
        {
            // End time 8:30 with index 4 selects 07:30:00 to 08:30:00, five of UPS1's rows:
            // 00:00:00 and 08:30:01 fall outside.
            Click(Main, "Oscillograph");
            OscillographForm Scope = Window<OscillographForm>();
            Equal("Data loaded!", LastMessage(), "the load message");
            // Each load puts its rows in this grid's DataTable, which the checks below read.
            Control Hidden = Find<DataGridView>(Scope, "dataGridView1");

            Find<TextBox>(Scope, "textBox1").Text = "8:30";
            Find<ComboBox>(Scope, "comboBox1").SelectedIndex = 4;
            Click(Scope, "button32");
            DataTable Window_ = Table(Hidden);
            Equal(5, Window_.Rows.Count, "UPS1's rows from 07:30:00 to 08:30:00");
            Equal(Today + " 07:30:00", Window_.Rows[0][0], "the start of the hour");
            Equal(Today + " 08:30:00", Window_.Rows[4][0], "its end");

            Find<ComboBox>(Scope, "comboBox21").SelectedIndex = 1;
            Find<ComboBox>(Scope, "comboBox22").SelectedIndex = 1;
            Find<TextBox>(Scope, "textBox1").Text = "09:20";
            Click(Scope, "button32");
            // End 09:20 takes in all 241 of UPS2's rows today, 09:00:00 to 09:20:00 with both ends
            // included.
            Equal(241, Table(Hidden).Rows.Count, "UPS2's rows of the hour");
            Equal(230.0, Convert.ToDouble(Table(Hidden).Rows[0][1]), "UPS2's input voltage");
            Bitmap Chart = (Bitmap)Find<PictureBox>(Scope, "pictureBox1").Image;
            // Series index 1 must draw blue alone; index 0, below, all four colours.
            Expect(Drawn(Chart, Color.Blue) && !Drawn(Chart, Color.Red), "input voltage alone drawn");

            Find<ComboBox>(Scope, "comboBox22").SelectedIndex = 0;
            Click(Scope, "button32");
            Chart = (Bitmap)Find<PictureBox>(Scope, "pictureBox1").Image;
            Expect(new[] { Color.Blue, Color.Red, Color.Green, Color.Purple }.All(c => Drawn(Chart, c)), "all four series drawn");

            // Out-of-range values, missing colons and letters must each give the message once and
            // leave the 241 rows loaded.
            foreach (string Bad in new[] { "24:00", "8:60", "8-30", "830", "ab:cd" })
            {
                int Before = Messages.Count;
                Find<TextBox>(Scope, "textBox1").Text = Bad;
                Click(Scope, "button32");
                Equal("Time must be within 00:00~23:59", LastMessage(), "the message for " + Bad);
                Equal(Before + 1, Messages.Count, "nothing loaded for " + Bad);
                Equal(241, Table(Hidden).Rows.Count, "the rows kept for " + Bad);
            }

            FieldInfo Range = typeof(OscillographForm).GetField("INDEX", BindingFlags.Instance | BindingFlags.NonPublic);
            DateTime End = new DateTime(2026, 3, 1, 0, 30, 0);
            // With INDEX at 5, PastTime moves back two hours: 1 March 00:30 becomes 28 February
            // 22:30, since 2026 is not a leap year. With 10, the time is unchanged.
            Range.SetValue(Scope, 5);
            Equal(new DateTime(2026, 2, 28, 22, 30, 0), (DateTime)Call(Scope, "PastTime", End), "two hours back over a month's end");
            Range.SetValue(Scope, 10);
            Equal(End, (DateTime)Call(Scope, "PastTime", End), "a range outside the list");
            // Each value less the first: 160 - 100 = 60, 700 - 100 = 600, and 32867 - 100 = 32767,
            // the largest short.
            Equal("0,60,600,32767", string.Join(",", (int[])Call(Scope, "TimeReduce", new double[] { 100, 160, 700, 32867 })), "TimeReduce's offsets");

            // find lists this process's descriptors linking to a file ending in Data.mdb; empty
            // output means every load closed it. Without a shell, *Data.mdb reaches find
            // unexpanded.
            Process Find_ = Process.Start(new ProcessStartInfo("find", "/proc/" + Process.GetCurrentProcess().Id + "/fd -lname *Data.mdb") { UseShellExecute = false, RedirectStandardOutput = true });
            Equal("", Find_.StandardOutput.ReadToEnd(), "Data.mdb left open by the loads");

            Find<TextBox>(Scope, "textBox1").Text = "ab:cd";
            // Changing comboBox10 with a bad time already typed reloads without a click, gives a
            // different message, and is expected to close the window.
            Find<ComboBox>(Scope, "comboBox10").SelectedIndex = 1;
            Application.DoEvents();
            Equal("Cannot load the data!", LastMessage(), "the message for a bad time on a reload");
            Expect(Scope.IsDisposed, "the window closed");
        }

        private static bool Drawn(Bitmap Chart, Color Series)
        {
            // Scans pixels for an exact ARGB match, stopping at the first one found.
            for (int x = 0; x < Chart.Width; x += 1)
                for (int y = 0; y < Chart.Height; y += 1)
                    if (Chart.GetPixel(x, y).ToArgb() == Series.ToArgb())
                        return true;
            return false;
        }

        /// <summary>Each language changes the open windows' words and fonts.</summary>
        private static void Language(Form1 Main)
        {
            // Both windows are opened before any change, so the language must reach windows
            // already open.
            Click(Main, "Data Log");
            Click(Main, "Oscillograph");
            DataLogForm Log = Window<DataLogForm>();
            OscillographForm Scope = Window<OscillographForm>();
            // The language box must be the only ComboBox among Main's grandchildren.
            ComboBox Language_ = Main.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<ComboBox>().Single();
            // Series index 2 is chosen, so its text shows the output-voltage words for each
            // language.
            Find<ComboBox>(Scope, "comboBox22").SelectedIndex = 2;

            // Each case holds the language index, LanguageInd, unit label, font name, series text,
            // button text and font size. The last case returns to index 0.
            string[][] Expected =
            {
                new[] { "1", "12", "機器:", "新細明體", "輸出電壓", "確定", "12" },
                new[] { "2", "10", "机器:", "新細明體", "输出电压", "确定", "9" },
                new[] { "0", "11", "Machine:", "Arial", "Output Voltage", "OK", "9" },
            };
            foreach (string[] Case in Expected)
            {
                Language_.SelectedIndex = int.Parse(Case[0]);
                Application.DoEvents();
                Equal(int.Parse(Case[1]), newGeneralForm.LanguageInd, "LanguageInd");
                Equal(Case[2], Find<Label>(Log, "label65").Text, "the Data Log's unit label");
                Font Shown = Find<Label>(Log, "label65").Font;
                // OriginalFontName is the name asked for, before any substitution, and a whole
                // float size prints without decimals, as in "Arial 9".
                Equal(Case[3] + " " + Case[6], Shown.OriginalFontName + " " + Shown.Size, "the Data Log's font");
                Equal(Case[2], Find<Label>(Scope, "label92").Text, "the Oscillograph's unit label");
                Equal(Case[5], Find<Button>(Scope, "button32").Text, "the Oscillograph's button");
                ComboBox Series = Find<ComboBox>(Scope, "comboBox22");
                Equal(5, Series.Items.Count, "five series");
                Equal(Case[4], Series.Text, "the chosen series kept, in the new words");
            }
        }
    }
}
