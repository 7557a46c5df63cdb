/*
 * Handles UPS connection changes, schedules and low-battery conditions for the monitored machines,
 * and turns them into socket messages, email and SMS alerts, event-bank entries and OS or UPS
 * shutdowns. The connect and disconnect handlers are wired to the serial or USB device in
 * changeSetting, and the EventCon and EventDiscon flags make each of them act once per state
 * change. Battery-low ticks arm the OS shutdown timers and the single- or multi-machine UPS
 * timers. A UPS timer fires only after the GUI reports "ShutdownFormClose". UPS commands are
 * queued by StoreShutdown and sent one per call by ReleaseShutdown. Settings are read by position
 * from AllSettingData, so the index of each settings line is part of the contract.
 */
using System;
using ConnectOBJ;
using DataOBJ;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO; 
using UPSConsoleApplication.Net;
using System.Security.Cryptography;
using System.Text;
using System.Data.OleDb;
using System.Data;
using System.Diagnostics;
using System.Timers;



namespace UPSConsoleApplication
{
    partial class MainThread
    {

        /// <summary>
        /// Handler for the device's disconnect event. The "M&lt;index&gt;,Machine not connect"
        /// message goes to the local GUI socket and to the remote client socket when each one
        /// reports a connection; for MachineIndex 2 the text is "M2,Machine not connect". The
        /// logging and alert part below runs only on the first disconnect after a connect.
        /// </summary>
        public void DisConnect()
        {
            //----------------NetWork send disconnect password--------------
            NetString = "";
            NetString = "M" + MachineIndex.ToString() + ",Machine not connect";
            if (Net.SocketServerOneTcpUser.ConnectCorrect == true)
            {
                Socket.ServerSendCommand(NetString);
            }
            if (Net.RemoteServerOneTcpUser.NetClientCon == true)
            {
                NetSocketServer.ServerSendCommand(NetString);
            }
            // Only indexes 1 to 4 set a name; any other index leaves MachineName as it was.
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
            //--------Save event to XML---------
            if (EventDiscon[MachineIndex - 1] == false)
            {
                // EventDiscon latches per machine, so repeated disconnect events add no further
                // entries until HaveConnect clears it. Event code 11 is the disconnect entry.
                MachineData0.AddEventToBank(MachineName, 11);
                // EventTrig is set to 10 only when it is 0, so a value already pending is left
                // untouched.
                if (EventTrig == 0)
                    EventTrig = 10;
                EventDiscon[MachineIndex - 1] = true;
                EventCon[MachineIndex - 1] = false;
                //--------Send Event to email---------
                string[] ControlArray = AllSettingData[14].Split(',');
                // The configured display name from column 0 of the machine's ConfigData row is
                // used in alerts, not the "MachineN" name used for the event bank.
                string machineName = ConfigData[MachineIndex - 1, 0];
                if (ControlArray[0] == "True")
                {
                    //-----------Email sending---------------
                    string[] FromMail = AllSettingData[8].Split(',');
                    string[] MailServer = AllSettingData[9].Split(',');
                    string[] ToMail = AllSettingData[10].Split(',');
                    SendMail(FromMail, MailServer, ToMail, machineName + ", " + ControlArray[1]);
                }
                //--------Send Event to SMS---------
                ControlArray = AllSettingData[30].Split(',');
                if (ControlArray[0] == "True")
                {
                    //-------sms info--------
                    string[] SMSGateway = AllSettingData[24].Split(',');
                    string[] SMSAccount = AllSettingData[25].Split(',');
                    string PhoneNum = AllSettingData[26];
                    string APIID;
                    if (SMSGateway.Length == 1)
                    {
                        APIID = "";
                    }
                    else
                    {
                        APIID = SMSGateway[1];
                    }

                    // Spaces become underscores because SendSMS passes the message as one item of
                    // a space-separated argument line.
                    string controlInfo = ControlArray[1].Replace(" ", "_");
                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], machineName + ","+ controlInfo, PhoneNum, APIID);
                }
            }
        }

        public void HaveConnect()
        {

            //----------------NetWork send connect password-----------------
            NetString = "M" + MachineIndex.ToString() + ",Machine connect";
            MachineName = "Machine" + MachineIndex.ToString();

            if (Net.SocketServerOneTcpUser.ConnectCorrect == true)
            {
                Socket.ServerSendCommand(NetString);
            }

            //--------Save event to XML---------
            if (EventCon[MachineIndex - 1] == false)
            {
                // Setting EventCon first makes later connect events no-ops. Clearing EventDiscon
                // lets the next disconnect log and alert again.
                EventCon[MachineIndex - 1] = true;
                EventDiscon[MachineIndex - 1] = false;
                MachineData0.AddEventToBank(MachineName, 10);
                if (EventTrig == 0)
                    EventTrig = 10;
                //--------Send Event to email---------
                string[] ControlArray = AllSettingData[13].Split(',');
                string machineName = ConfigData[MachineIndex - 1, 0];
                if (ControlArray[0] == "True")
                {
                    //-----------Email sending---------------
                    string[] FromMail = AllSettingData[8].Split(',');
                    string[] MailServer = AllSettingData[9].Split(',');
                    string[] ToMail = AllSettingData[10].Split(',');
                    SendMail(FromMail, MailServer, ToMail, machineName +", " + ControlArray[1]);
                }
                //--------Send Event to SMS---------
                ControlArray = AllSettingData[29].Split(',');
                if (ControlArray[0] == "True")
                {
                    //-------sms info--------
                    string[] SMSGateway = AllSettingData[24].Split(',');
                    string[] SMSAccount = AllSettingData[25].Split(',');
                    string PhoneNum = AllSettingData[26];
                    string APIID;
                    if (SMSGateway.Length == 1)
                    {
                        APIID = "";
                    }
                    else
                    {
                        APIID = SMSGateway[1];
                    }

                    string controlInfo = ControlArray[1].Replace(" ", "_");
                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], machineName + ","+ controlInfo, PhoneNum, APIID);
                }
            }
        }

        /// <summary>
        /// Each "From", "SMTP" and "To" record begins with a fixed-length prefix that is cut off: 5
        /// characters from From[0], 12 from SMTP[0] and 3 from To[0]. A 9-character From[0]
        /// therefore keeps its last 4. A field shorter than its prefix makes Substring throw
        /// ArgumentOutOfRangeException, which is not caught here.
        /// </summary>
        private void SendMail(string[] From, string[] SMTP, string[] To,string Body)
        {
            string MailServerAccount = (From[0]).Substring(5, (From[0]).Length - 5);
            string MailDisplayName = From[1];
            string MailPassword = From[2];
            string SMTPstmpServer = (SMTP[0]).Substring(12, SMTP[0].Length - 12);
            string SMTPport = SMTP[1];
            string ToDisplayName = (To[0]).Substring(3, To[0].Length - 3);
            string ToAccount = To[1];
            string MailSubject = To[2];
            string MailBody = Body;

            // Any empty required value ends the method without sending. The subject is not
            // checked.
            if (MailServerAccount.Length <= 0)
                return;
            if (MailDisplayName.Length <= 0)
                return;
            if (MailPassword.Length <= 0)
                return;
            if (SMTPstmpServer.Length <= 0)
                return;
            if (SMTPport.Length <= 0)
                return;
            if (ToDisplayName.Length <= 0)
                return;
            if (ToAccount.Length <= 0)
                return;

            // Underscores keep the subject a single command-line argument. The body is appended
            // unchanged, so each of its space-separated words becomes a separate trailing
            // argument.
            MailSubject = MailSubject.Replace(" ", "_");

            // MailTo.exe in PrePath receives, in order: account, display name, password, server,
            // port, recipient name, recipient address, subject and body. The method does not wait
            // for the process to exit and does not read the redirected streams.
            Process process = new Process();
            string Arguments = MailServerAccount + " " + MailDisplayName + " " + MailPassword + " " + SMTPstmpServer + " " + SMTPport + " " + ToDisplayName + " " + ToAccount + " " + MailSubject + " " + MailBody;
            process.StartInfo.FileName = PrePath + "\\MailTo.exe";
            process.StartInfo.WorkingDirectory = PrePath;
            process.StartInfo.Arguments = Arguments;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;

            // A Win32Exception, such as the one raised when the executable is missing, is
            // swallowed so that a failed alert does not interrupt the connect or disconnect
            // handling.
            try
            {
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }

        /// <summary>
        /// The ID, password and phone number must each have at least 3 characters, or nothing is
        /// sent. The gateway URL chooses the API index passed to SMSTo.exe: 0 or 1 for the two
        /// fixed addresses, and 2 for any other address, which also needs an API id of at least 3
        /// characters.
        /// </summary>
        private void SendSMS(string URL, string ID, string Password, string Content, string PhoneNum, string APIID)
        {
            Process process = new Process();
            string Command="";

            if (ID.Length < 3)
                return;
            if (Password.Length < 3)
                return;
            if (PhoneNum.Length < 3)
                return;

            //--------Replace SMS space----------

            string[] SpaceArr = Content.Split(' ');
            // Replacing only when the split yields more than one piece amounts to replacing
            // whenever the content has any space.
            if (SpaceArr.Length > 1)
            {
                Content = Content.Replace(" ", "_");
            }

            //-------SMS Select apiIndex----------
            int apiIndex;

            // The match is exact and ordinal, so a different case or trailing slash falls through
            // to the custom-gateway branch.
            if (URL == "http://www.every8d.com/")
            {
                apiIndex = 0;
            }
            else if (URL == "http://www.VOIPcheap.com")
            {
                apiIndex = 1;
            }
            else
            {
                if (APIID.Length < 3)
                    return;
                apiIndex = 2;
            }

            //-------SMSTo.exe----------
            if (apiIndex == 2)
            {
                // For a custom gateway the line is "2 <id> <password> <content> <phone> <apiid>".
                // The fixed gateways get the same line without the API id.
                Command = apiIndex + " " + ID + " " + Password + " " + Content + " " + PhoneNum + " " + APIID;
            }
            else
            {
                Command = apiIndex + " " + ID + " " + Password + " " + Content + " " + PhoneNum;
            }
            // Unlike SendMail, this sets CreateNoWindow, so the SMS helper starts without a
            // console window.
            process.StartInfo.FileName = PrePath + "\\SMSTo.exe";
            process.StartInfo.WorkingDirectory = PrePath;
            process.StartInfo.Arguments = Command;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;

            try
            {
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }

        /// <summary>
        /// Decodes the Base64 input, DES-decrypts it with the fixed key and IV using the provider's
        /// default mode and padding, and reads the result as UTF-8. Malformed Base64 throws
        /// FormatException and bad padding throws CryptographicException; neither is caught.
        /// </summary>
        private string DeCode(string DeString)
        {
            byte[] KeyARR = { 123, 123, 123, 123, 123, 123, 123, 123 };
            byte[] IVARR = { 123, 123, 123, 123, 123, 123, 123, 123 };

            byte[] inputARR = Convert.FromBase64String(DeString);
            DESCryptoServiceProvider cryptoPro = new DESCryptoServiceProvider();
            ICryptoTransform trans = cryptoPro.CreateDecryptor(KeyARR, IVARR);
            byte[] outputARR = trans.TransformFinalBlock(inputARR, 0, inputARR.Length);
            return Encoding.UTF8.GetString(outputARR);
        }

        //---------Function for Single----------
        private void OSShutdownPowerFailueTimer_Tick(Object sender, System.EventArgs e)
        {
            // The 30 s forced power-off timer is armed before the 15 s sleep. OSShutdown is
            // therefore tried first, and a forced exit follows about 15 s later if the process is
            // still running. The sleep blocks the thread that raised this tick.
            OSShutdownPowerOffTimer.Interval = 30 * 1000;
            OSShutdownPowerOffTimer.Enabled = true;
            System.Threading.Thread.Sleep(15000);
            OSShutdown();
        }

        /// <summary>
        /// Polls until the GUI reports "ShutdownFormClose", then acts once. It queues a UPS
        /// shutdown for machine "1", tells the GUI "UPSShutdown:&lt;minutes&gt;,1", clears the
        /// minutes and disables itself. The inUPSSingleTimer latch stays true, so later ticks do
        /// nothing until the battery check or UPSShutdownClose resets it.
        /// </summary>
        private void UPSShutdownSingleTimer_Tick(Object sender, System.EventArgs e)
        {
            if (Net.SocketServerOneTcpUser.GUIRequest == "ShutdownFormClose")
            {
                if (inUPSSingleTimer != true)
                {
                    UPSShutdown(UPSSingleMinute, "1", true);
                    sendUPSSingleCmd = "UPSShutdown:" + UPSSingleMinute + ",1";
                    if (sendUPSSingleCmd != "")
                    {
                        Socket.ServerSendCommand(sendUPSSingleCmd);
                        sendUPSSingleCmd = "";
                    }
                    UPSSingleMinute = "";
                    UPSShutdownSingleTimer.Enabled = false;
                }
                inUPSSingleTimer = true;
            }
        }

        /// <summary>
        /// Same one-shot flow as the single-machine timer. It passes singleMach false, so the
        /// queued command carries UPSMultiNum. For example, minutes "3" and machine 2 produce
        /// "UPSShutdown:3,2" to the GUI.
        /// </summary>
        private void UPSShutdownMultiTimer_Tick(Object sender, System.EventArgs e)
        {
            if (Net.SocketServerOneTcpUser.GUIRequest == "ShutdownFormClose")
            {
                if (inUPSMultiTimer != true)
                {
                    UPSShutdown(UPSMultiMinute, UPSMultiNum.ToString(), false);
                    sendUPSMultiCmd = "UPSShutdown:" + UPSMultiMinute + "," + UPSMultiNum.ToString();
                    if (sendUPSMultiCmd != "")
                    {
                        Socket.ServerSendCommand(sendUPSMultiCmd);
                        sendUPSMultiCmd = "";
                    }
                    UPSMultiMinute = "";
                    UPSShutdownMultiTimer.Enabled = false;
                }
                inUPSMultiTimer = true;
            }
        }

        //------------Check Battery capacity low-----------
        private void SingleBatteryCapLowCountTimer_Tick(Object sender, System.EventArgs e)
        {

            string[] UPSShutdownSetting = AllSettingData[56].Split(',');
            string[] OSShutBatLowCap = AllSettingData[59].Split(',');
            int stime;
            // Acts only while countCap() returns true, and only once per latch.
            // inSingleCapCountTimer is set only after a GUI message is actually sent.
            if (countCap()== true && OSShutBatLowCap[1] == "T" && inSingleCapCountTimer == false)
            {
                OSShutBatLowCapMin = OSShutBatLowCap[2];
                if (OSShutBatLowCapMin != "0")
                {
                    // Minutes are converted to milliseconds: "5" gives 5*60*1000 = 300000.
                    // Convert.ToInt16 throws for non-numeric values and for values above 32767.
                    stime = (Convert.ToInt16(OSShutBatLowCapMin)*60) * 1000;
                    OSShutdownBatteryCapLowTimer.Interval = stime;
                    OSShutBatLowCapCmd = "ShutdownBatCL:" + OSShutBatLowCapMin;
                    OSShutdownBatteryCapLowTimer.Enabled = true;
                }
                // When the delay is "0", no OS timer is armed, and the latch is set only if the
                // command string still holds a value. Otherwise the next tick repeats this check.
                if (OSShutBatLowCapCmd != "")
                {
                    Socket.ServerSendCommand(OSShutBatLowCapCmd);
                    inSingleCapCountTimer = true;
                    OSShutBatLowCapCmd = "";
                    System.Threading.Thread.Sleep(1000);
                }
                //-------ups open, then ups turn off ---------
                if (OSShutBatLowCap[1] == "T" && UPSShutdownSetting[0] == "T" )
                {
                    // The UPS is turned off only when acpiSwitch is false and UPSControl is true.
                    // The 100 ms interval makes the UPS timer poll the GUI flag about ten times a
                    // second, and clearing its latch lets it fire once.
                    if (acpiSwitch == false && UPSControl == true)
                    {
                        UPSSingleMinute = UPSShutdownSetting[1];
                        UPSShutdownSingleTimer.Interval = 100;
                        UPSShutdownSingleTimer.Enabled = true;
                        inUPSSingleTimer = false;
                    }
                }
            }
        }

        //------------Check Battery capacity low-----------
        private void MultiBatteryCapLowCountTimer_Tick(Object sender, System.EventArgs e)
        {

            // Same check as the single-machine tick, but it uses the inMultiCapCountTimer latch
            // and arms the multi-machine UPS timer with UPSMultiMinute.
            string[] UPSShutdownSetting = AllSettingData[56].Split(',');
            string[] OSShutBatLowCap = AllSettingData[59].Split(',');
            int stime;
            if (countCap()==true && OSShutBatLowCap[1] == "T" && inMultiCapCountTimer == false )
            {
                OSShutBatLowCapMin = OSShutBatLowCap[2];    //Min
                if (OSShutBatLowCapMin != "0")
                {
                    // Same conversion as the single tick: "2" gives 120000 ms.
                    stime = (Convert.ToInt16(OSShutBatLowCapMin) * 60) * 1000;
                    OSShutdownBatteryCapLowTimer.Interval = stime;
                    OSShutBatLowCapCmd = "ShutdownBatCL:" + OSShutBatLowCapMin;
                    OSShutdownBatteryCapLowTimer.Enabled = true;
                }
                if (OSShutBatLowCapCmd != "")
                {
                    Socket.ServerSendCommand(OSShutBatLowCapCmd);
                    inMultiCapCountTimer = true;
                    OSShutBatLowCapCmd = "";
                    System.Threading.Thread.Sleep(1000);
                }
                //-------ups open, then ups turn off ---------
                if (OSShutBatLowCap[1] == "T" && UPSShutdownSetting[0] == "T")
                {
                    if (acpiSwitch == false && UPSControl == true)
                    {
                        UPSMultiMinute = UPSShutdownSetting[1];
                        UPSShutdownMultiTimer.Interval = 100;
                        UPSShutdownMultiTimer.Enabled = true;
                        inUPSMultiTimer = false;
                    }
                }
            }
        }

        private void OSShutdownBatteryCapLowTimer_Tick(Object sender, System.EventArgs e)
        {
            // Same fallback pattern as the power-failure tick: forced power-off in 30 s, a 15 s
            // wait, then the normal OSShutdown.
            OSShutdownPowerOffTimer.Interval = 30 * 1000;
            OSShutdownPowerOffTimer.Enabled = true;
            System.Threading.Thread.Sleep(15000);
            OSShutdown();
        }

        private void OSShutdownBatteryLowTimer_Tick(Object sender, System.EventArgs e)
        {
            // The battery-low variant follows the same sequence: arm the 30 s forced exit, wait 15
            // s, then shut down or hibernate.
            OSShutdownPowerOffTimer.Interval = 30 * 1000;
            OSShutdownPowerOffTimer.Enabled = true;
            System.Threading.Thread.Sleep(15000);
            OSShutdown();
        }

        /// <summary>
        /// Counts down to the GUI. With downcount 3, successive ticks send "Shutdown:3",
        /// "Shutdown:2", "Shutdown:1" and "Shutdown:0", and the next tick, seeing -1, stops the
        /// timer. The timer is disabled during the send and re-enabled after it, so the next tick
        /// starts a fresh interval once the send is done.
        /// </summary>
        private void OSShutdownLinker_Tick(Object sender, System.EventArgs e)
        {
            if (downcount >= 0)
            {
                OSShutdownLinker.Enabled = false;
                string info = "Shutdown:" + downcount.ToString();
                downcount--;
                Socket.ServerSendCommand(info);
                OSShutdownLinker.Enabled = true;
            }
            else
                OSShutdownLinker.Enabled = false;
        }

        /// <summary>
        /// One-shot: the timer turns itself off before calling DoExitWin with EWX_FORCE, so the
        /// forced exit is requested only once.
        /// </summary>
        private void OSShutdownPowerOffTimer_Tick(Object sender, System.EventArgs e)
        {
            OSShutdownPowerOffTimer.Enabled = false;
            Shutdown shutdown = new Shutdown();
            shutdown.DoExitWin(Shutdown.EWX_FORCE);
        }

        //-----------UPS shutdown--------------
        private void UPSShutdown(string min, string MachID, bool singleMach)
        {
            // Builds the UPS shutdown command and only queues it; ReleaseShutdown sends it later.
            // Minutes are padded to two digits: "5" becomes "S05R0001". A value starting with "."
            // is kept as is: ".5" becomes "S.5R0001". In multi-machine mode the machine id is
            // appended, e.g. "S03R0001,2".
            string command;

            string outMinute = "";
            if (min.StartsWith("."))
            {
                outMinute = min;
            }
            else
            {
                outMinute = min.PadLeft(2, '0'); ;
            }

            if (singleMach == true)
            {
                command = "S" + outMinute + "R0001";
            }
            else
            {
                command = "S" + outMinute + "R0001," + MachID;   //Mach plus mach
            }

            StoreShutdown(command);

            //--------Save event to XML---------
            MachineData0.AddEventToBank(MachineName, 7);
            if (EventTrig == 0)
                EventTrig = 10;
        }

        private void UPSShutdownClose(string MachID, bool singleMach)
        {
            // The config flag is written as "F" before the cancel command "C" or "C,<id>" is
            // queued. Afterwards only the single-machine latch is cleared.
            UPSShutdownSignal(false);
            string command;
            if (singleMach == true)
            {
                command = "C";
            }
            else
            {
                command = "C," + MachID;   //Mach plus mach
            }
            StoreShutdown(command);
            inUPSSingleTimer = false;
        }

        private void StoreShutdown(string Command)
        {
            // Commands wait here in FIFO order until ReleaseShutdown drains them one per call.
            CommandQueue.Enqueue(Command);
        }

        private void ReleaseShutdown()
        {
            // On an empty queue nothing happens. Otherwise exactly one command is removed per
            // call. It is passed to MakeSendByte with column 1 of the current machine's ConfigData
            // row, and then Q1SendComand is handed to ConnOBJ.SetCommand.
            if (CommandQueue.Count != 0)
            {
                string com =  CommandQueue.Dequeue();
                MakeSendByte(ConfigData[MachineIndex - 1, 1], com);
                ConnOBJ.SetCommand(Q1SendComand, true);
            }
            else
            {
            }
        }
       
        private bool UPSShutdownSignal(bool signal)
        {
            // PrePath is resolved again before config.co is read. The file is rewritten whole with
            // index 52, its 53rd line, set to "T" or "F". A file with fewer lines throws
            // IndexOutOfRangeException. File errors propagate, and a normal return is always true.
            PrePath = SearchPath();
            string[] AllrecoreLine = System.IO.File.ReadAllLines(PrePath + "\\config.co");
            if (signal == true)
            {
                AllrecoreLine[52] = "T";
            }
            else
            {
                AllrecoreLine[52] = "F";
            }
            System.IO.File.WriteAllLines(PrePath + "\\config.co", AllrecoreLine);
            return true;
        }

        private void OSShutdown()
        {
            if (hiberateSwitch == true)
            {
                SetSuspendState(true, true, true);
            }
            else
            {
                if ((Convert.ToInt32(AllSettingData[48])) != 1)
                {
                    Shutdown shutdown = new Shutdown();
                    shutdown.DoExitWin(Shutdown.EWX_SHUTDOWN);    //shutdown
                }
            } 
           
        }

        /// <summary>
        /// Reloads the Schedule table into a fresh 100-by-9 array on every call. Columns 0 to 6 are
        /// copied in order, but database columns 7 and 8 are swapped. CheckSchedule later reads
        /// array column 7 as the command and column 8 as the target capacity.
        /// </summary>
        private void ReadSchedule()
        {
            OleDbConnection conn = null;
            OleDbCommand comm = null;
            OleDbDataReader dr = null;
            ScheduleArray = new string[100, 9];
            try
            {
                string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0 ;" +
               "Data Source=" + PrePath + "\\Data.mdb;Jet OLEDB:Database Password=";
                conn = new OleDbConnection(ConnectionString);       //connet access   
                conn.Open();
                //-------Read Event States------
                string commString = "select * from Schedule";
                comm = new OleDbCommand(commString, conn);
                dr = comm.ExecuteReader();

                int row=0;
                // A 101st row throws IndexOutOfRangeException. The empty catch below swallows it,
                // so rows read up to that point stay in the array.
                while (dr.Read())
                {
                    ScheduleArray[row, 0] = dr[0].ToString();
                    ScheduleArray[row, 1] = dr[1].ToString();
                    ScheduleArray[row, 2] = dr[2].ToString();
                    ScheduleArray[row, 3] = dr[3].ToString();
                    ScheduleArray[row, 4] = dr[4].ToString();
                    ScheduleArray[row, 5] = dr[5].ToString();
                    ScheduleArray[row, 6] = dr[6].ToString();
                    ScheduleArray[row, 7] = dr[8].ToString();
                    ScheduleArray[row, 8] = dr[7].ToString();
                    row++;
                }
            }
            catch
            {
            }
            finally
            {
                conn.Dispose();
                conn.Close();
            }
        }

        /// <summary>
        /// Days in a month, using the Gregorian leap rule: February gives 29 for 2024 and 2000 but
        /// 28 for 1900. Months outside 1 to 12 give -1.
        /// </summary>
        private int MonthToDay(int year,int month)
        {
            switch (month)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    return  31;
                case 4:
                case 6:
                case 9:
                case 11:
                    return 30;
                case 2:
                    if ((year % 4 == 0 && (year % 100) != 0) || (year % 400) == 0)
                    {
                        return  29;
                    }
                    return  28;
                default:
                    return -1;
            }
        }
        /// <summary>
        /// Matches each loaded schedule row against the current minute. On a match it fills
        /// ScheduleCommand, tmpSTime and tmpRTime and sets RunSchedule. Rows whose type begins with
        /// '3' also set TargetCap and TestCancelChecker. Matching is to the minute, so calls made
        /// within the same matching minute match again.
        /// </summary>
        private void CheckSchedule()
        {
            // Stays at 30 when none of the first 30 rows is empty; rows beyond index 29 are never
            // checked.
            int total=30;
            for (int i = 0; i < 30; i++)
            {
                if (ScheduleArray[i, 0] == null)
                {
                    total = i;
                    break;
                }
            }

            DateTime MachTime = DateTime.Now;
            double TimeHour=0;
            double TimeMin=0;

            for (int i = 0; i < total; i++)
            {
                string[] ScheduleType = ScheduleArray[i, 3].Split(',');
                // Column 6 holds "HH:MM", so "13:05" gives hour 13 and minute 5. A non-numeric
                // part throws FormatException, which is not caught here.
                string[] ScheduleTime = ScheduleArray[i, 6].Split(':');       //store; 13:00

                DateTime dst= new DateTime();

                // The type code is the first comma field of column 3. Types 5 and 7 take the date
                // and time from column 4 directly. Other types add the column-6 time to the
                // column-4 date: "2024-01-02" plus "13:05" gives 13:05 on that day.
                if (Convert.ToInt16(ScheduleType[0]) == 5 || Convert.ToInt16(ScheduleType[0]) == 7)
                {
                    dst = Convert.ToDateTime(ScheduleArray[i, 4]);
                }
                else
                {
                    TimeHour = Convert.ToDouble(ScheduleTime[0]);
                    TimeMin = Convert.ToDouble(ScheduleTime[1]);
                    DateTime Time = Convert.ToDateTime(ScheduleArray[i, 4]);
                    Time = Time.AddHours(TimeHour);
                    dst = Time.AddMinutes(TimeMin);
                }

                // "Once" requires the exact calendar date as well as the hour and minute.
                if (ScheduleArray[i, 2] == "Once")                       //Once
                {
                    if (dst.Date == (MachTime.Date))
                    {
                        if (dst.Hour == MachTime.Hour && dst.Minute == MachTime.Minute)
                        {
                            if (AllSettingData[1] == "1")
                            {
                                ScheduleCommand = ScheduleArray[i, 7];
                                tmpSTime = ScheduleArray[i, 4];
                                tmpRTime = ScheduleArray[i, 6];
                                // Only the first character of column 3 is tested, so an empty
                                // column-3 value throws IndexOutOfRangeException.
                                if (ScheduleArray[i, 3][0] == '3')
                                {
                                    TargetCap = Convert.ToInt16(ScheduleArray[i, 8]);
                                    TestCancelChecker = true;
                                }
                            }
                            else
                            {
                                string machineNowIndex = "1";
                                for (int j = 2; j < 6; j++)
                                {
                                    string[] machineTMP = (AllSettingData[j]).Split(',');
                                    if (machineTMP[0] == ScheduleArray[i, 1])
                                    {
                                        if (j == 2)
                                        {
                                            machineNowIndex = "1";
                                        }
                                        else if (j == 3)
                                        {
                                            machineNowIndex = "2";
                                        }
                                        else if (j == 4)
                                        {
                                            machineNowIndex = "3";
                                        }
                                        else if (j == 5)
                                        {
                                            machineNowIndex = "4";
                                        }
                                    }
                                    ScheduleCommand = ScheduleArray[i, 7] + "," + machineNowIndex;
                                    tmpSTime = ScheduleArray[i, 4] + "," + machineNowIndex;
                                    tmpRTime = ScheduleArray[i, 6] + "," + machineNowIndex;
                                    if (ScheduleArray[i, 3][0] == '3')
                                    {
                                        TargetCap = Convert.ToInt16(ScheduleArray[i, 8]);
                                        TestCancelChecker = true;
                                    }
                                }
                            }
                            RunSchedule = true;
                        }
                    }
                }
                else if (ScheduleArray[i, 2] == "Daily")        //Daily
                {
                    // "Daily" fires every day from its start date onward at the stored hour and
                    // minute.
                    if ((dst.Date) <= (MachTime.Date))
                    {
                        if (dst.Hour == MachTime.Hour && dst.Minute == MachTime.Minute)
                        {
                            if (AllSettingData[1] == "1")
                            {
                                ScheduleCommand = ScheduleArray[i, 7];
                                tmpSTime = ScheduleArray[i, 4];
                                tmpRTime = ScheduleArray[i, 6];
                                if (ScheduleArray[i, 3][0] == '3')
                                {
                                    TargetCap = Convert.ToInt16(ScheduleArray[i, 8]);
                                    TestCancelChecker = true;
                                }
                            }
                            else
                            {
                                string machineNowIndex = "1";
                                for (int j = 2; j < 6; j++)
                                {
                                    string[] machineTMP = (AllSettingData[j]).Split(',');
                                    if (machineTMP[0] == ScheduleArray[i, 1])
                                    {
                                        if (j == 2)
                                        {
                                            machineNowIndex = "1";
                                        }
                                        else if (j == 3)
                                        {
                                            machineNowIndex = "2";
                                        }
                                        else if (j == 4)
                                        {
                                            machineNowIndex = "3";
                                        }
                                        else if (j == 5)
                                        {
                                            machineNowIndex = "4";
                                        }
                                    
                                    }
                                    ScheduleCommand = ScheduleArray[i, 7] + "," + machineNowIndex;
                                    tmpSTime = ScheduleArray[i, 4] + "," + machineNowIndex;
                                    tmpRTime = ScheduleArray[i, 6] + "," + machineNowIndex;
                                    if (ScheduleArray[i, 3][0] == '3')
                                    {
                                        TargetCap = Convert.ToInt16(ScheduleArray[i, 8]);
                                        TestCancelChecker = true;
                                    }
                                }
                            }
                            RunSchedule = true;

                        }
                    }
                }
                else if (ScheduleArray[i, 2] == "Weekly")      //Weekly
                {
                    if ((dst.Date) <= (MachTime.Date))
                    {
                        // The first field of column 5 must equal DayOfWeek.ToString(), i.e. the
                        // English enum name such as "Monday". The comparison is case-sensitive.
                        string[] WeeklyTemp = ScheduleArray[i, 5].Split(',');
                        if (WeeklyTemp[0] == ((MachTime.DayOfWeek).ToString()))
                        {
                            if (dst.Hour == MachTime.Hour && dst.Minute == MachTime.Minute)
                            {
                                if (AllSettingData[1] == "1")
                                {
                                    ScheduleCommand = ScheduleArray[i, 7];
                                    tmpSTime = ScheduleArray[i, 4];
                                    tmpRTime = ScheduleArray[i, 6];
                                    if (ScheduleArray[i, 3][0] == '3')
                                    {
                                        TargetCap = Convert.ToInt16(ScheduleArray[i, 8]);
                                        TestCancelChecker = true;
                                    }
                                }
                                else
                                {
                                    string machineNowIndex = "1";
                                    for (int j = 2; j < 6; j++)
                                    {
                                        string[] machineTMP = (AllSettingData[j]).Split(',');
                                        if (machineTMP[0] == ScheduleArray[i, 1])
                                        {
                                            if (j == 2)
                                            {
                                                machineNowIndex = "1";
                                            }
                                            else if (j == 3)
                                            {
                                                machineNowIndex = "2";
                                            }
                                            else if (j == 4)
                                            {
                                                machineNowIndex = "3";
                                            }
                                            else if (j == 5)
                                            {
                                                machineNowIndex = "4";
                                            }

                                        }
                                        ScheduleCommand = ScheduleArray[i, 7] + "," + machineNowIndex;
                                        tmpSTime = ScheduleArray[i, 4] + "," + machineNowIndex;
                                        tmpRTime = ScheduleArray[i, 6] + "," + machineNowIndex;
                                        if (ScheduleArray[i, 3][0] == '3')
                                        {
                                            TargetCap = Convert.ToInt16(ScheduleArray[i, 8]);
                                            TestCancelChecker = true;
                                        }
                                    }
                                }
                                RunSchedule = true;
                            }
                        }
                    }
                }
                else if (ScheduleArray[i, 2] == "Monthly")      //Monthly
                {
                    // "Monthly" fires on the stored day of the month, from the start date onward.
                    if ((dst.Date) <= (MachTime.Date))
                    {
                        int tmpday = 0;
                        // Day 31 means the last day of the current month: 30 in April, 29 in
                        // February 2024. Days 29 and 30 are clamped only in February; in other
                        // months they are used as stored.
                        if (dst.Day == 31)
                        {
                            tmpday = MonthToDay(MachTime.Year,MachTime.Month);
                        }
                        else if (dst.Day > 28 && MachTime.Month == 2)
                        {
                            tmpday = MonthToDay(MachTime.Year, MachTime.Month);
                        }
                        else
                        {
                            tmpday = dst.Day;    //Monthly date
                        }

                        if (MachTime.Day == tmpday)
                        {
                            if (dst.Hour == MachTime.Hour && dst.Minute == MachTime.Minute)
                            {
                                if (AllSettingData[1] == "1")
                                {
                                    ScheduleCommand = ScheduleArray[i, 7];
                                    tmpSTime = ScheduleArray[i, 4];
                                    tmpRTime = ScheduleArray[i, 6];
                                    if (ScheduleArray[i, 3][0] == '3')
                                    {
                                        TargetCap = Convert.ToInt16(ScheduleArray[i, 8]);
                                        TestCancelChecker = true;
                                    }
                                }
                                else
                                {
                                    string machineNowIndex = "1";
                                    for (int j = 2; j < 6; j++)
                                    {
                                        string[] machineTMP = (AllSettingData[j]).Split(',');
                                        if (machineTMP[0] == ScheduleArray[i, 1])
                                        {
                                            if (j == 2)
                                            {
                                                machineNowIndex = "1";
                                            }
                                            else if (j == 3)
                                            {
                                                machineNowIndex = "2";
                                            }
                                            else if (j == 4)
                                            {
                                                machineNowIndex = "3";
                                            }
                                            else if (j == 5)
                                            {
                                                machineNowIndex = "4";
                                            }

                                        }
                                        ScheduleCommand = ScheduleArray[i, 7] + "," + machineNowIndex;
                                        tmpSTime = ScheduleArray[i, 4] + "," + machineNowIndex;
                                        tmpRTime = ScheduleArray[i, 6] + "," + machineNowIndex;
                                        if (ScheduleArray[i, 3][0] == '3')
                                        {
                                            TargetCap = Convert.ToInt16(ScheduleArray[i, 8]);
                                            TestCancelChecker = true;
                                        }
                                    }
                                }
                                RunSchedule = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the config and rebuilds the four UPSDataType holders, which replaces the earlier
        /// ones. MachineIndex is reset to 1. For the local address the device connection is
        /// replaced and the network server is started. For any other address the client connects
        /// only when the address has changed.
        /// </summary>
        private void changeSetting()
        {
            //---------Read config-----------
            ReadConfig();

            //--------Check Connect achieve---------
            MachineIndex = 1;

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

            if (AllSettingData[0] == "127.0.0.1")
            {
                // Column 2 of the machine's config row is either "USB" or a serial port name, and
                // column 4 is the baud rate. Convert.ToInt32 throws on a non-numeric rate. The
                // current ConnOBJ is told to disconnect before the new device replaces it, and the
                // handlers are attached before the assignment.
                if (ConfigData[MachineIndex - 1, 2] == "USB")
                {
                    ConnOBJ.DisConnect();
                    ConnectOBJ.USBCLASS Device = new ConnectOBJ.USBCLASS(0, 1);
                    Device.DisConnectEventHappen += new ConnectOBJ.DisConnectEvent(DisConnect);
                    Device.ConnectEventHappen += new ConnectOBJ.ConnectEvent(HaveConnect);
                    ConnOBJ = Device;
                }
                else
                {
                    ConnOBJ.DisConnect();
                    ConnectOBJ.RS232 Device = new ConnectOBJ.RS232(ConfigData[MachineIndex - 1, 2], Convert.ToInt32(ConfigData[MachineIndex - 1, 4]));
                    Device.DisConnectEventHappen += new ConnectOBJ.DisConnectEvent(DisConnect);
                    Device.ConnectEventHappen += new ConnectOBJ.ConnectEvent(HaveConnect);
                    ConnOBJ = Device;
                }
                // The receive handler is subscribed before StartService so that messages arriving
                // at startup are handled.
                NetSocketServer.RemoteReceiveDataEvent += new RemoteReceiveDataDelagte(NetSocketServer_RemoteReceiveDataEvent);
                NetSocketServer.StartService();
              
            }
            else
            {
                // RemoteIP caches the last address, so an unchanged address triggers neither a new
                // subscription nor a reconnect.
                if (RemoteIP != AllSettingData[0])
                {
                    RemoteIP = AllSettingData[0];
                    NetSocketClient.RemoteClientReceiveDataEvent += new RemoteClientReceiveDataDelagte(NetSocketClient_RemoteClientReceiveDataEvent);
                    NetSocketClient.Connect();
                }
            }
        }

        /// <summary>
        /// Keeps Machine0 below setCount rows by removing the oldest by date. With 10000 rows and
        /// setCount 8000, cnt = 2001, which leaves 7999. At most 5000 rows go per call: 20000 rows
        /// give 12001, capped to 5000, and later calls remove the rest. Rows sharing a date with a
        /// selected row are all deleted, so more than cnt can go. Exceptions are not caught here.
        /// </summary>
        private void DBDelete()
        {
            if (setLimit == true)
            {
                int DBtotal = DBCount();
                int cnt = DBtotal - setCount + 1;
                if (cnt > 0)
                {
                    if (cnt > 5000)
                        cnt = 5000;
                    //-------------deletes the oldest rows from Machine0---

                    OleDbConnection conn = null;
                    OleDbCommand comm = null;

                    // This connection uses |DataDirectory|, while ReadSchedule and DBCount open
                    // the file through PrePath.
                    string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=|DataDirectory|\\Data.mdb";
                    conn = new OleDbConnection(ConnectionString);      //connet access   
                    conn.Open();
                    string commString = "DELETE FROM Machine0 WHERE date IN ( SELECT TOP " + cnt.ToString() + " date FROM Machine0 ORDER BY date ASC )";
                    comm = new OleDbCommand(commString, conn);
                    comm.ExecuteNonQuery();
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns the Machine0 row count, or 0 on any error. With 0 rows and setCount 8000,
        /// DBDelete computes cnt = -7999 and deletes nothing.
        /// </summary>
        private int DBCount()
        {
            int total = 0;
            OleDbConnection conn = null;
            OleDbCommand comm = null;
            OleDbDataReader dr = null;
            try
            {

                string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0 ;" + "Data Source=" + PrePath + "\\Data.mdb;Jet OLEDB:Database Password=";
                conn = new OleDbConnection(ConnectionString);       //connet access   
                conn.Open();
                string commString = "SELECT COUNT(*) FROM Machine0";
                comm = new OleDbCommand(commString, conn);
                total = (int)comm.ExecuteScalar();
            }
            catch
            {
            }
            finally
            {
                // Dispose runs before Close; if the constructor or connection string failed, conn
                // is still null at this point.
                conn.Dispose();
                conn.Close();
            }
            return total;
        }

    }

}
