using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JaltemexService.Tests
{
    /// <summary>The checkout, its built programs, and the files the programs keep beside them.</summary>
    internal static class Checkout
    {
        /// <summary>
        /// Worked out once, on first use of Checkout; every other path here derives from it.
        /// </summary>
        public static readonly string Root = FindRoot();
        public static readonly string Build = Path.Combine(Root, "build");

        private static string FindRoot()
        {
            string Folder = AppDomain.CurrentDomain.BaseDirectory;
            // The base directory ends in a slash, so TrimEnd is what makes GetDirectoryName drop a
            // whole folder rather than just the slash. If no parent holds UPS.sln, the walk ends
            // in an exception from the path calls once it reaches the root.
            while (!File.Exists(Path.Combine(Folder, "UPS.sln")))
                Folder = Path.GetDirectoryName(Folder.TrimEnd('/'));
            return Folder;
        }

        /// <summary>A new name for the service's end of a UPS line.</summary>
        public static string NewLink()
        {
            // Eight hex digits from a new GUID, so two tests never share a pty link name.
            return "/tmp/jaltemex-ups-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>The programs as installed, in a folder of their own, with an empty Data.mdb.</summary>
        public static void Install(string Folder, string[] Config)
        {
            // CreateDirectory also makes Folder itself. Language is made before the copy because
            // File.Copy does not create folders.
            Directory.CreateDirectory(Path.Combine(Folder, "Language"));
            // Data.mdb and Event.xml are left out so each install starts with no stored readings
            // and no events. The Substring turns the path relative, e.g. build/Language/x becomes
            // Language/x under Folder.
            foreach (string File_ in Directory.GetFiles(Build, "*", SearchOption.AllDirectories))
                if (!File_.EndsWith("Data.mdb") && !File_.EndsWith("Event.xml"))
                    File.Copy(File_, Path.Combine(Folder, File_.Substring(Build.Length + 1)));
            File.WriteAllLines(Path.Combine(Folder, "config.co"), Config);
            NewDataMdb(Folder);
        }

        /// <summary>An empty Data.mdb from the shipped schema.</summary>
        public static void NewDataMdb(string Folder)
        {
            string File_ = Path.Combine(Folder, "Data.mdb");
            // File.Delete does nothing if the file is missing. SQLite creates the file when the
            // connection opens, and the whole schema script runs as one command.
            File.Delete(File_);
            Execute(Folder, File.ReadAllText(Path.Combine(Root, "UPSConsoleApplication/src/Data.sql")));
        }

        public static void Execute(string Folder, string Sql)
        {
            // A new connection for each call, closed again afterwards, so the service is not kept
            // from the file between calls.
            using (SqliteConnection Connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, "Data.mdb")))
            {
                Connection.Open();
                using (SqliteCommand Command = new SqliteCommand(Sql, Connection))
                    Command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The adapter opens and closes the connection itself. The filled DataTable is detached, so
        /// callers can poll this while the service writes.
        /// </summary>
        public static DataTable Query(string Folder, string Sql)
        {
            using (SqliteConnection Connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, "Data.mdb")))
            using (SqliteDataAdapter Adapter = new SqliteDataAdapter(Sql, Connection))
            {
                DataTable Table = new DataTable();
                Adapter.Fill(Table);
                return Table;
            }
        }

        public static void WaitForEvent(string Folder, int Number, int Seconds = 20)
        {
            // Re-reads Event.xml every 100 ms and fails the test if the number has not shown up
            // within Seconds.
            WaitUntil(() => Events(Folder).Contains(Number), Seconds, "event " + Number);
        }

        /// <summary>The event numbers in Event.xml, oldest first.</summary>
        public static List<int> Events(string Folder, string Machine = null)
        {
            string File_ = Path.Combine(Folder, "Event.xml");
            // A missing or half-written Event.xml fails to load and yields an empty list, so
            // pollers retry instead of failing. A null Machine keeps every event.
            try
            {
                return XDocument.Load(File_).Root.Elements("Event").Where(e => Machine == null || (string)e.Attribute("Machine") == Machine)
                    .Select(e => (int)e.Attribute("Number")).ToList();
            }
            catch (Exception)
            {
                return new List<int>();
            }
        }

        /// <summary>The shipped config.co with the given lines replaced.</summary>
        public static string[] Config(params string[] Lines)
        {
            string[] Config_ = File.ReadAllLines(Path.Combine(Root, "UPSConsoleApplication/src/config.co"));
            // Lines come in pairs of a zero-based line index and its new text, e.g. Config("2",
            // "UPS1,...") replaces the third line. An odd count or an index past the file's end
            // throws.
            for (int i = 0; i < Lines.Length; i += 2)
                Config_[int.Parse(Lines[i])] = Lines[i + 1];
            return Config_;
        }

        public static Process Start(string Program, string Arguments, string Folder, bool Input = false)
        {
            ProcessStartInfo Info = new ProcessStartInfo(Program, Arguments);
            Info.WorkingDirectory = Folder;
            Info.UseShellExecute = false;
            // Stdout and stderr are always redirected; stdin only when the caller will write to
            // it.
            Info.RedirectStandardInput = Input;
            Info.RedirectStandardOutput = true;
            Info.RedirectStandardError = true;
            // MONO_IOMAP=all has Mono accept Windows-style paths. libptymodem.so from the build is
            // preloaded into every program started here, and LD_LIBRARY_PATH lets native libraries
            // in the working folder load.
            Info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(Build, "libptymodem.so");
            Info.EnvironmentVariables["LD_LIBRARY_PATH"] = Folder;
            Process Process_ = Process.Start(Info);
            return Process_;
        }

        public static void Stop(Process Process_)
        {
            if (Process_ == null)
                return;
            // InvalidOperationException covers a process that has already ended. WaitForExit then
            // gives it up to 5 s to go.
            try { if (!Process_.HasExited) Process_.Kill(); } catch (InvalidOperationException) { }
            Process_.WaitForExit(5000);
        }

        /// <summary>
        /// Done is checked before the deadline, so a condition that already holds returns at once
        /// even with Seconds 0. Otherwise it re-checks every 100 ms and fails the test with "timed
        /// out waiting for" What.
        /// </summary>
        public static void WaitUntil(Func<bool> Done, int Seconds, string What)
        {
            Stopwatch Wait = Stopwatch.StartNew();
            while (!Done())
            {
                Assert.True(Wait.Elapsed.TotalSeconds < Seconds, "timed out waiting for " + What);
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// A serial line made of a socat pseudo-terminal pair: the service opens Link, and the UPS
    /// stand-in answers on the far end.
    /// </summary>
    internal class UpsLine : IDisposable
    {
        public readonly string Link;
        private readonly Process Socat;
        private Process Ups;
        public readonly ConcurrentQueue<string> Said = new ConcurrentQueue<string>();

        public UpsLine(string link)
        {
            Link = link;
            // Two linked ptys, Link and Link-standin, raw and with echo off so bytes pass
            // unchanged. Each link is a symlink that socat makes after it starts.
            Socat = Checkout.Start("socat", "pty,raw,echo=0,link=" + Link + " pty,raw,echo=0,link=" + Link + "-standin", "/tmp");
            Checkout.WaitUntil(() => File.Exists(Link) && File.Exists(Link + "-standin"), 10, "socat");
        }

        /// <summary>Starts the UPS stand-in; drain is its battery use a second at full load.</summary>
        public void StartUps(double Drain = 0.5)
        {
            // Runs from the build folder with stdin redirected for Type. Drain is formatted with
            // the invariant culture so it is written as 0.5, never 0,5.
            Ups = Checkout.Start("mono", "UPSStandIn.exe " + Link + "-standin " + Drain.ToString(System.Globalization.CultureInfo.InvariantCulture), Checkout.Build, true);
            // A null Data marks the end of the stream and is not queued.
            Ups.OutputDataReceived += (s, e) => { if (e.Data != null) Said.Enqueue(e.Data); };
            Ups.BeginOutputReadLine();
            Thread.Sleep(1000);
        }

        /// <summary>Waits until the stand-in has said the line, such as "unit 1 T".</summary>
        public void Heard(string Line, int Seconds = 15)
        {
            // Scans all of Said, so a line said before this call also counts.
            Checkout.WaitUntil(() => Said.Contains(Line), Seconds, "the UPS to get " + Line);
        }

        public void Type(string Line)
        {
            Ups.StandardInput.WriteLine(Line);
        }

        public void StopUps()
        {
            Checkout.Stop(Ups);
            Ups = null;
        }

        public void Dispose()
        {
            StopUps();
            Checkout.Stop(Socat);
        }
    }

    /// <summary>
    /// The service started as the README starts it (mono-service), in a folder of its own with
    /// the programs, the given config.co and an empty Data.mdb, and a GUI client on its port.
    /// </summary>
    internal class ServiceRun : IDisposable
    {
        /// <summary>
        /// A fresh folder under the temp path for each run, removed by Dispose.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "jaltemex-" + Guid.NewGuid().ToString("N"));
        private Process Service;
        private TcpClient Gui;
        /// <summary>
        /// Filled by the Read thread, one entry per newline-ended message, and drained by Next.
        /// </summary>
        private readonly BlockingCollection<string> Messages = new BlockingCollection<string>();

        /// <summary>
        /// The install happens here and the start is left to Start, so a test can bring up the UPS
        /// line first.
        /// </summary>
        public ServiceRun(string[] Config)
        {
            Checkout.Install(Folder, Config);
        }

        public void Start()
        {
            // The lock file sits in this run's folder, so two runs never contend for the same
            // lock.
            Service = Checkout.Start("mono-service", "--debug -l:" + Path.Combine(Folder, "service.lock") + " JaltemexService.exe", Folder);
            // Retries the connect every 100 ms for up to 20 s. The reader thread starts only after
            // Gui is set.
            Checkout.WaitUntil(Connect, 20, "the GUI port");
            Thread Reader = new Thread(Read);
            Reader.IsBackground = true;
            Reader.Start();
        }

        private bool Connect()
        {
            try
            {
                // When the constructor throws, Gui is not assigned and the next try starts over.
                Gui = new TcpClient("127.0.0.1", 6001);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Splits the byte stream at '\n' and decodes each piece as UTF-8. A '\r' is kept, which is
        /// why the expected messages end in "\r". Bytes after the last '\n' are dropped when the
        /// stream ends. The IOException that Dispose's Close causes ends the thread quietly.
        /// </summary>
        private void Read()
        {
            List<byte> Message = new List<byte>();
            try
            {
                NetworkStream Stream = Gui.GetStream();
                int Byte;
                while ((Byte = Stream.ReadByte()) >= 0)
                {
                    if (Byte == '\n')
                    {
                        Messages.Add(Encoding.UTF8.GetString(Message.ToArray()));
                        Message.Clear();
                    }
                    else
                        Message.Add((byte)Byte);
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>A command from the GUI client.</summary>
        public void Send(string Text)
        {
            byte[] Data = Encoding.UTF8.GetBytes(Text + "\n");
            Gui.GetStream().Write(Data, 0, Data.Length);
        }

        /// <summary>The next message on the GUI port that matches, within the time.</summary>
        public string Next(Func<string, bool> Match, int Seconds)
        {
            // Messages that do not match are taken and thrown away, so a later Next never sees
            // them. The wait is recomputed each round: with Seconds 10 and 4 s gone, TryTake waits
            // up to 6 s; once no time is left it returns false and the test fails.
            Stopwatch Wait = Stopwatch.StartNew();
            string Message;
            while (Messages.TryTake(out Message, TimeSpan.FromSeconds(Math.Max(0, Seconds - Wait.Elapsed.TotalSeconds))))
                if (Match(Message))
                    return Message;
            throw new Xunit.Sdk.XunitException("no matching message on the GUI port within " + Seconds + " s");
        }

        public void Dispose()
        {
            // The socket is closed first so the reader thread ends, then the service is stopped. A
            // folder still in use is left behind rather than failing the test.
            if (Gui != null)
                Gui.Close();
            Checkout.Stop(Service);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>An SMTP server on 127.0.0.1 that keeps each mail it is given.</summary>
    internal class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 has the system pick a free port; Port reads the chosen one back from the started
        /// listener.
        /// </summary>
        private readonly TcpListener Listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        /// <summary>
        /// The body of each completed DATA section, without the closing "." line.
        /// </summary>
        public readonly BlockingCollection<string> Mails = new BlockingCollection<string>();

        public int Port
        {
            get { return ((System.Net.IPEndPoint)Listener.LocalEndpoint).Port; }
        }

        public SmtpSink()
        {
            Listener.Start();
            Thread Server = new Thread(Serve);
            Server.IsBackground = true;
            Server.Start();
        }

        /// <summary>
        /// Serves one client at a time: a 220 greeting, then 250 for every command, including the
        /// end of a DATA body, until QUIT gets 221. After DATA it sends 354 and collects lines up
        /// to a lone ".". Dispose's Listener.Stop makes AcceptTcpClient throw, which the outer
        /// catch turns into the thread's end.
        /// </summary>
        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient Client = Listener.AcceptTcpClient())
                    using (StreamReader Reader = new StreamReader(Client.GetStream()))
                    using (StreamWriter Writer = new StreamWriter(Client.GetStream()))
                    {
                        Writer.AutoFlush = true;
                        Writer.Write("220 sink\r\n");
                        string Line;
                        while ((Line = Reader.ReadLine()) != null && !Line.StartsWith("QUIT"))
                        {
                            if (Line.StartsWith("DATA"))
                            {
                                Writer.Write("354 go on\r\n");
                                StringBuilder Mail = new StringBuilder();
                                while ((Line = Reader.ReadLine()) != ".")
                                    Mail.AppendLine(Line);
                                Mails.Add(Mail.ToString());
                            }
                            Writer.Write("250 ok\r\n");
                        }
                        Writer.Write("221 bye\r\n");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            Listener.Stop();
        }
    }

    /// <summary>Reaches MainThread's own members, as the program's other parts do.</summary>
    internal static class Inside
    {
        /// <summary>
        /// Loaded by name, from the test's own folder as a referenced assembly.
        /// </summary>
        public static readonly Assembly Service = Assembly.Load("JaltemexService");

        /// <summary>A MainThread made as OnStart makes it, over the given config.co.</summary>
        public static object NewMainThread(string[] Config)
        {
            // config.co is written into the test folder first, because the instance is made over
            // that file. Every call overwrites the same file.
            File.WriteAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.co"), Config);
            // The true argument lets a non-public constructor be used.
            return Activator.CreateInstance(Service.GetType("UPSConsoleApplication.MainThread"), true);
        }

        public static object Call(object Target, string Method, params object[] Arguments)
        {
            // A Type as Target calls a static method on it; any other object calls an instance
            // method. GetMethod looks by name alone, so an overloaded name throws
            // AmbiguousMatchException.
            Type Type_ = Target as Type ?? Target.GetType();
            MethodInfo Info = Type_.GetMethod(Method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return Info.Invoke(Target is Type ? null : Target, Arguments);
            }
            catch (TargetInvocationException e)
            {
                // Unwrapped so the test sees the method's own exception instead of the reflection
                // wrapper.
                throw e.InnerException;
            }
        }

        public static object Get(object Target, string Field)
        {
            // Finds only non-public instance fields of the object's runtime type. A wrong name
            // gives null and so a NullReferenceException.
            return Target.GetType().GetField(Field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Target);
        }

        public static void Set(object Target, string Field, object Value)
        {
            Target.GetType().GetField(Field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Target, Value);
        }
    }
}
