using System;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Xml;
using DataHub_Library;
using UPSConsoleApplication;

namespace DataOBJ
{
    /// <summary>
    /// The latest readings of one unit (0-3). AddToBank stores them in table Machine(unit) of
    /// Data.mdb; AddEventToBank books events in Event.xml beside config.co.
    /// </summary>
    public class UPSDataType
    {
        private static readonly object EventLock = new object();
        private readonly int Unit;
        private bool NewReading = false;

        private float InputVoltage, FaultVoltage, OutputVoltage, Load, Frequency, BatteryVoltage, Temperature;
        private string Flags = "";
        private string Company = "", Model = "", Version = "";
        private float RatedVoltage, RatedCurrent, RatedBattery, RatedFrequency;

        public UPSDataType(int unit)
        {
            Unit = unit;
        }

        /// <summary>Battery capacity in percent, worked out as DataHub.calCap does.</summary>
        public int BatteryCapacious
        {
            get { return DataHub.Capacity(BatteryVoltage, RatedBattery); }
        }

        /// <summary>A Q1 frame "(MMM.M NNN.N PPP.P QQQ RR.R S.SS TT.T b7..b0".</summary>
        public void ReceiveToData(string Q1data, string Protocol)
        {
            InputVoltage = Number(Q1data.Substring(1, 5));
            FaultVoltage = Number(Q1data.Substring(7, 5));
            OutputVoltage = Number(Q1data.Substring(13, 5));
            Load = Number(Q1data.Substring(19, 3));
            Frequency = Number(Q1data.Substring(23, 4));
            BatteryVoltage = Number(Q1data.Substring(28, 4));
            Temperature = Number(Q1data.Substring(33, 4));
            Flags = Q1data.Substring(38, 8);
            NewReading = true;
        }

        /// <summary>An I frame "#" company (15) model (10) version (10).</summary>
        public void ReceiveToInformation(string Idata, string Protocol)
        {
            Company = Idata.Substring(1, 15).Trim();
            Model = Idata.Substring(17, 10).Trim();
            Version = Idata.Substring(28, 10).Trim();
        }

        /// <summary>An F frame "#" rated voltage, current, battery voltage, frequency.</summary>
        public void ReceiveToRoating(string Fdata, string Protocol)
        {
            string[] Split = Fdata.Substring(1).Split(' ');
            RatedVoltage = Number(Split[0]);
            RatedCurrent = Number(Split[1]);
            RatedBattery = Number(Split[2]);
            RatedFrequency = Number(Split[3]);
        }

        private static float Number(string Text)
        {
            return float.Parse(Text, NumberStyles.Float, CultureInfo.CurrentCulture);
        }

        /// <summary>Stores the reading received since the last store; nothing when none came.</summary>
        public void AddToBank()
        {
            if (!NewReading)
                return;
            NewReading = false;
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MainThread.SearchPath() + "\\Data.mdb");
                conn.Open();
                OleDbCommand comm = new OleDbCommand("insert into Machine" + Unit + " ([date], InputVoltage, OutputVoltage, Load, Frequency, BatteryCapacious, Temperature) values (?, ?, ?, ?, ?, ?, ?)", conn);
                comm.Parameters.AddWithValue("?", DateTime.Now);
                comm.Parameters.AddWithValue("?", InputVoltage);
                comm.Parameters.AddWithValue("?", OutputVoltage);
                comm.Parameters.AddWithValue("?", Load);
                comm.Parameters.AddWithValue("?", Frequency);
                comm.Parameters.AddWithValue("?", BatteryCapacious);
                comm.Parameters.AddWithValue("?", Temperature);
                comm.ExecuteNonQuery();
            }
            catch
            {
            }
            finally
            {
                if (conn != null) conn.Close();
            }
        }

        /// <summary>
        /// Books event Number of machine MachineName, with its time, in Event.xml. Numbers: 1
        /// utility failed, 2 battery low, 4 UPS fault, 6 test running, 7 shutdown, 8 overload, 9
        /// utility back, 10 connected, 11 not connected, 14 test or shutdown cancelled.
        /// </summary>
        public void AddEventToBank(string MachineName, int Number)
        {
            lock (EventLock)
            {
                string FileName = MainThread.SearchPath() + "\\Event.xml";
                XmlDocument Doc = new XmlDocument();
                if (File.Exists(FileName))
                    Doc.Load(FileName);
                else
                    Doc.AppendChild(Doc.CreateElement("Events"));
                XmlElement Event = Doc.CreateElement("Event");
                Event.SetAttribute("Time", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                Event.SetAttribute("Machine", MachineName);
                Event.SetAttribute("Number", Number.ToString());
                Doc.DocumentElement.AppendChild(Event);
                Doc.Save(FileName);
            }
        }
    }
}
