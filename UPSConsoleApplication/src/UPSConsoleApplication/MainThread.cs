/*
 * Sets up a controller for up to four UPS machines. The constructor reads configuration, creates
 * one UPSDataType holder per machine slot, attaches Elapsed handlers to a set of shutdown-related
 * timers, and chooses a USB or RS232 connection object from the port configured for the selected
 * machine. After construction, manage must be called: it starts a local socket server, then starts
 * either a remote server or a remote client depending on the first setting, and finally starts the
 * poll timer. System.Timers.Timer raises Elapsed on thread-pool threads, so the many fields below
 * can be read and written by several handlers running at the same time.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using ConnectOBJ;
using DataOBJ;
using DataHub_Library;
using UPSConsoleApplication.CommunicationProtocol;
using System.Threading;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using UPSConsoleApplication.Net;
using System.Collections;
namespace UPSConsoleApplication
{
    partial class MainThread
    {
        #region DLL
        /// <summary>
        /// Win32 power-management import. It suspends the machine, or hibernates it when the first
        /// argument is true.
        /// </summary>
        [DllImport("Powrprof.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern bool SetSuspendState(bool hiberate, bool forceCritical, bool disableWakeEvent);
        #endregion

        #region Path, Class Element
        private string PrePath = "";
        private string ConfigPath = "\\config.co";
        JBus MyJBus = new JBus();
        #endregion

        #region 教別埝参
        private long MemAddress = 0;
        protected int M_AddBaseTime = 1;
        public int AddBaseTime
        {
            get { return M_AddBaseTime; }
            set { M_AddBaseTime = value; }
        }
        protected long LastAddBaseTime = 0;
        protected DateTime LastClearDBTime = DateTime.Now;
        System.Timers.Timer PollTimer = new System.Timers.Timer();
        System.Timers.Timer ScheduleTimer = new System.Timers.Timer();
        #endregion

        #region conn
        protected DeviceClass ConnOBJ;
        #endregion conn

        
        #region 教別ヘい

        /// <summary>
        /// One holder for each machine slot, built with indexes 0 to 3 in the constructor.
        /// </summary>
        protected UPSDataType MachineData0;
        protected UPSDataType MachineData1;
        protected UPSDataType MachineData2;
        protected UPSDataType MachineData3;
        #endregion 教別ヘい

        string[] AllSettingData;   
            #region 砞﹚把计
        string MachineCount;
        string MachineName;
        string[,] ConfigData;
        Int32 EventTrig = 0;
        bool signal = false;
        bool datalogonoff = true;
        /// <summary>
        /// Holds a 1-based machine number. The constructor uses MachineIndex - 1 as the ConfigData
        /// row and maps values 1–4 to MachineName. For any other value, MachineName stays null.
        /// </summary>
        int MachineIndex = 1;
        bool[] ConnectStatus;
        byte[] Q1SendComand;
        StageName stage = StageName.TestCon;
        

        int ErrorCount = 0;
        int ConnectErrorCount = 0;
        int DBClearCount = 0;
        int[] DBTimeIndex = { 1, 5, 10, 30, 60, 120 };

        #region timer & schedule
        System.Timers.Timer TestCancelTimer = new System.Timers.Timer();
        System.Timers.Timer OSShutdownBatteryLowTimer = new System.Timers.Timer();
        System.Timers.Timer OSShutdownPowerFailueTimer = new System.Timers.Timer();
        System.Timers.Timer OSShutdownPowerOffTimer = new System.Timers.Timer();
        System.Timers.Timer OSShutdownLinker = new System.Timers.Timer();
        System.Timers.Timer OSShutdownBatteryCapLowTimer = new System.Timers.Timer();
        System.Timers.Timer SingleBatteryCapLowCountTimer = new System.Timers.Timer();
        System.Timers.Timer MultiBatteryCapLowCountTimer = new System.Timers.Timer();
        System.Timers.Timer UPSShutdownSingleTimer = new System.Timers.Timer();
        System.Timers.Timer UPSShutdownMultiTimer = new System.Timers.Timer();
        int ScheduleCount = 0;
        /// <summary>
        /// Fixed at 100 rows of 9 strings, so no more than 100 schedule entries fit.
        /// </summary>
        string[,] ScheduleArray = new string[100, 9];
        bool RunSchedule = false;
        string ScheduleCommand = "";
        int MinuteSchedule = -1;
        #endregion

        #region Event element
        byte[] EventString1 = new byte[8];
        byte[] EventString2 = new byte[8];
        byte[] MultiEventString11 = new byte[8];
        byte[] MultiEventString21 = new byte[8];
        byte[] MultiEventString31 = new byte[8];
        byte[] MultiEventString41 = new byte[8];
        bool EventPowerOff = false;
        bool[] EventDiscon = new bool[4];
        bool[] EventCon = new bool[4];
        bool EventOverLoad = false;
        bool EventBatteryLow = false;
        #endregion

        #region shutdown parameter
        bool acpiSwitch = false;
        bool shutdownPowerOff = false;
        bool exeSwitch = false;
        bool hiberateSwitch = false;
        int timePowerOff = 99;
        #endregion

        #region thread, sockset control
        bool OSControl = true;
        bool UPSControl = true;
        bool remoteRecive = true;
        Thread RemoteServerThread;
        Thread RemoteClientThread;
        SocketServer Socket;
        RemoteServer NetSocketServer;
        RemoteClient NetSocketClient = new RemoteClient();
        string NetString = "";
        string RemoteIP = "";
        string[] NoteList;
        DataHub Hub = new DataHub();
        bool ReciveF = false;
        #endregion

        int States1 = 1;
        int TmpCount = 1;
        string tmpSTime = "";
        string tmpRTime = "";
        bool inPFTimer = false;
        bool inBatLTimer = false;
        string UPSSingleMinute = "";
        string sendUPSSingleCmd = "";
        bool inUPSSingleTimer = false;
        bool inUPSMultiTimer = false;
        string UPSMultiMinute = "";
        int UPSMultiNum = 0;
        string sendUPSMultiCmd = "";
        int SetCap = 0;
        bool onCap = false;
        bool inSingleCapCountTimer = false;
        bool inMultiCapCountTimer = false;
        string OSShutBatLowCapMin = "";
        string OSShutBatLowCapCmd = "";
        bool CapOver20 = false;
        int downcount = 0;     

        Queue<string> CommandQueue = new Queue<string>();
        Queue<string> shoutdownQueue = new Queue<string>();
        bool TestCancelChecker = false;
        bool setLimit = false;
        int setCount = 0;
        string[] DeleteCheckList = new string[50000];
        int[] DBLimitIndex = { 50000, 100, 500, 1000, 3000, 5000 };

        /// <summary>
        /// Working arrays for a single machine. ChangeCount has 15 entries, which equals the 7 data
        /// slots plus the 8 flag slots.
        /// </summary>
        float[] Q1dataBuffer = new float[7];
        string[] Q1FlagBuffer = new string[8];
        float[] Q1NewData = new float[7];
        string[] Q1NewFlag = new string[8];
        int[] ChangeCount = new int[15];

        /// <summary>
        /// Same layout as the single-machine buffers, with a leading dimension of 4 that gives one
        /// row per machine slot.
        /// </summary>
        float[,] Q1MultidataBuffer = new float[4, 7];
        string[,] Q1MultiFlagBuffer = new string[4, 8];
        float[] Q1MultiNewData = new float[7];
        string[] Q1MultiNewFlag = new string[8];
        int[,] MultiChangeCount = new int[4, 15];

        int TargetCap = 0;
        #endregion 砞﹚把计

        
        #region ン把计
        /// <summary>
        /// ReadConfig must run first, because everything after it indexes ConfigData with
        /// MachineIndex. If ConfigData is not filled by then, the port lookups below throw.
        /// </summary>
        public MainThread()
        {
            ReadConfig();

            MachineData0 = new UPSDataType(0);
            MachineData1 = new UPSDataType(1);
            MachineData2 = new UPSDataType(2);
            MachineData3 = new UPSDataType(3);

            if (MachineIndex == 1)
            {
                MachineName = "Machine1";
            }
            else if (MachineIndex == 2)
            {
                MachineName = "Machine2";
            }
            else if (MachineIndex == 3)
            {
                MachineName = "Machine3";
            }
            else if (MachineIndex == 4)
            {
                MachineName = "Machine4";
            }

            #region create timer
            // Each timer here gets its handler but stays disabled. Timers whose interval is not
            // set in this constructor keep the System.Timers.Timer default of 100 ms until other
            // code sets one.
            OSShutdownBatteryLowTimer.Elapsed += new ElapsedEventHandler(OSShutdownBatteryLowTimer_Tick);
            OSShutdownBatteryLowTimer.Enabled = false;

            OSShutdownPowerFailueTimer.Elapsed += new ElapsedEventHandler(OSShutdownPowerFailueTimer_Tick);
            OSShutdownPowerFailueTimer.Enabled = false;

            OSShutdownBatteryCapLowTimer.Elapsed += new ElapsedEventHandler(OSShutdownBatteryCapLowTimer_Tick);
            OSShutdownBatteryCapLowTimer.Enabled = false;

            SingleBatteryCapLowCountTimer.Elapsed += new ElapsedEventHandler(SingleBatteryCapLowCountTimer_Tick);
            SingleBatteryCapLowCountTimer.Enabled = false;

            MultiBatteryCapLowCountTimer.Elapsed += new ElapsedEventHandler(MultiBatteryCapLowCountTimer_Tick);
            MultiBatteryCapLowCountTimer.Enabled = false;

            UPSShutdownSingleTimer.Elapsed += new ElapsedEventHandler(UPSShutdownSingleTimer_Tick);
            UPSShutdownSingleTimer.Enabled = false;

            UPSShutdownMultiTimer.Elapsed += new ElapsedEventHandler(UPSShutdownMultiTimer_Tick);
            UPSShutdownMultiTimer.Enabled = false;


            OSShutdownPowerOffTimer.Elapsed += new ElapsedEventHandler(OSShutdownPowerOffTimer_Tick);
            OSShutdownPowerOffTimer.Enabled = false;




            // After OSShutdownLinker is enabled, it fires every 60 000 ms (once a minute). It
            // repeats until disabled, because AutoReset is true.
            OSShutdownLinker.Elapsed += new ElapsedEventHandler(OSShutdownLinker_Tick);
            OSShutdownLinker.Interval = 60000;
            OSShutdownLinker.Enabled = false;
            OSShutdownLinker.AutoReset = true;

            // TestCancelTimer is set up the same way but repeats every 10 000 ms (10 seconds).
            TestCancelTimer.Elapsed += new ElapsedEventHandler(TestCancelTimer_Tick);
            TestCancelTimer.Interval = 10000;
            TestCancelTimer.Enabled = false;
            TestCancelTimer.AutoReset = true;

            #endregion
            // An empty port entry is rewritten to "Com1" in ConfigData itself. Example: "" becomes
            // "Com1", the USB test below fails, and an RS232 object is built on Com1 using the
            // baud rate in column 4.
            if (ConfigData[MachineIndex - 1, 2] == "")
                ConfigData[MachineIndex - 1, 2] = "Com1";

            // The comparison is exact and case-sensitive. A value such as "usb" does not match, so
            // it falls through to the RS232 branch and is used as the serial port name.
            if (ConfigData[MachineIndex - 1, 2] == "USB")
            {
                USBCLASS Device = new USBCLASS(0, 1);
                // Both branches attach the same DisConnect and HaveConnect handlers before storing
                // the device in ConnOBJ. As a result, connection state changes arrive at the same
                // methods whichever transport is in use.
                Device.DisConnectEventHappen += new DisConnectEvent(DisConnect);
                Device.ConnectEventHappen += new ConnectEvent(HaveConnect);
                ConnOBJ = Device;
            }

            else
            {
                // The baud rate is read from column 4 of the same machine row; Convert.ToInt32
                // throws if that entry is not a number, which stops the constructor.
                RS232 Device = new RS232(ConfigData[MachineIndex - 1, 2], System.Convert.ToInt32(ConfigData[MachineIndex - 1, 4]));
                Device.DisConnectEventHappen += new DisConnectEvent(DisConnect);
                Device.ConnectEventHappen += new ConnectEvent(HaveConnect);
                ConnOBJ = Device;
            }
        }

        #endregion ン把计

        /// <summary>
        /// Starts all network services and then the polling cycle. AllSettingData must already be
        /// filled, because its first entry is read here without a null check.
        /// </summary>
        public void manage()
        {

            #region 秨Socket
            Socket = new SocketServer();
            Socket.ReceiveDataEvent += new ReceiveDataDelagte(Socket_ReceiveDataEvent);
            Socket.StartService();
            #endregion 秨Socket

            #region P2P Socket
            NetSocketServer = new RemoteServer();
            // If the first setting is the loopback address, this instance runs the remote server.
            // Any other value makes it a client that connects out through NetSocketClient.
            if (AllSettingData[0] == "127.0.0.1")
            {
                // Any live remote client or server thread is aborted before a role is started. The
                // nested null checks cover the case where a thread was never created.
                if (RemoteClientThread != null) if (RemoteClientThread.IsAlive) RemoteClientThread.Abort();

                if (RemoteServerThread != null) if (RemoteServerThread.IsAlive) RemoteServerThread.Abort();

                // The receive handler is attached before StartService, so data that arrives as
                // soon as the service starts already has a handler.
                NetSocketServer.RemoteReceiveDataEvent += new RemoteReceiveDataDelagte(NetSocketServer_RemoteReceiveDataEvent);
                NetSocketServer.StartService();
            }
            else
            {
                if (RemoteClientThread != null) if (RemoteClientThread.IsAlive) RemoteClientThread.Abort();
                if (RemoteServerThread != null) if (RemoteServerThread.IsAlive) RemoteServerThread.Abort();

                // The client handler is attached before Connect for the same reason: replies on a
                // new connection are not raised without a subscriber.
                NetSocketClient.RemoteClientReceiveDataEvent += new RemoteClientReceiveDataDelagte(NetSocketClient_RemoteClientReceiveDataEvent);

                NetSocketClient.Connect();
            }
            #endregion P2P Socket
             
            #region PollTimer, ScheduleTimer
            // With AutoReset false, PollTimer fires once 600 ms after manage starts; any repeat
            // depends on PollTimer_Tick restarting it.
            PollTimer.Interval = 600;
            // The handler is attached before Enabled is set true, so the first elapsed event
            // cannot fire with no subscriber.
            PollTimer.Elapsed += new ElapsedEventHandler(PollTimer_Tick);
            PollTimer.Enabled = true;
            PollTimer.AutoReset = false;
            #endregion  PollTimer, ScheduleTimer
     
        }

        #region 秨RemoteConnect
        private void NetSocketServer_RemoteReceiveDataEvent(RemoteServerOneTcpUser TcpUser, byte[] Data)
        {
        }

        private void NetSocketClient_RemoteClientReceiveDataEvent(RemoteClient MySocket, byte[] Data)
        {
        }
        #endregion 秨RemoteConnect

        #region 秨Socket
        void Socket_ReceiveDataEvent(SocketServerOneTcpUser TcpUser, byte[] Data)
        {
        }
        #endregion 秨Socket

        #region ScheduleTimer
        void ScheduleTimer_Tick(object sender, EventArgs s)
        {
        }

        /// <summary>
        /// The frequency is taken as a millisecond interval with no conversion. System.Timers.Timer
        /// throws ArgumentException if the value is zero or negative.
        /// </summary>
        private void ScheduleTimerChangeFrequency(int frequency)
        {
            ScheduleTimer.Interval = frequency;
        }
        #endregion 
    }
}
