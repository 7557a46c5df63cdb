// Stand-in for the UPS: a device that the service reaches over a serial line. It runs on the far
// end of a socat pseudo-terminal pair and answers the Q1 protocol (and JBUS, Modbus RTU) from a
// state of its own, one state for each power byte 1-4 (frames without one are unit 1).
//   mono UPSStandIn.exe PTY [drain]
// drain: battery percent used a second at 100 % load while on battery (default 0.5).
// Lines typed to it, optionally led by the unit number ("2 load 80"):
//   utility off | utility on | load N | fault on | fault off
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace UPSStandIn
{
    internal class Unit
    {
        private readonly double Drain;
        public bool Utility = true, Beeper = true, OutputOn = true, TestUntilLow = false, Fault = false;
        public double Load = 30, Charge = 100;
        public DateTime? TestEnd, OffAt, OnAt;
        private DateTime Last = DateTime.Now;

        public Unit(double drain) { Drain = drain; }

        private bool OnBattery { get { return !Utility || TestEnd != null; } }
        private bool BatteryLow { get { return OnBattery && Charge <= 20; } }

        /// <summary>Runs the clock on to now: the battery, a test and a shutdown move on.</summary>
        public void Update()
        {
            DateTime Now = DateTime.Now;
            double Seconds = (Now - Last).TotalSeconds;
            Last = Now;
            if (OutputOn && OnBattery)
                Charge -= Drain * Load / 100 * Seconds;
            else if (Utility)
                Charge += Seconds;
            Charge = Math.Max(0, Math.Min(100, Charge));
            if (TestEnd != null && (Now >= TestEnd || (TestUntilLow && Charge <= 20) || !Utility))
                TestEnd = null;
            if (OffAt != null && Now >= OffAt)
            {
                OffAt = null;
                OutputOn = false;
            }
            if (!OutputOn && OnAt != null && Now >= OnAt && Utility)
            {
                OnAt = null;
                OutputOn = true;
            }
        }

        public string Q1()
        {
            string Flags = Bit(!Utility) + Bit(BatteryLow) + "0" + Bit(Fault) + "0" + Bit(TestEnd != null) + Bit(OffAt != null) + Bit(Beeper);
            double Input = Utility ? 220.0 : 0.0;
            double Output = OutputOn ? 220.0 : 0.0;
            int ShownLoad = OutputOn ? (int)Math.Min(999, Load) : 0;
            double Cell = 1.75 + Charge / 100 * (2.17 - 1.75);
            return "(" + Input.ToString("000.0", C) + " " + Input.ToString("000.0", C) + " " + Output.ToString("000.0", C) + " " +
                ShownLoad.ToString("000", C) + " " + (Utility ? 50.0 : 0.0).ToString("00.0", C) + " " + Cell.ToString("0.00", C) + " " +
                (25 + Load / 10).ToString("00.0", C) + " " + Flags + "\r";
        }

        public string Q2()
        {
            return "(" + ((int)Charge).ToString("000", C) + " " + ((int)(Charge / Math.Max(1, Load) * 30)).ToString("0000", C) + "\r";
        }

        /// <summary>Acts on a command frame; returns false for one it does not know.</summary>
        public bool Command(string Frame)
        {
            if (Frame == "T") { TestUntilLow = false; TestEnd = DateTime.Now.AddSeconds(10); }
            else if (Frame == "TL") { TestUntilLow = true; TestEnd = DateTime.MaxValue; }
            else if (Frame == "CT") TestEnd = null;
            else if (Frame == "C") { OffAt = null; OnAt = null; OutputOn = true; }
            else if (Frame == "Q") Beeper = !Beeper;
            else if (Frame.Length == 3 && Frame[0] == 'T') { TestUntilLow = false; TestEnd = DateTime.Now.AddMinutes(Minutes(Frame.Substring(1, 2))); }
            else if ((Frame.Length == 3 || (Frame.Length == 8 && Frame[3] == 'R')) && Frame[0] == 'S')
            {
                OffAt = DateTime.Now.AddMinutes(Minutes(Frame.Substring(1, 2)));
                OnAt = Frame.Length == 8 ? OffAt.Value.AddMinutes(Minutes(Frame.Substring(4, 4))) : (DateTime?)null;
            }
            else return false;
            return true;
        }

        /// <summary>Minutes as the frames give them: "05", or ".5" for tenths.</summary>
        private static double Minutes(string Text)
        {
            return Text.StartsWith(".") ? double.Parse("0" + Text, C) : double.Parse(Text, C);
        }

        /// <summary>Holding register values for JBUS reads: the readings, times ten.</summary>
        public int Register(int Address)
        {
            switch (Address)
            {
                case 0x1000: return Utility ? 2200 : 0;
                case 0x1001: return OutputOn ? 2200 : 0;
                case 0x1002: return OutputOn ? (int)Load : 0;
                case 0x1003: return Utility ? 500 : 0;
                case 0x1004: return (int)Charge;
                default: return 0;
            }
        }

        private static string Bit(bool Value) { return Value ? "1" : "0"; }
        internal static readonly CultureInfo C = CultureInfo.InvariantCulture;
    }

    internal static class Program
    {
        private static readonly Dictionary<int, Unit> Units = new Dictionary<int, Unit>();
        private static double Drain = 0.5;

        private static Unit UnitOf(int Power)
        {
            lock (Units)
            {
                if (!Units.ContainsKey(Power))
                    Units[Power] = new Unit(Drain);
                Units[Power].Update();
                return Units[Power];
            }
        }

        private static void Main(string[] args)
        {
            if (args.Length > 1)
                Drain = double.Parse(args[1], Unit.C);
            SerialPort Port = new SerialPort(args[0], 2400, Parity.None, 8, StopBits.One);
            Port.Open();
            Thread Typing = new Thread(Type);
            Typing.IsBackground = true;
            Typing.Start();
            List<byte> Frame = new List<byte>();
            while (true)
            {
                Frame.Add((byte)Port.ReadByte());
                byte[] Reply = null;
                // A first byte below 0x20 starts a JBUS frame, taken as whole at exactly 8 bytes,
                // where Modbus RTU ends a frame by a silence on the line. Any other frame runs up
                // to its CR.
                if (Frame[0] < 0x20 && Frame.Count == 8)
                    Reply = JBus(Frame.ToArray());
                else if (Frame[0] < 0x20 && Frame.Count < 8)
                    continue;
                else if (Frame[Frame.Count - 1] == 0x0D)
                    Reply = Q1Protocol(Frame);
                else
                    continue;
                Frame.Clear();
                if (Reply != null)
                    Port.Write(Reply, 0, Reply.Length);
            }
        }

        /// <summary>A frame up to its CR; a byte 1-4 just before the CR is the power byte.</summary>
        private static byte[] Q1Protocol(List<byte> Frame)
        {
            int Power = 1;
            int Length = Frame.Count - 1;
            if (Length > 1 && Frame[Length - 1] >= 1 && Frame[Length - 1] <= 4)
            {
                Power = Frame[Length - 1];
                Length--;
            }
            string Command = Encoding.ASCII.GetString(Frame.ToArray(), 0, Length);
            Unit Ups = UnitOf(Power);
            string Reply;
            lock (Units)
            {
                if (Command == "Q1") Reply = Ups.Q1();
                else if (Command == "Q2") Reply = Ups.Q2();
                else if (Command == "I") Reply = "#" + "STANDIN UPS".PadRight(15) + " " + ("UNIT" + Power).PadRight(10) + " " + "1.0".PadRight(10) + "\r";
                else if (Command == "F") Reply = "#220.0 005 24.00 50.0\r";
                else
                {
                    Console.WriteLine("unit " + Power + " " + Command + (Ups.Command(Command) ? "" : " (unknown)"));
                    return null;
                }
            }
            return Encoding.ASCII.GetBytes(Reply);
        }

        /// <summary>Modbus RTU: 0x03 reads holding registers, 0x06 writes one (echoed).</summary>
        private static byte[] JBus(byte[] Request)
        {
            if (Crc(Request, 6) != (Request[6] | Request[7] << 8))
                return null;
            Unit Ups = UnitOf(Request[0]);
            int Address = Request[2] << 8 | Request[3];
            int Count = Request[4] << 8 | Request[5];
            List<byte> Reply = new List<byte>();
            if (Request[1] == 0x03)
            {
                Console.WriteLine("unit " + Request[0] + " JBUS read " + Address.ToString("X4") + " x" + Count);
                Reply.AddRange(new byte[] { Request[0], 0x03, (byte)(Count * 2) });
                for (int i = 0; i < Count; i++)
                {
                    int Value = Ups.Register(Address + i);
                    Reply.Add((byte)(Value >> 8));
                    Reply.Add((byte)Value);
                }
            }
            else if (Request[1] == 0x06)
            {
                Console.WriteLine("unit " + Request[0] + " JBUS write " + Address.ToString("X4") + "=" + Count);
                // The request is echoed back as Modbus RTU answers a 0x06 write, but no register
                // is changed: Register goes on giving the same readings.
                Reply.AddRange(Request);
                return Reply.ToArray();
            }
            else
                return null;
            int Sum = Crc(Reply.ToArray(), Reply.Count);
            Reply.Add((byte)Sum);
            Reply.Add((byte)(Sum >> 8));
            return Reply.ToArray();
        }

        private static int Crc(byte[] Frame, int Length)
        {
            int Sum = 0xFFFF;
            for (int i = 0; i < Length; i++)
            {
                Sum ^= Frame[i];
                for (int Bit = 0; Bit < 8; Bit++)
                    Sum = (Sum & 1) != 0 ? (Sum >> 1) ^ 0xA001 : Sum >> 1;
            }
            return Sum;
        }

        /// <summary>"utility on|off", "load N", "fault on|off", optionally led by the unit number.</summary>
        private static void Type()
        {
            string Line;
            while ((Line = Console.ReadLine()) != null)
            {
                string[] Word = Line.Trim().Split(' ');
                int Power = 1, First = 0;
                if (Word.Length == 3 && int.TryParse(Word[0], out Power))
                    First = 1;
                else
                    Power = 1;
                if (Word.Length - First != 2)
                    continue;
                Unit Ups = UnitOf(Power);
                lock (Units)
                {
                    if (Word[First] == "utility")
                        Ups.Utility = Word[First + 1] == "on";
                    else if (Word[First] == "fault")
                        Ups.Fault = Word[First + 1] == "on";
                    else if (Word[First] == "load")
                        Ups.Load = double.Parse(Word[First + 1], Unit.C);
                }
                Console.WriteLine("unit " + Power + " " + Word[First] + " " + Word[First + 1]);
            }
        }
    }
}
