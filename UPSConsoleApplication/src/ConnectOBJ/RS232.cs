using System;
using System.Collections;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using UPSConsoleApplication.CommunicationProtocol;

namespace ConnectOBJ
{
    /// <summary>
    /// A UPS on a serial line, 8 data bits, no parity, 1 stop bit. Q1 replies end in CR; JBUS
    /// replies are binary and end when the line goes quiet.
    /// </summary>
    public class RS232 : DeviceClass
    {
        /// <summary>How long GetReceive waits for a reply, in milliseconds.</summary>
        public const int ReplyWait = 500;
        protected SerialPort Port;
        protected string Protocol = "Q1";

        public RS232(string PortName, int Baud)
        {
            Port = new SerialPort(PortName, Baud, Parity.None, 8, StopBits.One);
        }

        /// <summary>
        /// ConnPort is "PROTOCOL,FIELD3": the protocol of the unit and its power byte (Q1) or
        /// slave address (JBUS). single asks for the plain Q1 query without a power byte.
        /// </summary>
        public override bool TestConnect(string ConnPort, bool single)
        {
            string[] Field = ConnPort.Split(',');
            Protocol = Field[0];
            byte[] Query;
            if (Protocol == "JBUS")
            {
                ArrayList Frame = new ArrayList { Convert.ToInt32(Field[1]), 0x03, 0x10, 0x00, 0x00, 0x01 };
                JBus Bus = new JBus();
                Bus.AddCRC(ref Frame);
                Bus.ArrayToByte(Frame);
                Query = Bus.GetSendData;
            }
            else if (single)
            {
                Query = new byte[] { 0x51, 0x31, 0x0D };
            }
            else
            {
                byte power = 1;
                if (Field[1] == "2" || Field[1] == "3" || Field[1] == "4")
                    power = Convert.ToByte(Field[1]);
                Query = new byte[] { 0x51, 0x31, power, 0x0D };
            }
            SetCommand(Query, true);
            byte[] Reply = GetReceive();
            bool WellFormed;
            if (Protocol == "JBUS")
                WellFormed = Reply != null && Reply.Length >= 5 && Reply[1] == 0x03 && JBus.CRC16(Reply, Reply.Length - 2) == (Reply[Reply.Length - 2] | Reply[Reply.Length - 1] << 8);
            else
                WellFormed = Reply != null && Reply.Length == 47 && Reply[0] == 0x28 && Reply[46] == 0x0D;
            if (WellFormed)
            {
                ClearError();
                SetM_IsConnect(true);
                return true;
            }
            AddOneError();
            return false;
        }

        public override void DisConnect()
        {
            if (Port.IsOpen)
                Port.Close();
        }

        /// <summary>
        /// Writes the frame, opening the port first when it is closed. A port that cannot be
        /// opened or written leaves nothing to read, so GetReceive returns null.
        /// </summary>
        public override void SetCommand(byte[] Command, bool InShoundReceive)
        {
            M_ShouldReceive = InShoundReceive;
            M_LastCommand = System.Text.Encoding.ASCII.GetString(Command);
            try
            {
                if (!Port.IsOpen)
                    Port.Open();
                Port.DiscardInBuffer();
                Port.Write(Command, 0, Command.Length);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One reply: for Q1 the bytes up to and including the CR, for JBUS what arrived before
        /// the line went quiet; null when nothing came within ReplyWait.
        /// </summary>
        public override byte[] GetReceive()
        {
            ArrayList Reply = new ArrayList();
            Stopwatch Wait = Stopwatch.StartNew();
            long LastByte = 0;
            try
            {
                while (Wait.ElapsedMilliseconds < ReplyWait)
                {
                    if (Port.IsOpen && Port.BytesToRead > 0)
                    {
                        byte Got = (byte)Port.ReadByte();
                        Reply.Add(Got);
                        LastByte = Wait.ElapsedMilliseconds;
                        if (Protocol != "JBUS" && Got == 0x0D)
                            break;
                    }
                    else if (Protocol == "JBUS" && Reply.Count > 0 && Wait.ElapsedMilliseconds - LastByte > 50)
                        break;
                    else
                        Thread.Sleep(5);
                }
            }
            catch (Exception)
            {
            }
            if (Reply.Count == 0)
                return null;
            return (byte[])Reply.ToArray(typeof(byte));
        }
    }
}
