/*
 * Runs one polling step per timer tick for up to four UPS machines. Depending on the address in
 * AllSettingData[0], it either talks to a machine through ConnOBJ or reads messages relayed by
 * NetSocketClient. Locally, the field stage moves across ticks through TestCon, SendByte and
 * ReceiveByte: check the link, send a command built by MakeSendByte, then parse the reply by its
 * length and marker bytes and store it in MachineData0 to MachineData3. The status flags in each
 * Q1 reply are compared with the last stored flags, and each change books an event, sends mail and
 * SMS alerts and arms or cancels shutdown timers. Readings are written to the bank on a time basis
 * and forwarded as text over the sockets; the remote branch runs the same checks on relayed text.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Management;

namespace UPSConsoleApplication
{
    internal partial class MainThread
    {
        /// <summary>
        /// Handles requests and housekeeping first: GUI requests, a remote-server restart, the
        /// daily database clear and the per-minute schedule. It then runs one step of either the
        /// local or the remote branch. All state that must survive between ticks lives in fields
        /// (stage, MachineIndex, ErrorCount, States1, the stored flag arrays, the in*Timer guards),
        /// so a step that ends early with break leaves the next tick to continue from the same
        /// stage.
        /// </summary>
        void PollTimer_Tick(object sender, EventArgs s)
        {
            // The timer is switched off for the whole tick because a tick can block for seconds
            // (sleeps, mail and SMS sends). It is switched back on in the finally at the end, also
            // when the tick throws, so ticks never overlap and polling never stops.
            PollTimer.Enabled = false;
            try
            {

            ReleaseShutdown();

            // A general settings change reloads settings through changeSetting and sets stage to
            // TestCon, so the next tick tests the connection again before any command is sent with
            // the new settings.
            if (Net.SocketServerOneTcpUser.GUIRequest == "General Setting Change")
            {
                // The request is cleared before changeSetting runs. The check below therefore sees
                // null, and the same request is not handled a second time, even if changeSetting
                // throws.
                Net.SocketServerOneTcpUser.GUIRequest = null;
                changeSetting();
                stage = StageName.TestCon;
            }
            // Mail and SMS changes only need ReadSetting, and stage is left alone, so polling
            // carries on where it was. Here the request is cleared after ReadSetting, so if
            // ReadSetting throws, the request stays set and is handled again on the next tick.
            if (Net.SocketServerOneTcpUser.GUIRequest == "SMS Setting Change" || Net.SocketServerOneTcpUser.GUIRequest == "Email Setting Change")
            {
                ReadSetting();
                Net.SocketServerOneTcpUser.GUIRequest = null;
            }
            // A restart stops the running remote server if there is one, builds a new instance,
            // wires its receive event, starts it and only then clears the flag. If any step
            // throws, the flag stays true and the whole restart is tried again on the next tick.
            if (Net.RemoteServerOneTcpUser.RemoteServerRestart)
            {
                if (NetSocketServer != null)
                {
                    NetSocketServer.StopService();
                }
                NetSocketServer = new UPSConsoleApplication.Net.RemoteServer();
                // The handler is attached before StartService, so the new server has its receive
                // handler in place from the moment it starts.
                NetSocketServer.RemoteReceiveDataEvent += new UPSConsoleApplication.Net.RemoteReceiveDataDelagte(NetSocketServer_RemoteReceiveDataEvent);
                NetSocketServer.StartService();
                // Clearing the flag last means a single restart request replaces the server
                // exactly once when every step succeeds.
                Net.RemoteServerOneTcpUser.RemoteServerRestart = false;
            }

            TimeSpan TS;
            bool singleUnit;
            byte[] IData = new byte[39];
            byte[] FData = new byte[22];
            byte[] TestData;
            byte[] CompareData = new byte[8]; //"X100YX100" or "00000101"

            string String1 = ""; // Q1
            string String2 = ""; // I
            string String3 = ""; // F
            string String4 = "";

            int ti;
            byte[] NowData1;
            byte[] NowData2;
            string[] FromMail;
            string NowMachineName = "";
            string email;
            string[] MailServer;
            string[] ToMail;
            string[] SMSGateway;
            string[] SMSAccount;
            string[] MailOption;
            string PhoneNum;
            int noiseCheckData;
            string[] SMSOption;
            string smsMSg;
            string[] OSShutdownSetting;
            string[] UPSShutdownSetting;
            string[] OSShutBatLowCap;
            int NumTime;
            string ShutdownTime;
            string checkValue;
            string cmpath;

            // A value of "0" in AllSettingData[40] turns the clear off. Otherwise it runs at most
            // once per calendar day: TS counts whole days between today's date and the date of the
            // last clear. A clear done yesterday at 23:59 gives Days = 1 just after midnight, and
            // one done earlier today gives 0.
            if (AllSettingData[40] != "0")
            {
                TS = DateTime.Now.Date.Subtract(LastClearDBTime.Date);
                if (Convert.ToUInt32(TS.Days) != 0)
                {
                    // DBClear gets the clearing setting from AllSettingData[40] and the unit-count
                    // setting from AllSettingData[1].
                    DBClear(AllSettingData[40], AllSettingData[1]);
                    DBClearCount = 0;
                    // Only the date is stored, so the next clear falls on the next calendar day,
                    // however late in the day this one ran.
                    LastClearDBTime = DateTime.Now.Date;
                }
            }

            // The schedule is read and checked when the minute value changes, not on every tick.
            // Only the minute number is compared: after MinuteSchedule = 14, the next run comes as
            // soon as the clock shows any minute other than 14.
            if (DateTime.Now.Minute != MinuteSchedule)
            {
                MinuteSchedule = DateTime.Now.Minute;
                ReadSchedule();
                // CheckSchedule runs after ReadSchedule, so it works on the schedule just loaded.
                // The Q1 send step below reads RunSchedule and ScheduleCommand.
                CheckSchedule();
            }

            // Only the exact text "1" selects single-unit handling. Any other value, an empty
            // string included, selects the multi-machine handling of Q1 replies and relayed
            // messages.
            if (AllSettingData[1] == "1")
                singleUnit = true;
            else
                singleUnit = false;


            // The loopback address selects local polling of the machines. Any other address
            // selects the remote branch, which never talks to a device and only reads text relayed
            // by NetSocketClient.
            if (AllSettingData[0] == "127.0.0.1")
            {
                // Because stage is a field, each tick runs one step of the exchange: TestCon until
                // the link test passes, then SendByte and ReceiveByte in turn. A reply is read on
                // the tick after its command was sent, one PollTimer interval later.
                switch (stage)
                {

                    case StageName.TestCon:
                        // MachineIndex counts from 1 while ConfigData rows count from 0, hence
                        // MachineIndex - 1. The connect string joins column 1 (the protocol, which
                        // the code below checks for "Q1" or "JBUS") and column 3 with a comma. For
                        // machine 2, it reads row 1.
                        if (ConnOBJ.TestConnect(ConfigData[MachineIndex - 1, 1] + "," + ConfigData[MachineIndex - 1, 3], singleUnit))
                        {
                            // A successful test resets the failure count, so only failures in a
                            // row lead to a switch of machine.
                            ConnectErrorCount = 0;
                            stage = StageName.SendByte;
                        }
                        else
                        {
                            ConnectErrorCount++;
                            // Each failed test blocks the tick for one second before the count is
                            // checked. The third failure in a row (the count passes 2) drops the
                            // link and moves to the next machine, so one dead machine does not
                            // stall the others.
                            Thread.Sleep(1000);
                            if (ConnectErrorCount > 2)
                            {
                                ConnectErrorCount = 0;
                                DisConnect();
                                // NextMachine runs after DisConnect, so the next machine starts
                                // with the old link already closed.
                                NextMachine();
                            }
                        }
                        break;
                    case StageName.SendByte:
                        // Only the Q1 and JBUS protocols send anything. For any other protocol
                        // value, this case does nothing and stage stays at SendByte, so every
                        // following tick comes back here.
                        if (ConfigData[MachineIndex - 1, 1] == "Q1")
                        {
                            #region Q1
                            // TestCommand stays empty unless a TestSoft request supplies a
                            // command. The regular poll further down passes it empty.
                            string TestCommand = "";
                            // A pending request is consumed here, whatever its length; only a
                            // "TestSoft" one longer than eight characters is sent, and nothing
                            // else is sent this tick.
                            if (Net.SocketServerOneTcpUser.GUIRequest != null && Net.SocketServerOneTcpUser.GUIRequest != "")
                            {
                                if (Net.SocketServerOneTcpUser.GUIRequest.Length > 8)
                                {
                                    if (Net.SocketServerOneTcpUser.GUIRequest.Substring(0, 8) == "TestSoft")
                                    {
                                        // The command text starts at index 9, which skips the
                                        // eight-character "TestSoft" prefix and one separator. For
                                        // example, "TestSoft T01" yields "T01". The request is
                                        // cleared first, so one that cannot be built is not tried
                                        // again on every tick.
                                        TestCommand = Net.SocketServerOneTcpUser.GUIRequest.Substring(9, Net.SocketServerOneTcpUser.GUIRequest.Length - 9);
                                        Net.SocketServerOneTcpUser.GUIRequest = null;
                                        MakeSendByte(ConfigData[MachineIndex - 1, 1], TestCommand);
                                        // MakeSendByte runs first and Q1SendComand is handed to
                                        // the connection right after; every Q1 send here keeps
                                        // that order. After a test command, stage stays at
                                        // SendByte, so no reply to it is parsed and the next tick
                                        // sends the regular poll.
                                        ConnOBJ.SetCommand(Q1SendComand, true);
                                    }
                                    else
                                        TestCommand = "";
                                }
                                // This clears requests that were too short or did not start with
                                // TestSoft. A TestSoft request was already cleared above, so
                                // assigning null again changes nothing.
                                Net.SocketServerOneTcpUser.GUIRequest = null;
                            }
                            else
                            {
                                // A scheduled command goes out only on a tick with no pending GUI
                                // request, so a request on the same tick delays the schedule by
                                // one tick.
                                if (RunSchedule)
                                {
                                    MakeSendByte(ConfigData[MachineIndex - 1, 1], ScheduleCommand);
                                    ConnOBJ.SetCommand(Q1SendComand, true);
                                    // The cancel timer is armed only when TestCancelChecker is
                                    // set, that is, when the scheduled command needs a later
                                    // cancel.
                                    if (TestCancelChecker)
                                    {
                                        TestCancelTimer.Enabled = true;
                                    }
                                    RunSchedule = false;
                                    // RunSchedule and ScheduleCommand are reset after one send, so
                                    // each scheduled command goes out once. Because stage stays at
                                    // SendByte, the regular poll follows on the next tick.
                                    ScheduleCommand = "";
                                }
                                else
                                {
                                    // This is the regular poll, and TestCommand is still empty
                                    // here. Of the Q1 sends, only this one moves on to
                                    // ReceiveByte, so only the regular poll's reply is parsed.
                                    MakeSendByte(ConfigData[MachineIndex - 1, 1], TestCommand);
                                    ConnOBJ.SetCommand(Q1SendComand, true);
                                    stage = StageName.ReceiveByte;
                                }
                            }
                            #endregion
                        }
                        else if (ConfigData[MachineIndex - 1, 1] == "JBUS")
                        {
                            // For JBUS, the pending GUI request is passed straight to
                            // MakeSendByte, even when it is null, and it is not cleared here. The
                            // bytes sent come from MyJBus.GetSendData, and every JBUS send is
                            // followed by a ReceiveByte step.
                            MakeSendByte(ConfigData[MachineIndex - 1, 1], Net.SocketServerOneTcpUser.GUIRequest);
                            ConnOBJ.SetCommand(MyJBus.GetSendData, true);
                            stage = StageName.ReceiveByte;
                        }
                        break;
                    case StageName.ReceiveByte:
                        // TestData is sized to the 47-byte Q1 reply and is new on each tick.
                        TestData = new byte[47];

                        // A null result drops through the Q1 and JBUS branches and is handled by
                        // the last branch, which counts it as a miss.
                        var ReceiveData = ConnOBJ.GetReceive();
                        if (ConfigData[MachineIndex - 1, 1] == "Q1" && ReceiveData != null)
                        {
                            if (singleUnit)
                            {
                                if (ReceiveData.Length == 47 && ReceiveData[0] == 0x28 &&
                                    ReceiveData[6] == 0x20 && ReceiveData[46] == 0x0D)
                                {
                                    for (int i = 0; i < ReceiveData.Length; i++)
                                    {
                                        TestData[i] = ReceiveData[i];
                                    }
                                    // Bytes 38 to 45 are the eight flag characters, each compared
                                    // below with the ASCII digit '1' (0x31) or '0' (0x30). Index 0
                                    // drives the power-failure countdown, index 1 the battery-low
                                    // countdown, and indexes 3 and 5 only send alerts.
                                    for (int i = 0; i < 8; i++)
                                    {
                                        CompareData[i] = TestData[38 + i];
                                    }

                                    String4 = System.Text.Encoding.ASCII.GetString(TestData);

                                    // The full reply, carriage return included, becomes String4.
                                    // Q1NoiseCheck turns it into String1, and String1 is what gets
                                    // stored, forwarded and read for the overload value below.
                                    String1 = Q1NoiseCheck(String4);

                                    Hub.getQ1(String1);

                                    // The reading goes to the MachineData object of the polled
                                    // machine, and NetString gets that machine's prefix: for
                                    // MachineIndex 2 it starts "M2,Q1Data,". An index outside 1 to
                                    // 4 stores nothing and leaves NetString as it was.
                                    if (MachineIndex == 1)
                                    {
                                        MachineData0.ReceiveToData(String1, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M1" + ",Q1Data," + String1;
                                    }
                                    else if (MachineIndex == 2)
                                    {
                                        MachineData1.ReceiveToData(String1, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M2" + ",Q1Data," + String1;
                                    }
                                    else if (MachineIndex == 3)
                                    {
                                        MachineData2.ReceiveToData(String1, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M3" + ",Q1Data," + String1;
                                    }
                                    else if (MachineIndex == 4)
                                    {
                                        MachineData3.ReceiveToData(String1, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M4" + ",Q1Data," + String1;
                                    }


                                    // Mail and SMS settings are split again from AllSettingData on
                                    // every reply, so a ReadSetting between ticks applies to the
                                    // next alert. Slot 24 holds the SMS gateway address in field 0
                                    // and an extra value in field 1, slot 25 the account in fields
                                    // 0 and 1, and slot 26 the phone number, unsplit.
                                    FromMail = AllSettingData[8].Split(',');
                                    MailServer = AllSettingData[9].Split(',');
                                    ToMail = AllSettingData[10].Split(',');
                                    SMSGateway = AllSettingData[24].Split(',');
                                    SMSAccount = AllSettingData[25].Split(',');
                                    PhoneNum = AllSettingData[26];
                                    //Event - OverLoad Start
                                    noiseCheckData = System.Convert.ToInt16(String1.Substring(19, 3));
                                    // The three characters at offset 19 of String1 are read as a
                                    // number: "106" passes the test and "105" does not.
                                    // EventOverLoad latches the event, so it is booked and alerted
                                    // once and cleared only by a reading of 105 or less. Text that
                                    // is not a number makes ToInt16 throw, which ends the tick
                                    // through the finally.
                                    if (noiseCheckData > 105)
                                    {
                                        if (EventOverLoad == false)
                                        {
                                            EventOverLoad = true;

                                            // MachineName labels the event with the polled
                                            // machine, but every event on this path is booked into
                                            // MachineData0, whichever machine was polled.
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
                                            // Overload is booked as event 8 and sent with the slot
                                            // 20 mail option and the slot 36 SMS option.
                                            MachineData0.AddEventToBank(MachineName, 8);
                                            // EventTrig is set to 10 only when it is zero, so
                                            // events close together do not top it up. Each bank
                                            // write below that finds it above zero takes one off
                                            // and may come one second after the last write instead
                                            // of waiting for M_AddBaseTime. One event therefore
                                            // brings about ten closely spaced records.
                                            if (EventTrig == 0) EventTrig = 10;

                                            // Alert options are comma lists: field 0 "True" turns
                                            // the alert on and field 1 is its text. The SMS option
                                            // of each event sits 16 slots after its mail option,
                                            // and every alert here keeps that pairing: 16/32,
                                            // 17/33, 18/34, 20/36, 21/37, 22/38.
                                            MailOption = AllSettingData[20].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            // SMS is sent independently of mail; either can be on
                                            // alone.
                                            SMSOption = AllSettingData[36].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                // Spaces in the SMS text become underscores, so an
                                                // option text "Load high" is sent as "Load_high".
                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                // Only when field 0 of slot 24 equals this fixed
                                                // gateway address is field 1 passed as the last
                                                // argument; any other gateway gets an empty string
                                                // there. The comparison is exact and case-sensitive,
                                                // so an address without the trailing slash takes the
                                                // other branch.
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                        }
                                    }
                                    else //clear State
                                    {
                                        // Clearing the latch sends nothing; the next reading above
                                        // 105 raises the event again.
                                        if (EventOverLoad == true)
                                        {
                                            EventOverLoad = false;
                                        }
                                    }
                                    //Event - OverLoad Stop

                                    //check new Event start
                                    if (EventString1[0] == 0x0)
                                    {
                                        // The first byte of EventString1 is zero only until the
                                        // first Q1 reply is stored, since every stored flag is an
                                        // ASCII digit. That first reply has nothing to compare
                                        // with, so every flag set in it counts as new: the reply
                                        // becomes the stored state, and each '1' is booked and
                                        // acted on.
                                        CompareData.CopyTo(EventString1, 0);
                                        // Indexes 0 to 6 are scanned, and index 7 is never booked.
                                        // Indexes 2 and 4 are not booked but still set EventTrig.
                                        // For flags "10010000", events 1 and 4 are booked.
                                        for (int i = 0; i < 7; i++)
                                        {
                                            if (EventString1[i] == 0x31)
                                            {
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
                                                //event3 skip!
                                                if (i != 4 && i != 2)
                                                {
                                                    MachineData0.AddEventToBank(MachineName, i + 1);
                                                }
                                                if (EventTrig == 0) EventTrig = 10;
                                            }
                                        }
                                        //check command
                                        NumTime = 999;

                                        // When power failure already shows in the first stored
                                        // reply, the steps of a power-failure change run here as
                                        // well: arm the OS countdown, arm the UPS shutdown, send
                                        // the alerts.
                                        if (EventString1[0] == 0x31) //inPutFault
                                        {/// power off ////
                                            ShutdownTime = "";
                                            // Slot 6 holds the OS shutdown options as comma
                                            // fields: field 1 "T" turns on the power-failure
                                            // delay, with its minutes in field 2; field 3 "T"
                                            // turns on the battery-low delay, with minutes in
                                            // field 4. In slot 56, field 0 "T" turns on the UPS
                                            // shutdown, and field 1 is handed on as its minute
                                            // value.
                                            OSShutdownSetting = AllSettingData[6].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            // inPFTimer keeps a running countdown from being
                                            // restarted: once armed, later power-failure readings
                                            // leave the timer and its message alone until a
                                            // recovery clears the flag. acpiSwitch set to true
                                            // blocks the OS countdown altogether.
                                            if (OSShutdownSetting[1] == "T" && acpiSwitch == false && inPFTimer == false)
                                            {
                                                checkValue = OSShutdownSetting[2];

                                                if (checkValue != "0")
                                                {
                                                    // Minutes become milliseconds: "5" gives 5 * 60 *
                                                    // 1000 = 300000, and downcount starts at 4, one less
                                                    // than the minutes. A value that is not a number or
                                                    // lies outside the Int16 range makes ToInt16 throw.
                                                    NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                                    OSShutdownPowerFailueTimer.Interval = NumTime;
                                                    ShutdownTime = "ShutdownPF:" + checkValue;
                                                    OSShutdownPowerFailueTimer.Enabled = true;
                                                    downcount = System.Convert.ToInt16(checkValue) - 1;
                                                }

                                                // ShutdownTime is empty only when field 2 was "0".
                                                // In that case no timer runs, no message goes out
                                                // and inPFTimer stays false, so the check runs again
                                                // on the next qualifying reply. The battery-low case
                                                // differs: there, "0" still arms a one-second timer.
                                                if (ShutdownTime != "")
                                                {
                                                    // The countdown is announced on the local socket as
                                                    // "ShutdownPF:" plus the minutes, for example
                                                    // "ShutdownPF:5". The tick then blocks for a second,
                                                    // which the disabled PollTimer tolerates.
                                                    Socket.ServerSendCommand(ShutdownTime);
                                                    inPFTimer = true;
                                                    ShutdownTime = "";
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            // The UPS shutdown needs the OS power-failure option
                                            // and field 0 of slot 56 both set, with acpiSwitch off
                                            // and UPSControl on. UPSShutdownSingleTimer fires
                                            // after 100 ms. inUPSSingleTimer starts false here,
                                            // and the recovery branches call UPSShutdownClose only
                                            // once it has become true. Unlike the OS countdown,
                                            // this block has no guard against being armed again.
                                            if (OSShutdownSetting[1] == "T" && UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl == true)
                                            {
                                                UPSSingleMinute = UPSShutdownSetting[1];
                                                UPSShutdownSingleTimer.Interval = 100;
                                                UPSShutdownSingleTimer.Enabled = true;
                                                inUPSSingleTimer = false;
                                            }
                                            // EventPowerOff is set when the first stored reply
                                            // shows power failure. The later 0-to-1 change branch
                                            // below does not touch it.
                                            EventPowerOff = true;
                                            // Power-failure alerts use mail slot 16 and SMS slot
                                            // 32, the same pair as the later 0-to-1 change of
                                            // index 0.
                                            MailOption = AllSettingData[16].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }

                                            SMSOption = AllSettingData[32].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                        }
                                        // Battery low in the first reply follows the power-failure
                                        // pattern, but with fields 3 and 4 of slot 6, inBatLTimer
                                        // as the guard, and alerts from slots 17 and 33. It keeps
                                        // no downcount.
                                        if (EventString1[1] == 0x31) //BatLow
                                        {/// Battery Low 
                                            ShutdownTime = "";
                                            OSShutdownSetting = AllSettingData[6].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (OSShutdownSetting[3] == "T" && acpiSwitch == false && inBatLTimer == false)
                                            {
                                                checkValue = OSShutdownSetting[4];

                                                if (checkValue != "0")
                                                {
                                                    // With field 4 "3", the interval is 3 * 60 * 1000 =
                                                    // 180000 ms and the message is "ShutdownBatL:3".
                                                    NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                                    OSShutdownBatteryLowTimer.Interval = NumTime;
                                                    ShutdownTime = "ShutdownBatL:" + checkValue;

                                                    OSShutdownBatteryLowTimer.Enabled = true;
                                                }
                                                else if (checkValue == "0")
                                                {
                                                    // With "0" minutes, the battery-low timer is still
                                                    // armed at 1000 ms and "ShutdownBatL:0" is sent. A
                                                    // zero setting therefore means the timer fires after
                                                    // about a second, not that it stays off.
                                                    OSShutdownBatteryLowTimer.Interval = 1000;
                                                    ShutdownTime = "ShutdownBatL:0";
                                                    OSShutdownBatteryLowTimer.Enabled = true;
                                                }
                                                if (ShutdownTime != "")
                                                {
                                                    Socket.ServerSendCommand(ShutdownTime);
                                                    // The guard is set only after the message has gone
                                                    // out; from then on, battery-low readings leave the
                                                    // countdown alone until a battery-normal change
                                                    // clears it.
                                                    inBatLTimer = true;
                                                    ShutdownTime = "";
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            // Battery low arms the same single UPS shutdown timer
                                            // as power failure, gated on the battery-low option in
                                            // field 3 instead of field 1. If both flags are set,
                                            // it is armed twice on this tick and ends with the
                                            // values from this block.
                                            if (OSShutdownSetting[3] == "T" && UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl == true)
                                            {
                                                UPSSingleMinute = UPSShutdownSetting[1];
                                                UPSShutdownSingleTimer.Interval = 100;
                                                UPSShutdownSingleTimer.Enabled = true;
                                                inUPSSingleTimer = false;
                                            }

                                            MailOption = AllSettingData[17].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            SMSOption = AllSettingData[33].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                        }
                                        // The capacity check does not depend on a flag: countCap()
                                        // decides alone, on every first reply.
                                        // SingleBatteryCapLowCountTimer starts only if field 1 of
                                        // slot 59 is "T" and acpiSwitch is off. While
                                        // inSingleCapCountTimer is true, it is not started again.
                                        if (inSingleCapCountTimer == false && countCap() == true)
                                        {
                                            OSShutBatLowCap = AllSettingData[59].Split(',');
                                            if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                            {
                                                //Cap Low Timer On
                                                if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                                {
                                                    SingleBatteryCapLowCountTimer.Enabled = true;
                                                    // The timer is enabled first and given its 100 ms
                                                    // interval right after; both happen within this
                                                    // tick.
                                                    SingleBatteryCapLowCountTimer.Interval = 100;
                                                }
                                            }
                                        }
                                        // On the first reply, flag index 3 only sends alerts, from
                                        // slots 21 and 37; the loop above has already booked it as
                                        // event 4.
                                        if (EventString1[3] == 0x31)
                                        {/// Event 4
                                            MailOption = AllSettingData[21].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            SMSOption = AllSettingData[37].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                        }
                                        // Flag index 5 likewise sends alerts from slots 22 and 38,
                                        // and the loop above has already booked it as event 6.
                                        if (EventString1[5] == 0x31)
                                        {/// Event 6
                                            MailOption = AllSettingData[22].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            SMSOption = AllSettingData[38].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                        }
                                    }
                                    else /// Event1 != 0
                                    {
                                        // From the second reply on, EventString1 holds the
                                        // previous flags and EventString2 the new ones. Each
                                        // branch below fires on one change, and the new flags
                                        // replace the old at the end. A flag that stays at '1'
                                        // triggers nothing more, however long it stays.
                                        CompareData.CopyTo(EventString2, 0);
                                        // MachineName is set up front because several changes
                                        // below book events under it.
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

                                        // Recovery from power failure is the flag at index 0 going
                                        // from '1' to '0'.
                                        if (EventString1[0] == 0x31 && EventString2[0] == 0x30) //power recover
                                        {
                                            // The cancel needs AllSettingData[44] to be "True",
                                            // and either a countdown this program armed
                                            // (inPFTimer) or slot 61 holding "T". Slot 61 is then
                                            // set to "F", and the whole AllSettingData array is
                                            // written back, one line per slot, as config.co in the
                                            // folder that SearchPath returns, before the timers
                                            // stop.
                                            if (AllSettingData[44] == "True" && (inPFTimer == true || AllSettingData[61] == "T"))
                                            {
                                                PrePath = SearchPath();
                                                AllSettingData[61] = "F";
                                                cmpath = PrePath + "\\config.co";
                                                // File.WriteAllLines replaces any existing
                                                // config.co. If it throws, the timers below keep
                                                // running this tick and the tick ends through the
                                                // finally.
                                                File.WriteAllLines(@cmpath, AllSettingData);

                                                inPFTimer = false;
                                                OSShutdownPowerFailueTimer.Enabled = false;
                                                // Both the OS power-failure countdown and the UPS
                                                // single timer stop, whichever of them was running.
                                                UPSShutdownSingleTimer.Enabled = false;
                                                OSShutdownSetting = AllSettingData[6].Split(',');
                                                UPSShutdownSetting = AllSettingData[56].Split(',');
                                                // UPSShutdownClose("1", true) runs only if the UPS
                                                // shutdown is on, acpiSwitch is off, UPSControl is
                                                // on and inUPSSingleTimer has become true. "1" and
                                                // true are the single-unit arguments; the
                                                // multi-machine branch passes the machine number and
                                                // false.
                                                if (UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl && inUPSSingleTimer == true)
                                                {
                                                    UPSShutdownClose("1", true);
                                                }
                                                // The stop message is sent when either option is on,
                                                // including a cancel that came only from slot 61
                                                // without an announced countdown.
                                                if (OSShutdownSetting[1] == "T" || UPSShutdownSetting[0] == "T")
                                                {
                                                    Socket.ServerSendCommand("ShutdownPF Stop");
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            // The recovery alerts from slots 18 and 34 and event 9
                                            // come with every 1-to-0 change of index 0, whether or
                                            // not AllSettingData[44] allowed the cancel above.
                                            MailOption = AllSettingData[18].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            SMSOption = AllSettingData[34].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 9);
                                            if (EventTrig == 0) EventTrig = 10;
                                        }
                                        // Flag 1 going from '1' to '0' is battery recovery; it
                                        // cancels the battery-low countdown.
                                        if (EventString1[1] == 0x31 && EventString2[1] == 0x30) //battery normal
                                        {
                                            // Only a countdown this program armed is cancelled;
                                            // slot 61 plays no part here. This change sends no
                                            // alert and books no event.
                                            if (AllSettingData[44] == "True" && inBatLTimer == true)
                                            {
                                                inBatLTimer = false;
                                                OSShutdownBatteryLowTimer.Enabled = false;
                                                UPSShutdownSingleTimer.Enabled = false;
                                                OSShutdownSetting = AllSettingData[6].Split(',');
                                                UPSShutdownSetting = AllSettingData[56].Split(',');
                                                // As for power recovery, the UPS side is closed only
                                                // when its timer has marked itself running.
                                                if (UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl && inUPSSingleTimer == true)
                                                {
                                                    UPSShutdownClose("1", true);
                                                }
                                                if (OSShutdownSetting[3] == "T" || UPSShutdownSetting[0] == "T")
                                                {
                                                    Socket.ServerSendCommand("ShutdownBatL Stop");
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                        }

                                        // Capacity recovery is not tied to a flag change. While
                                        // the capacity timer runs and countCap() now returns
                                        // false, onCap is cleared, the capacity timers and the UPS
                                        // single timer stop, and "ShutdownBatCL Stop" is sent if
                                        // either option is on.
                                        if (AllSettingData[44] == "True" && inSingleCapCountTimer == true && countCap() == false)
                                        {
                                            //Cap Normal && Cap Low Timer On
                                            onCap = false;
                                            inSingleCapCountTimer = false;
                                            SingleBatteryCapLowCountTimer.Enabled = false;

                                            OSShutdownBatteryCapLowTimer.Enabled = false;
                                            UPSShutdownSingleTimer.Enabled = false;
                                            OSShutBatLowCap = AllSettingData[59].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl && inUPSSingleTimer == true)
                                            {
                                                UPSShutdownClose("1", true);
                                            }
                                            if (OSShutBatLowCap[1] == "T" || UPSShutdownSetting[0] == "T")
                                            {
                                                Socket.ServerSendCommand("ShutdownBatCL Stop");
                                                Thread.Sleep(1000);
                                            }
                                        }

                                        // A power failure as a change (index 0 from '0' to '1'):
                                        // alerts first, then event 1, then the same arming as for
                                        // the first reply, with inPFTimer leaving any running
                                        // countdown alone.
                                        if (EventString1[0] == 0x30 && EventString2[0] == 0x31)
                                        {/// Event 1==0, Event 2==1
                                            MailOption = AllSettingData[16].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            SMSOption = AllSettingData[32].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            // Here the event is booked after the alerts; on the
                                            // first reply it is booked before them.
                                            MachineData0.AddEventToBank(MachineName, 1);
                                            if (EventTrig == 0) EventTrig = 10;

                                            ShutdownTime = "";
                                            OSShutdownSetting = AllSettingData[6].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (OSShutdownSetting[1] == "T" && acpiSwitch == false && inPFTimer == false)
                                            {
                                                checkValue = OSShutdownSetting[2];

                                                if (checkValue != "0")
                                                {
                                                    NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                                    OSShutdownPowerFailueTimer.Interval = NumTime;
                                                    ShutdownTime = "ShutdownPF:" + checkValue;
                                                    OSShutdownPowerFailueTimer.Enabled = true;
                                                    // downcount again starts one below the minutes: "10"
                                                    // gives an interval of 600000 ms and a downcount of
                                                    // 9.
                                                    downcount = System.Convert.ToInt16(checkValue) - 1;
                                                }
                                                if (ShutdownTime != "")
                                                {
                                                    Socket.ServerSendCommand(ShutdownTime);
                                                    inPFTimer = true;
                                                    ShutdownTime = "";
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            if (OSShutdownSetting[1] == "T" && UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl == true)
                                            {
                                                UPSSingleMinute = UPSShutdownSetting[1];
                                                UPSShutdownSingleTimer.Interval = 100;
                                                UPSShutdownSingleTimer.Enabled = true;
                                                inUPSSingleTimer = false;
                                            }
                                        }
                                        // Battery low as a change: EventBatteryLow is set, the
                                        // alerts go out, event 2 is booked and the battery-low
                                        // countdown is armed, where a zero delay again means a
                                        // one-second timer.
                                        if (EventString1[1] == 0x30 && EventString2[1] == 0x31) //BatLow
                                        {/// Battery Low 

                                            EventBatteryLow = true;

                                            MailOption = AllSettingData[17].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            SMSOption = AllSettingData[33].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 2);
                                            if (EventTrig == 0) EventTrig = 10;

                                            ShutdownTime = "";
                                            OSShutdownSetting = AllSettingData[6].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (OSShutdownSetting[3] == "T" && acpiSwitch == false && inBatLTimer == false)
                                            {
                                                checkValue = OSShutdownSetting[4];

                                                if (checkValue != "0")
                                                {
                                                    NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                                    OSShutdownBatteryLowTimer.Interval = NumTime;
                                                    ShutdownTime = "ShutdownBatL:" + checkValue;

                                                    OSShutdownBatteryLowTimer.Enabled = true;
                                                }
                                                else if (checkValue == "0")
                                                {
                                                    OSShutdownBatteryLowTimer.Interval = 1000;
                                                    ShutdownTime = "ShutdownBatL:0";
                                                    OSShutdownBatteryLowTimer.Enabled = true;
                                                }
                                                if (ShutdownTime != "")
                                                {
                                                    Socket.ServerSendCommand(ShutdownTime);
                                                    inBatLTimer = true;
                                                    ShutdownTime = "";
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            // Both power failure and battery low can arm the UPS
                                            // single timer on the same tick; the later block
                                            // leaves its own UPSSingleMinute value.
                                            if (OSShutdownSetting[3] == "T" && UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl == true)
                                            {
                                                UPSSingleMinute = UPSShutdownSetting[1];
                                                UPSShutdownSingleTimer.Interval = 100;
                                                UPSShutdownSingleTimer.Enabled = true;
                                                inUPSSingleTimer = false;
                                            }
                                        }
                                        // On each later reply too, the capacity timer starts
                                        // whenever countCap() returns true and it is not yet
                                        // marked running.
                                        if (inSingleCapCountTimer == false && countCap() == true)
                                        {
                                            OSShutBatLowCap = AllSettingData[59].Split(',');
                                            if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                            {
                                                //Cap Low Timer On
                                                if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                                {
                                                    SingleBatteryCapLowCountTimer.Enabled = true;
                                                    SingleBatteryCapLowCountTimer.Interval = 100;
                                                }
                                            }
                                        }
                                        // Index 3 from '0' to '1' sends alerts from slots 21 and
                                        // 37 and books event 4. Its return to '0' sends nothing.
                                        if (EventString1[3] == 0x30 && EventString2[3] == 0x31) //Replace Battery
                                        {/// Event 4
                                            MailOption = AllSettingData[21].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            SMSOption = AllSettingData[37].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 4);
                                            if (EventTrig == 0) EventTrig = 10;
                                        }
                                        // Index 5 from '0' to '1' sends alerts from slots 22 and
                                        // 38 and books event 6. Its return to '0' sends nothing.
                                        if (EventString1[5] == 0x30 && EventString2[5] == 0x31) //Overload
                                        {/// Event 6
                                            MailOption = AllSettingData[22].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                            }
                                            SMSOption = AllSettingData[38].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 6);
                                            if (EventTrig == 0) EventTrig = 10;
                                        }
                                        // The new flags become the stored state only here. If
                                        // anything above throws, this copy is skipped, so the same
                                        // change is seen again on the next good reply.
                                        EventString2.CopyTo(EventString1, 0);
                                    }
                                    ConnectStatus[MachineIndex - 1] = true;
                                    stage = StageName.SendByte;
                                }
                                else if ((ReceiveData.Length == 39 || ReceiveData.Length == 47) && ReceiveData[0] == 0x23 &&
                                    ReceiveData[27] == 0x20 && ReceiveData[38] == 0x0D)
                                {
                                    for (int i = 0; i < 39; i++)
                                    {
                                        if (ReceiveData[i] == 0x00) ReceiveData[i] = 0x20;
                                        IData[i] = ReceiveData[i];
                                    }

                                    String2 = System.Text.Encoding.ASCII.GetString(IData);
                                    Hub.getI(String2);
                                    if (MachineIndex == 1)
                                    {
                                        MachineData0.ReceiveToInformation(String2, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M1" + ",IData," + String2;
                                    }
                                    else if (MachineIndex == 2)
                                    {
                                        MachineData1.ReceiveToInformation(String2, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M2" + ",IData," + String2;
                                    }
                                    else if (MachineIndex == 3)
                                    {
                                        MachineData2.ReceiveToInformation(String2, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M3" + ",IData," + String2;
                                    }
                                    else if (MachineIndex == 4)
                                    {
                                        MachineData3.ReceiveToInformation(String2, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M4" + ",IData," + String2;
                                    }
                                    stage = StageName.SendByte;
                                }
                                else if ((ReceiveData.Length == 22 || ReceiveData.Length == 47) && ReceiveData[0] == 0x23 &&
                                    ReceiveData[6] == 0x20 && ReceiveData[21] == 0x0d)
                                {
                                    // An F reply is accepted at 22 or 47 bytes; the 22 bytes up to
                                    // the carriage return at index 21 are used. FtoMultiLan
                                    // rewrites the text before Hub and the machine store get it.
                                    for (int i = 0; i < 22; i++)
                                    {
                                        FData[i] = ReceiveData[i];
                                    }
                                    String3 = FtoMultiLan(System.Text.Encoding.ASCII.GetString(FData));
                                    Hub.getF(String3);
                                    if (MachineIndex == 1)
                                    {
                                        MachineData0.ReceiveToRoating(String3, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M1" + ",FData," + String3;
                                    }
                                    else if (MachineIndex == 2)
                                    {
                                        MachineData1.ReceiveToRoating(String3, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M2" + ",FData," + String3;
                                    }
                                    else if (MachineIndex == 3)
                                    {
                                        MachineData2.ReceiveToRoating(String3, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M3" + ",FData," + String3;
                                    }
                                    else if (MachineIndex == 4)
                                    {
                                        MachineData3.ReceiveToRoating(String3, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M4" + ",FData," + String3;
                                    }

                                    stage = StageName.SendByte;
                                }
                                else // data format not match
                                {
                                    // A reply that matches no frame counts as a miss. When
                                    // ErrorCount passes 2, the machine is marked disconnected and
                                    // stage goes back to TestCon. Until then, States1 steps back
                                    // by one, not below 1, and the command is sent again. Good
                                    // replies do not reset ErrorCount, so scattered misses add up.
                                    if (ConnectStatus[MachineIndex - 1] == true)
                                    {
                                        ErrorCount++;
                                        if (ErrorCount > 2)
                                        {
                                            ErrorCount = 0;
                                            ConnectStatus[MachineIndex - 1] = false;
                                            stage = StageName.TestCon;
                                            // break leaves the switch at once, so neither the
                                            // NetString sends nor the bank write below run on this
                                            // tick.
                                            break;
                                        }
                                        else
                                        {
                                            // With States1 at 1, the step back leaves it at 1.
                                            // From 3 it goes to 2.
                                            States1--;
                                            if (States1 < 1)
                                            {
                                                States1 = 1;
                                            }

                                            stage = StageName.SendByte;
                                        }
                                    }
                                    else
                                    {
                                        ErrorCount++;
                                        if (ErrorCount > 2)
                                        {
                                            ErrorCount = 0;
                                            NetString = "M1" + ",Machine not connect";
                                            ConnectStatus[MachineIndex - 1] = false;
                                            stage = StageName.TestCon;
                                            break;
                                        }
                                        else
                                        {
                                            States1--;
                                            if (States1 < 1)
                                            {
                                                States1 = 1;
                                            }

                                            stage = StageName.SendByte;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                String NowCommand = "";

                                if (States1 == 1)
                                    NowCommand = "Q1";
                                else if (States1 == 2)
                                    NowCommand = "Q2";
                                else if (States1 == 3)
                                    NowCommand = "I";
                                else if (States1 == 4)
                                    NowCommand = "F";

                                // The Q1 shape is tested first, whatever States1 holds, so a Q1
                                // reply is always handled as Q1.
                                if (ReceiveData.Length == 47 && ReceiveData[0] == 0x28 &&
                                        ReceiveData[6] == 0x20 && ReceiveData[46] == 0x0D)
                                {
                                    ConnectStatus[MachineIndex - 1] = true;
                                    // NowData1 and NowData2 are fresh eight-byte buffers. NowData1
                                    // takes the machine's stored flags and NowData2 the new ones,
                                    // compared as in the single-unit branch.
                                    NowData1 = new byte[8];
                                    NowData2 = new byte[8];
                                    NowMachineName = "";
                                    // The loop stops one byte short, so the carriage return at
                                    // index 46 is not copied and TestData[46] stays zero.
                                    for (int i = 0; i < ReceiveData.Length - 1; i++)
                                    {
                                        TestData[i] = ReceiveData[i];
                                    }
                                    for (int i = 0; i < 8; i++)
                                    {
                                        CompareData[i] = TestData[38 + i];
                                    }

                                    // ti takes MachineIndex once, and every per-machine choice
                                    // below uses it, including which of the four stored flag
                                    // arrays is read and written.
                                    ti = MachineIndex;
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
                                    String4 = System.Text.Encoding.ASCII.GetString(TestData);
                                    // Here the noise check also gets the machine number, and Hub
                                    // is not called.
                                    String1 = Q1MultiNoiseCheck(String4, ti);

                                    if (ti == 1)
                                    {
                                        MachineData0.ReceiveToData(String1, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M1" + ",Q1Data," + String1;
                                        // NowMachineName is column 0 of the machine's ConfigData
                                        // row. On this path it is put in front of every alert
                                        // text.
                                        NowMachineName = ConfigData[0, 0];
                                    }
                                    else if (ti == 2)
                                    {
                                        MachineData1.ReceiveToData(String1, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M2" + ",Q1Data," + String1;
                                        NowMachineName = ConfigData[1, 0];
                                    }
                                    else if (ti == 3)
                                    {
                                        MachineData2.ReceiveToData(String1, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M3" + ",Q1Data," + String1;
                                        NowMachineName = ConfigData[2, 0];
                                    }
                                    else if (ti == 4)
                                    {
                                        MachineData3.ReceiveToData(String1, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M4" + ",Q1Data," + String1;
                                        NowMachineName = ConfigData[3, 0];
                                    }

                                    // The same mail and SMS settings as in the single-unit branch
                                    // are split here; they are shared by all machines.
                                    FromMail = AllSettingData[8].Split(',');
                                    MailServer = AllSettingData[9].Split(',');
                                    ToMail = AllSettingData[10].Split(',');
                                    SMSGateway = AllSettingData[24].Split(',');
                                    SMSAccount = AllSettingData[25].Split(',');
                                    PhoneNum = AllSettingData[26];
                                    //Event - OverLoad Start
                                    noiseCheckData = System.Convert.ToInt16(String1.Substring(19, 3));
                                    // EventOverLoad is one field for all machines. While one
                                    // machine reads above 105, another machine crossing 105 sends
                                    // no new alert, and any machine reading 105 or less clears the
                                    // latch.
                                    if (noiseCheckData > 105)
                                    {
                                        if (EventOverLoad == false)
                                        {
                                            EventOverLoad = true;

                                            MailOption = AllSettingData[20].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                // The mail text is the machine name, a space, then
                                                // the option text: name "Rack2" and text "Overload"
                                                // give "Rack2 Overload".
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[36].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                // The name and the option text are joined with an
                                                // underscore, and only the option text has its
                                                // spaces replaced; spaces inside NowMachineName are
                                                // kept.
                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            // Overload is booked after its alerts here, and again
                                            // into MachineData0.
                                            MachineData0.AddEventToBank(MachineName, 8);
                                            if (EventTrig == 0) EventTrig = 10;
                                        }
                                    }
                                    else //clear State
                                    {
                                        if (EventOverLoad == true)
                                        {
                                            EventOverLoad = false;
                                        }
                                    }
                                    //Event - OverLoad Stop

                                    //check new Event start
                                    if ((ti == 1 && MultiEventString11[0] == 0x0) || (ti == 2 && MultiEventString21[0] == 0x0)
                                        || (ti == 3 && MultiEventString31[0] == 0x0) || (ti == 4 && MultiEventString41[0] == 0x0))
                                    {
                                        // A zero first byte in this machine's array means nothing
                                        // from it has been stored yet. The new flags are stored in
                                        // the array and copied to NowData1, which the first-reply
                                        // checks below read.
                                        if (ti == 1)
                                        {
                                            CompareData.CopyTo(MultiEventString11, 0);
                                            MultiEventString11.CopyTo(NowData1, 0);
                                        }
                                        else if (ti == 2)
                                        {
                                            CompareData.CopyTo(MultiEventString21, 0);
                                            MultiEventString21.CopyTo(NowData1, 0);
                                        }
                                        else if (ti == 3)
                                        {
                                            CompareData.CopyTo(MultiEventString31, 0);
                                            MultiEventString31.CopyTo(NowData1, 0);
                                        }
                                        else if (ti == 4)
                                        {
                                            CompareData.CopyTo(MultiEventString41, 0);
                                            MultiEventString41.CopyTo(NowData1, 0);
                                        }
                                        // As in the single-unit branch, indexes 0 to 6 are scanned
                                        // and 2 and 4 are not booked; here EventTrig is raised
                                        // only for booked flags.
                                        for (int i = 0; i < 7; i++)
                                        {
                                            if (NowData1[i] == 0x31 && i != 4 && i != 2)
                                            {
                                                MachineData0.AddEventToBank(MachineName, i + 1);
                                                if (EventTrig == 0) EventTrig = 10;
                                            }
                                        }
                                        //checkCommand
                                        if (NowData1[0] == 0x31) //inPutFault
                                        {/// power off ////
                                            ShutdownTime = "";
                                            // inPFTimer, inBatLTimer and the OS countdown timers
                                            // are single fields for all machines. A countdown
                                            // armed for one machine is not armed again for
                                            // another, and any machine's recovery below can cancel
                                            // it.
                                            OSShutdownSetting = AllSettingData[6].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (OSShutdownSetting[1] == "T" && acpiSwitch == false && inPFTimer == false)
                                            {
                                                checkValue = OSShutdownSetting[2];

                                                if (checkValue != "0")
                                                {
                                                    NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                                    OSShutdownPowerFailueTimer.Interval = NumTime;
                                                    ShutdownTime = "ShutdownPF:" + checkValue;
                                                    OSShutdownPowerFailueTimer.Enabled = true;
                                                    // For "2" minutes, the interval is 120000 ms and
                                                    // downcount is 1.
                                                    downcount = System.Convert.ToInt16(checkValue) - 1;
                                                }

                                                if (ShutdownTime != "")
                                                {
                                                    Socket.ServerSendCommand(ShutdownTime);
                                                    inPFTimer = true;
                                                    ShutdownTime = "";
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            // The multi-machine branch arms UPSShutdownMultiTimer
                                            // instead and records the machine in UPSMultiNum. A
                                            // later arming for another machine overwrites
                                            // UPSMultiNum and UPSMultiMinute.
                                            if (OSShutdownSetting[1] == "T" && UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl == true)
                                            {
                                                UPSMultiMinute = UPSShutdownSetting[1];
                                                UPSMultiNum = ti;
                                                UPSShutdownMultiTimer.Interval = 100;
                                                UPSShutdownMultiTimer.Enabled = true;
                                                // As in the single-unit branch, the running flag
                                                // starts false and the recovery branches test it
                                                // before closing.
                                                inUPSMultiTimer = false;
                                            }
                                            EventPowerOff = true;
                                            MailOption = AllSettingData[16].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[32].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }

                                        }
                                        if (NowData1[1] == 0x31) //BatLow
                                        {/// Battery Low 
                                            // Battery low in this machine's first reply uses the
                                            // shared inBatLTimer guard and fields 3 and 4 of slot
                                            // 6, as above.
                                            ShutdownTime = "";
                                            OSShutdownSetting = AllSettingData[6].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (OSShutdownSetting[3] == "T" && acpiSwitch == false && inBatLTimer == false)
                                            {
                                                checkValue = OSShutdownSetting[4];

                                                if (checkValue != "0")
                                                {
                                                    NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                                    OSShutdownBatteryLowTimer.Interval = NumTime;
                                                    ShutdownTime = "ShutdownBatL:" + checkValue;

                                                    OSShutdownBatteryLowTimer.Enabled = true;
                                                }
                                                else if (checkValue == "0")
                                                {
                                                    // A zero delay arms a one-second timer here as well.
                                                    OSShutdownBatteryLowTimer.Interval = 1000;
                                                    ShutdownTime = "ShutdownBatL:0";
                                                    OSShutdownBatteryLowTimer.Enabled = true;
                                                }
                                                if (ShutdownTime != "")
                                                {
                                                    Socket.ServerSendCommand(ShutdownTime);
                                                    inBatLTimer = true;
                                                    ShutdownTime = "";
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            // As on the single path, the battery-low option (field
                                            // 3 of slot 6) arms the supply shutdown.
                                            if (OSShutdownSetting[3] == "T" && UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl == true)
                                            {
                                                UPSMultiMinute = UPSShutdownSetting[1];
                                                UPSMultiNum = ti;
                                                UPSShutdownMultiTimer.Interval = 100;
                                                UPSShutdownMultiTimer.Enabled = true;
                                                inUPSMultiTimer = false;
                                            }
                                            MailOption = AllSettingData[17].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[33].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                        }

                                        // The multi-machine branch has its own capacity timer and
                                        // guard, MultiBatteryCapLowCountTimer and
                                        // inMultiCapCountTimer. countCap() takes no machine
                                        // argument.
                                        if (inMultiCapCountTimer == false && countCap() == true)
                                        {
                                            OSShutBatLowCap = AllSettingData[59].Split(',');
                                            if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                            {
                                                //Cap Low Timer On
                                                if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                                {
                                                    MultiBatteryCapLowCountTimer.Enabled = true;
                                                    MultiBatteryCapLowCountTimer.Interval = 100;
                                                }
                                            }
                                        }
                                        // Index 3 in the first reply sends the slot 21 and 37
                                        // alerts with the machine name; the loop above has already
                                        // booked event 4.
                                        if (NowData1[3] == 0x31)
                                        {/// Event 4
                                            MailOption = AllSettingData[21].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[37].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                        }
                                        // Index 5 sends the slot 22 and 38 alerts with the name;
                                        // the loop above has already booked event 6.
                                        if (NowData1[5] == 0x31)
                                        {/// Event 6
                                            MailOption = AllSettingData[22].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[38].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For later replies, NowData1 takes this machine's stored
                                        // flags and NowData2 the new ones. MachineName is set
                                        // here, and NowMachineName was already set from
                                        // ConfigData.
                                        if (ti == 1)
                                        {
                                            MultiEventString11.CopyTo(NowData1, 0);
                                            CompareData.CopyTo(NowData2, 0);
                                            MachineName = "Machine1";

                                        }
                                        else if (ti == 2)
                                        {
                                            MultiEventString21.CopyTo(NowData1, 0);
                                            CompareData.CopyTo(NowData2, 0);
                                            MachineName = "Machine2";

                                        }
                                        else if (ti == 3)
                                        {
                                            MultiEventString31.CopyTo(NowData1, 0);
                                            CompareData.CopyTo(NowData2, 0);
                                            MachineName = "Machine3";
                                        }
                                        else if (ti == 4)
                                        {
                                            MultiEventString41.CopyTo(NowData1, 0);
                                            CompareData.CopyTo(NowData2, 0);
                                            MachineName = "Machine4";
                                        }

                                        // Power recovery on this machine stops the shared
                                        // power-failure countdown, even if another machine armed
                                        // it.
                                        if (NowData1[0] == 0x31 && NowData2[0] == 0x30) //power recover
                                        {
                                            // The cancel rule is the same as in the single-unit
                                            // branch: AllSettingData[44] is "True" and either
                                            // inPFTimer is set or slot 61 is "T". Slot 61 is
                                            // rewritten to "F" and saved before the timers stop.
                                            if (AllSettingData[44] == "True" && (inPFTimer == true || AllSettingData[61] == "T"))
                                            {
                                                PrePath = SearchPath();
                                                AllSettingData[61] = "F";
                                                cmpath = PrePath + "\\config.co";
                                                File.WriteAllLines(@cmpath, AllSettingData);

                                                inPFTimer = false;
                                                OSShutdownPowerFailueTimer.Enabled = false;
                                                UPSShutdownMultiTimer.Enabled = false;
                                                OSShutdownSetting = AllSettingData[6].Split(',');
                                                UPSShutdownSetting = AllSettingData[56].Split(',');
                                                if (UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl && inUPSMultiTimer == true)
                                                {
                                                    // The machine number goes to UPSShutdownClose as
                                                    // text, "2" for the second machine, with false for
                                                    // multi-machine mode.
                                                    UPSShutdownClose(ti.ToString(), false);
                                                }
                                                if (OSShutdownSetting[1] == "T" || UPSShutdownSetting[0] == "T")
                                                {
                                                    Socket.ServerSendCommand("ShutdownPF Stop");
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            // The recovery alerts and event 9 follow every 1-to-0
                                            // change of index 0, whether or not a cancel took
                                            // place.
                                            MailOption = AllSettingData[18].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[34].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 9);
                                            if (EventTrig == 0) EventTrig = 10;
                                        }
                                        // Battery recovery of this machine: its flag 1 going
                                        // from '1' to '0'.
                                        if (NowData1[1] == 0x31 && NowData2[1] == 0x30) //battery normal
                                        {
                                            // Battery recovery cancels only a countdown this
                                            // program armed, and it stops the multi UPS timer as
                                            // well.
                                            if (AllSettingData[44] == "True" && inBatLTimer == true)
                                            {
                                                inBatLTimer = false;
                                                OSShutdownBatteryLowTimer.Enabled = false;
                                                UPSShutdownMultiTimer.Enabled = false;
                                                OSShutdownSetting = AllSettingData[6].Split(',');
                                                UPSShutdownSetting = AllSettingData[56].Split(',');
                                                if (UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl && inUPSMultiTimer == true)
                                                {
                                                    UPSShutdownClose(ti.ToString(), false);
                                                }
                                                if (OSShutdownSetting[3] == "T" || UPSShutdownSetting[0] == "T")
                                                {
                                                    Socket.ServerSendCommand("ShutdownBatL Stop");
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                        }

                                        // Capacity recovery in multi-machine mode, tied to no
                                        // flag: the multi capacity timer is running and countCap()
                                        // now returns false.
                                        if (AllSettingData[44] == "True" && inMultiCapCountTimer == true && countCap() == false)
                                        {
                                            //Cap Normal && Cap Low Timer On
                                            onCap = false;
                                            inMultiCapCountTimer = false;
                                            MultiBatteryCapLowCountTimer.Enabled = false;

                                            OSShutdownBatteryCapLowTimer.Enabled = false;
                                            UPSShutdownMultiTimer.Enabled = false;
                                            OSShutBatLowCap = AllSettingData[59].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl && inUPSMultiTimer == true)
                                            {
                                                UPSShutdownClose(ti.ToString(), false);
                                            }
                                            if (OSShutBatLowCap[1] == "T" || UPSShutdownSetting[0] == "T")
                                            {
                                                Socket.ServerSendCommand("ShutdownBatCL Stop");
                                                Thread.Sleep(1000);
                                            }
                                        }

                                        // A power-failure change on this machine: alerts with its
                                        // name, event 1, then the shared countdown unless one is
                                        // already running, and the multi UPS timer for this
                                        // machine.
                                        if (NowData1[0] == 0x30 && NowData2[0] == 0x31)
                                        {/// Event 1==0, Event 2==1
                                            MailOption = AllSettingData[16].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[32].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 1);
                                            if (EventTrig == 0) EventTrig = 10;

                                            ShutdownTime = "";
                                            OSShutdownSetting = AllSettingData[6].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (OSShutdownSetting[1] == "T" && acpiSwitch == false && inPFTimer == false)
                                            {
                                                checkValue = OSShutdownSetting[2];

                                                if (checkValue != "0")
                                                {
                                                    NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                                    OSShutdownPowerFailueTimer.Interval = NumTime;
                                                    ShutdownTime = "ShutdownPF:" + checkValue;
                                                    OSShutdownPowerFailueTimer.Enabled = true;
                                                    // downcount is set for the power-failure countdown
                                                    // only; battery low keeps no downcount.
                                                    downcount = System.Convert.ToInt16(checkValue) - 1;
                                                }
                                                if (ShutdownTime != "")
                                                {
                                                    Socket.ServerSendCommand(ShutdownTime);
                                                    inPFTimer = true;
                                                    ShutdownTime = "";
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            if (OSShutdownSetting[1] == "T" && UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl == true)
                                            {
                                                UPSMultiMinute = UPSShutdownSetting[1];
                                                UPSMultiNum = ti;
                                                UPSShutdownMultiTimer.Interval = 100;
                                                UPSShutdownMultiTimer.Enabled = true;
                                                inUPSMultiTimer = false;
                                            }
                                        }
                                        // A battery-low change on this machine: EventBatteryLow is
                                        // set, the alerts go out, event 2 is booked and the shared
                                        // battery-low countdown is armed unless it is already
                                        // running.
                                        if (NowData1[1] == 0x30 && NowData2[1] == 0x31) //Battery Low
                                        {

                                            EventBatteryLow = true;

                                            MailOption = AllSettingData[17].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[33].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 2);
                                            if (EventTrig == 0) EventTrig = 10;

                                            ShutdownTime = "";
                                            OSShutdownSetting = AllSettingData[6].Split(',');
                                            UPSShutdownSetting = AllSettingData[56].Split(',');
                                            if (OSShutdownSetting[3] == "T" && acpiSwitch == false && inBatLTimer == false)
                                            {
                                                checkValue = OSShutdownSetting[4];

                                                if (checkValue != "0")
                                                {
                                                    NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                                    OSShutdownBatteryLowTimer.Interval = NumTime;
                                                    ShutdownTime = "ShutdownBatL:" + checkValue;

                                                    OSShutdownBatteryLowTimer.Enabled = true;
                                                }
                                                else if (checkValue == "0")
                                                {
                                                    OSShutdownBatteryLowTimer.Interval = 1000;
                                                    ShutdownTime = "ShutdownBatL:0";
                                                    OSShutdownBatteryLowTimer.Enabled = true;
                                                }
                                                if (ShutdownTime != "")
                                                {
                                                    Socket.ServerSendCommand(ShutdownTime);
                                                    inBatLTimer = true;
                                                    ShutdownTime = "";
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            if (OSShutdownSetting[3] == "T" && UPSShutdownSetting[0] == "T" && acpiSwitch == false && UPSControl == true)
                                            {
                                                UPSMultiMinute = UPSShutdownSetting[1];
                                                UPSMultiNum = ti;
                                                UPSShutdownMultiTimer.Interval = 100;
                                                UPSShutdownMultiTimer.Enabled = true;
                                                inUPSMultiTimer = false;
                                            }

                                        }
                                        // The capacity check runs on every later Q1 reply too,
                                        // independent of the flags.
                                        if (inMultiCapCountTimer == false && countCap() == true)
                                        {
                                            OSShutBatLowCap = AllSettingData[59].Split(',');
                                            if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                            {
                                                //Cap Low Timer On
                                                if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                                {
                                                    MultiBatteryCapLowCountTimer.Enabled = true;
                                                    MultiBatteryCapLowCountTimer.Interval = 100;
                                                }
                                            }
                                        }
                                        // Index 3 from '0' to '1' on this machine: alerts from
                                        // slots 21 and 37, event 4.
                                        if (NowData1[3] == 0x30 && NowData2[3] == 0x31) //Replace Battery
                                        {/// Event 4
                                            MailOption = AllSettingData[21].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[37].Split(',');
                                            if (SMSOption[0] == "True")
                                            {
                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 4);
                                            if (EventTrig == 0) EventTrig = 10;

                                        }
                                        // Index 5 from '0' to '1' on this machine: alerts from
                                        // slots 22 and 38, event 6.
                                        if (NowData1[5] == 0x30 && NowData2[5] == 0x31) //Overload
                                        {/// Event 6
                                            MailOption = AllSettingData[22].Split(',');
                                            if (MailOption[0] == "True")
                                            {
                                                //Send Email
                                                email = NowMachineName + " " + MailOption[1];
                                                SendMail(FromMail, MailServer, ToMail, email);
                                            }
                                            SMSOption = AllSettingData[38].Split(',');
                                            if (SMSOption[0] == "True")
                                            {

                                                smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                                if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                                {
                                                    //Send Sms Clickatell
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                                }
                                                else
                                                {
                                                    SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                                }
                                            }
                                            MachineData0.AddEventToBank(MachineName, 6);
                                            if (EventTrig == 0) EventTrig = 10;
                                        }
                                        // The new flags become this machine's stored state. The
                                        // other three arrays are untouched, so each machine's
                                        // changes are tracked separately.
                                        if (ti == 1)
                                        {
                                            NowData2.CopyTo(MultiEventString11, 0);
                                        }
                                        else if (ti == 2)
                                        {
                                            NowData2.CopyTo(MultiEventString21, 0);
                                        }
                                        else if (ti == 3)
                                        {
                                            NowData2.CopyTo(MultiEventString31, 0);
                                        }
                                        else if (ti == 4)
                                        {
                                            NowData2.CopyTo(MultiEventString41, 0);
                                        }
                                    }
                                    // TmpCount counts Q1 replies. When it reaches 3, it drops to 1
                                    // and States1 becomes 2, and the increment then makes it 2.
                                    // After the first switch, it runs 2, 3, then back with a
                                    // switch, so every second Q1 reply sets States1 to 2.
                                    if (TmpCount == 3)
                                    {
                                        TmpCount = 1;
                                        States1 = 2;
                                    }
                                    TmpCount++;
                                    // A Q1 reply always leads back to SendByte, whatever States1
                                    // now holds.
                                    stage = StageName.SendByte;
                                }
                                #region Q2
                                else if (NowCommand == "Q2")
                                {
                                    // A Q2 reply is looked for only when States1 is 2 and the
                                    // reply is not a Q1 frame. It must be 10 bytes, with '(' first
                                    // and a carriage return last. The first nine bytes go into the
                                    // ten-byte StrRec, whose last byte stays zero, and any other
                                    // reply yields " No Data ".
                                    ti = MachineIndex;
                                    String NewString = "";
                                    String NewString2 = "";
                                    byte[] StrRec = new byte[10];

                                    if (ti == 1)
                                        NewString = "M1,Q2Data,";
                                    else if (ti == 2)
                                        NewString = "M2,Q2Data,";
                                    else if (ti == 3)
                                        NewString = "M3,Q2Data,";
                                    else if (ti == 4)
                                        NewString = "M4,Q2Data,";
                                    if (ReceiveData.Length == 10 && ReceiveData[0] == 0x28 &&
                                            ReceiveData[9] == 0x0D)
                                    {
                                        for (int i = 0; i < ReceiveData.Length - 1; i++)
                                        {
                                            StrRec[i] = ReceiveData[i];
                                        }
                                        NewString2 = System.Text.Encoding.ASCII.GetString(StrRec);

                                    }
                                    else
                                    {
                                        NewString2 = " No Data ";
                                    }
                                    // NetString gets the Q2 text even when no data came, and
                                    // States1 moves to 3 either way, so a missing Q2 reply never
                                    // stalls the round.
                                    NetString = NewString + NewString2;
                                    States1 = 3;
                                    stage = StageName.SendByte;
                                }
                                #endregion
                                #region I
                                else if (ReceiveData.Length == 39 && ReceiveData[0] == 0x23 &&
                                            ReceiveData[27] == 0x20 && ReceiveData[38] == 0x0D)
                                {
                                    for (int i = 0; i < ReceiveData.Length - 1; i++)
                                    {
                                        if (ReceiveData[i] == 0x00) ReceiveData[i] = 0x20;
                                        IData[i] = ReceiveData[i];
                                    }

                                    String2 = System.Text.Encoding.ASCII.GetString(IData);
                                    ti = MachineIndex;
                                    if (ti == 1)
                                    {
                                        MachineData0.ReceiveToInformation(String2, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M1" + ",IData," + String2;
                                    }
                                    else if (ti == 2)
                                    {
                                        MachineData1.ReceiveToInformation(String2, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M2" + ",IData," + String2;
                                    }
                                    else if (ti == 3)
                                    {
                                        MachineData2.ReceiveToInformation(String2, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M3" + ",IData," + String2;
                                    }
                                    else if (ti == 4)
                                    {
                                        MachineData3.ReceiveToInformation(String2, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M4" + ",IData," + String2;
                                    }
                                    // States1 at 4 makes the F reply the next one in the round.
                                    States1 = 4;
                                    stage = StageName.SendByte;

                                }
                                #endregion
                                #region F
                                else if (ReceiveData.Length == 22 && ReceiveData[0] == 0x23 &&
                                            ReceiveData[6] == 0x20 && ReceiveData[21] == 0x0d)
                                {
                                    // All 22 bytes are copied, the closing CR included.
                                    for (int i = 0; i < ReceiveData.Length; i++)
                                    {
                                        FData[i] = ReceiveData[i];
                                    }
                                    // The F text goes through FtoMultiLan as in the single-unit
                                    // branch, and no Hub call is made here.
                                    String3 = FtoMultiLan(System.Text.Encoding.ASCII.GetString(FData));
                                    ti = MachineIndex;
                                    if (ti == 1)
                                    {
                                        MachineData0.ReceiveToRoating(String3, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M1" + ",FData," + String3;
                                    }
                                    else if (ti == 2)
                                    {
                                        MachineData1.ReceiveToRoating(String3, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M2" + ",FData," + String3;
                                    }
                                    else if (ti == 3)
                                    {
                                        MachineData2.ReceiveToRoating(String3, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M3" + ",FData," + String3;
                                    }
                                    else if (ti == 4)
                                    {
                                        MachineData3.ReceiveToRoating(String3, ConfigData[MachineIndex - 1, 1]);
                                        NetString = "M4" + ",FData," + String3;
                                    }
                                    // Setting States1 back to 1 starts a new Q1, Q2, I, F round.
                                    // stage is not changed here, so it stays at ReceiveByte.
                                    // ReciveF tells the bank-write block below to call NextMachine
                                    // and clear the flag on its next run.
                                    States1 = 1;
                                    ReciveF = true;
                                }
                                #endregion
                                else // data format not match
                                {
                                    // Misses are counted as in the single-unit branch, but after
                                    // the third one the poll moves on with NextMachine instead of
                                    // going back to TestCon.
                                    if (ConnectStatus[MachineIndex - 1] == true)
                                    {
                                        ErrorCount++;
                                        if (ErrorCount > 2)
                                        {
                                            ErrorCount = 0;
                                            ConnectStatus[MachineIndex - 1] = false;
                                            NextMachine();
                                            break;
                                        }
                                        else
                                        {
                                            States1--;
                                            if (States1 < 1)
                                            {
                                                States1 = 1;
                                            }

                                            stage = StageName.SendByte;
                                        }
                                    }
                                    else
                                    {
                                        ErrorCount++;
                                        if (ErrorCount > 2)
                                        {
                                            ErrorCount = 0;
                                            // The notice names the polled machine; any index other
                                            // than 1 to 3 is reported as M4.
                                            if (MachineIndex == 1)
                                                NetString = "M1" + ",Machine not connect";
                                            else if (MachineIndex == 2)
                                                NetString = "M2" + ",Machine not connect";
                                            else if (MachineIndex == 3)
                                                NetString = "M3" + ",Machine not connect";
                                            else
                                                NetString = "M4" + ",Machine not connect";
                                            ConnectStatus[MachineIndex - 1] = false;
                                            NextMachine();
                                            // As above, break skips the sends and the bank write
                                            // for this tick.
                                            break;
                                        }
                                        else
                                        {
                                            States1--;
                                            if (States1 < 1)
                                            {
                                                States1 = 1;
                                            }

                                            stage = StageName.SendByte;
                                        }
                                    }
                                }
                            }

                            // NetString is a field and is not cleared here, so if this tick set
                            // nothing new, the last text is sent again. It goes to the local
                            // socket when a user connection is confirmed, and to the remote server
                            // when a client is connected.
                            if (Net.SocketServerOneTcpUser.ConnectCorrect == true)
                            {
                                if (NetString != "")
                                {
                                    Socket.ServerSendCommand(NetString);
                                }
                            }
                            if (Net.RemoteServerOneTcpUser.NetClientCon == true)
                            {
                                if (NetString != "")
                                {
                                    NetSocketServer.ServerSendCommand(NetString);
                                }
                            }
                        }
                        // A JBUS reply is not decoded; it hands on to the next frame of the sequence.
                        else if (ConfigData[MachineIndex - 1, 1] == "JBUS" && ReceiveData != null)
                        {
                            stage = StageName.SendByte;
                        }
                        else if (ReceiveData == null)
                        {
                            // A null reply counts as a miss without changing stage, so the next
                            // tick reads again. After the third counted miss, the poll moves to
                            // the next machine; ErrorCount is reset only when the machine was
                            // connected.
                            if (ConnectStatus[MachineIndex - 1] == true)
                            {
                                ErrorCount++;
                                if (ErrorCount > 2)
                                {
                                    ConnectStatus[MachineIndex - 1] = false;
                                    ErrorCount = 0;
                                    NextMachine();
                                    break;
                                }
                            }
                            else
                            {
                                ErrorCount++;
                                if (ErrorCount > 2)
                                {
                                    ConnectStatus[MachineIndex - 1] = false;
                                    NextMachine();
                                    break;
                                }

                            }
                        }

                        // 10000000 ticks are one second. Records are written when data logging is
                        // on and either an event is pending and a second has passed, or
                        // M_AddBaseTime seconds have passed while connected. With M_AddBaseTime at
                        // 60 and no event, that is once a minute.
                        if (((EventTrig > 0 && DateTime.Now.Ticks - LastAddBaseTime > 10000000L)
                            || (DateTime.Now.Ticks - LastAddBaseTime > 10000000 * M_AddBaseTime && ConnOBJ.IsConnect))
                            && datalogonoff == true)
                        {
                            // Each write made during an event uses up one of the ten counts the
                            // event set.
                            if (EventTrig > 0)
                                EventTrig--;
                            // All four machine stores are written together, whichever machine was
                            // polled, and DBDelete follows each write.
                            MachineData0.AddToBank();
                            MachineData1.AddToBank();
                            MachineData2.AddToBank();
                            MachineData3.AddToBank();

                            DBDelete();

                            // A finished multi-machine round (ReciveF) hands over to the next
                            // machine only here. The switch therefore waits for a bank write,
                            // which without a pending event can take up to M_AddBaseTime seconds.
                            if (ReciveF == true)
                            {
                                ReciveF = false;
                                NextMachine();
                            }

                            // The time is taken after the writes, so the next interval counts from
                            // when they ended.
                            LastAddBaseTime = DateTime.Now.Ticks;
                        }
                        break;
                    // ControlCommand and CheckCommand do no work; each takes one tick and passes
                    // on, ending at SendByte.
                    case StageName.ControlCommand:
                        stage = StageName.CheckCommand;
                        break;
                    case StageName.CheckCommand:
                        stage = StageName.SendByte;
                        break;
                }
            }
            #region remote
            else
            {
                // In the remote branch, RS1 is the relayed message, C1 the rebuilt Q1 frame and
                // NewRosting the rebuilt F frame; String2 carries the protocol taken from the
                // message.
                String RS1;
                String C1;
                String NewRosting;

                RS1 = "";
                // CompareData is replaced here, and the branches below assign it again from
                // Encoding.GetBytes, which returns a new array each time.
                CompareData = new byte[8];

                // While the relay client is down, a connect is tried on every tick; the step does
                // not wait for data.
                if (NetSocketClient.ConState == false)
                {
                    NetSocketClient.Connect();
                }
                // remoteClientData is read once into RS1 and is not cleared here, so an unchanged
                // message is handled again on every tick. Flag changes still fire once, because
                // they are compared with the stored flags.
                RS1 = Net.RemoteClient.remoteClientData;
                if (Net.SocketServerOneTcpUser.ConnectCorrect == true)
                {
                    if (Net.RemoteClient.remoteClientData != "")
                    {
                        // The raw message is passed to the local socket unchanged whenever it is
                        // not empty.
                        Socket.ServerSendCommand(RS1);
                    }
                }

                // A Q1 message is 57 characters: a ten-character prefix in the layout of
                // NetString, such as "M1,Q1Data,", then the Q1 text starting with '(' at index 10.
                // C1 takes 46 characters from there and adds a carriage return, rebuilding the
                // 47-character frame, so the local offsets (value at 19, flags at 38) apply
                // unchanged.
                if (RS1 != "" && RS1.Length == 57 && RS1.Substring(10, 1) == "(")
                {
                    //Q1 send to machine
                    C1 = RS1.Substring(10, 46) + "\r";
                    // Characters 3 and 4 of the prefix hold the protocol, "Q1" for "M1,Q1Data,";
                    // it is passed to ReceiveToData at the end.
                    String2 = RS1.Substring(3, 2);
                    if (singleUnit == true)
                    {

                        // With one unit, only messages prefixed M1 feed the event checks. The
                        // reading itself is still stored below for any prefix from M1 to M4.
                        if (RS1.Substring(0, 2) == "M1")
                        {

                            // The eight flag characters at 38 to 45 of the rebuilt frame, as on
                            // the local path.
                            CompareData = System.Text.Encoding.ASCII.GetBytes(C1.Substring(38, 8));


                            FromMail = AllSettingData[8].Split(',');
                            MailServer = AllSettingData[9].Split(',');
                            ToMail = AllSettingData[10].Split(',');
                            SMSGateway = AllSettingData[24].Split(',');
                            SMSAccount = AllSettingData[25].Split(',');
                            PhoneNum = AllSettingData[26];
                            //OverLoadValue
                            noiseCheckData = System.Convert.ToInt16(C1.Substring(19, 3));
                            // As on the local path, the overload event is booked and alerts are
                            // sent once; EventOverLoad blocks repeats until a reading of 105 or
                            // below clears it.
                            if (noiseCheckData > 105)
                            {
                                if (EventOverLoad == false)
                                {
                                    EventOverLoad = true;
                                    MachineName = "Machine1";
                                    MachineData0.AddEventToBank(MachineName, 8);
                                    if (EventTrig == 0) EventTrig = 10;
                                    MailOption = AllSettingData[20].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[36].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (EventOverLoad == true)
                                {
                                    EventOverLoad = false;
                                }
                            }
                            //check new Event start
                            if (EventString1[0] == 0x0)
                            {
                                // The first stored message is handled as on the local path, except
                                // that EventTrig is raised only for booked flags. The shutdown
                                // checks below arm only the OS countdowns and never a UPS shutdown
                                // timer.
                                CompareData.CopyTo(EventString1, 0);
                                for (int i = 0; i < 7; i++)
                                {
                                    if (EventString1[i] == 0x31)
                                    {
                                        MachineName = "Machine1";

                                        //event3 skip!
                                        if (i != 4 && i != 2)
                                        {
                                            MachineData0.AddEventToBank(MachineName, i + 1);
                                            if (EventTrig == 0) EventTrig = 10;
                                        }
                                    }
                                }
                                //checkCommand
                                double intValue_checkTrue4 = System.Convert.ToDouble(C1.Substring(13, 5));
                                if (EventString1[0] == 0x31) //inPutFault
                                {/// power off ////
                                    ShutdownTime = "";
                                    OSShutdownSetting = AllSettingData[6].Split(',');
                                    // Only slot 6 is read here; slot 56 is not consulted in the
                                    // remote single-unit blocks.
                                    if (OSShutdownSetting[1] == "T" && acpiSwitch == false && inPFTimer == false)
                                    {
                                        checkValue = OSShutdownSetting[2];

                                        if (checkValue != "0")
                                        {
                                            // As locally, "5" becomes 300000 ms and a downcount of
                                            // 4, and a "0" setting arms nothing and sends no
                                            // message.
                                            NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                            OSShutdownPowerFailueTimer.Interval = NumTime;
                                            ShutdownTime = "ShutdownPF:" + checkValue;
                                            OSShutdownPowerFailueTimer.Enabled = true;
                                            downcount = System.Convert.ToInt16(checkValue) - 1;
                                        }

                                        if (ShutdownTime != "")
                                        {
                                            Socket.ServerSendCommand(ShutdownTime);
                                            inPFTimer = true;
                                            ShutdownTime = "";
                                            Thread.Sleep(1000);
                                        }
                                    }
                                    // EventPowerOff is set when the first stored relayed message
                                    // shows power failure, as on the local path.
                                    EventPowerOff = true;
                                    MailOption = AllSettingData[16].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[32].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                }
                                // Battery low in the first relayed message arms the battery-low
                                // countdown, where a zero delay means a one-second timer, and
                                // sends the slot 17 and 33 alerts.
                                if (EventString1[1] == 0x31) //BatLow
                                {/// Battery Low 
                                    ShutdownTime = "";
                                    OSShutdownSetting = AllSettingData[6].Split(',');
                                    if (OSShutdownSetting[3] == "T" && acpiSwitch == false && inBatLTimer == false)
                                    {
                                        checkValue = OSShutdownSetting[4];

                                        if (checkValue != "0")
                                        {
                                            NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                            OSShutdownBatteryLowTimer.Interval = NumTime;
                                            ShutdownTime = "ShutdownBatL:" + checkValue;

                                            OSShutdownBatteryLowTimer.Enabled = true;
                                        }
                                        else if (checkValue == "0")
                                        {
                                            OSShutdownBatteryLowTimer.Interval = 1000;
                                            ShutdownTime = "ShutdownBatL:0";
                                            OSShutdownBatteryLowTimer.Enabled = true;
                                        }
                                        if (ShutdownTime != "")
                                        {
                                            Socket.ServerSendCommand(ShutdownTime);
                                            inBatLTimer = true;
                                            ShutdownTime = "";
                                            Thread.Sleep(1000);
                                        }
                                    }
                                    MailOption = AllSettingData[17].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[33].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                }
                                // The capacity check here uses the single-unit timer and guard, as
                                // on the local single-unit path.
                                if (inSingleCapCountTimer == false && countCap() == true)
                                {
                                    OSShutBatLowCap = AllSettingData[59].Split(',');
                                    if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                    {
                                        //Cap Low Timer On
                                        if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                        {
                                            SingleBatteryCapLowCountTimer.Enabled = true;
                                            SingleBatteryCapLowCountTimer.Interval = 100;
                                        }
                                    }
                                }
                                // Index 3 in the first message sends the slot 21 and 37 alerts.
                                if (EventString1[3] == 0x31)
                                {/// Event 4
                                    MailOption = AllSettingData[21].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[37].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }

                                }
                                // Index 5 in the first message sends the slot 22 and 38 alerts.
                                if (EventString1[5] == 0x31)
                                {/// Event 6
                                    MailOption = AllSettingData[22].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[38].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                }
                            }
                            else /// Event1 != 0
                            {
                                // Later messages are compared as on the local path, and
                                // MachineName is always Machine1 here, since only M1 messages
                                // reach this block.
                                CompareData.CopyTo(EventString2, 0);

                                MachineName = "Machine1";

                                if (EventString1[0] == 0x31 && EventString2[0] == 0x30) //power recover
                                {
                                    // The cancel rule matches the local one, but the stop message
                                    // is sent without checking the slot 6 or 56 options, and there
                                    // is no UPS timer to stop or close.
                                    if (AllSettingData[44] == "True" && (inPFTimer == true || AllSettingData[61] == "T"))
                                    {
                                        PrePath = SearchPath();
                                        AllSettingData[61] = "F";
                                        cmpath = PrePath + "\\config.co";
                                        File.WriteAllLines(@cmpath, AllSettingData);

                                        inPFTimer = false;
                                        OSShutdownPowerFailueTimer.Enabled = false;
                                        Socket.ServerSendCommand("ShutdownPF Stop");
                                        Thread.Sleep(1000);
                                    }
                                    MailOption = AllSettingData[18].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[34].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                    MachineData0.AddEventToBank(MachineName, 9);
                                    if (EventTrig == 0) EventTrig = 10;
                                }
                                if (EventString1[1] == 0x31 && EventString2[1] == 0x30) //battery normal
                                {
                                    // Battery recovery stops the battery-low countdown and sends
                                    // "ShutdownBatL Stop" with no option check; no alert or event
                                    // follows.
                                    if (AllSettingData[44] == "True" && inBatLTimer == true)
                                    {
                                        inBatLTimer = false;
                                        OSShutdownBatteryLowTimer.Enabled = false;
                                        Socket.ServerSendCommand("ShutdownBatL Stop");
                                        Thread.Sleep(1000);
                                    }
                                }

                                // Capacity recovery stops both capacity timers and sends
                                // "ShutdownBatCL Stop" without checking slot 59 or 56.
                                if (AllSettingData[44] == "True" && inSingleCapCountTimer == true && countCap() == false)
                                {
                                    //Cap Normal && Cap Low Timer On
                                    onCap = false;
                                    inSingleCapCountTimer = false;
                                    SingleBatteryCapLowCountTimer.Enabled = false;

                                    OSShutdownBatteryCapLowTimer.Enabled = false;
                                    OSShutBatLowCap = AllSettingData[59].Split(',');
                                    UPSShutdownSetting = AllSettingData[56].Split(',');
                                    Socket.ServerSendCommand("ShutdownBatCL Stop");
                                    Thread.Sleep(1000);
                                }

                                // A power-failure change: alerts, event 1, then the OS countdown
                                // unless one is already running.
                                if (EventString1[0] == 0x30 && EventString2[0] == 0x31)
                                {/// Event 1==0, Event 2==1
                                    MailOption = AllSettingData[16].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[32].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                    MachineData0.AddEventToBank(MachineName, 1);
                                    if (EventTrig == 0) EventTrig = 10;

                                    ShutdownTime = "";
                                    OSShutdownSetting = AllSettingData[6].Split(',');
                                    if (OSShutdownSetting[1] == "T" && acpiSwitch == false && inPFTimer == false)
                                    {
                                        checkValue = OSShutdownSetting[2];

                                        if (checkValue != "0")
                                        {
                                            NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                            OSShutdownPowerFailueTimer.Interval = NumTime;
                                            ShutdownTime = "ShutdownPF:" + checkValue;
                                            OSShutdownPowerFailueTimer.Enabled = true;
                                            downcount = System.Convert.ToInt16(checkValue) - 1;
                                        }
                                        if (ShutdownTime != "")
                                        {
                                            Socket.ServerSendCommand(ShutdownTime);
                                            inPFTimer = true;
                                            ShutdownTime = "";
                                            Thread.Sleep(1000);
                                        }
                                    }
                                }
                                // A battery-low change: alerts, then the countdown, and event 2 is
                                // booked after the arming. EventBatteryLow is not set in this
                                // block.
                                if (EventString1[1] == 0x30 && EventString2[1] == 0x31) //BatLow
                                {/// Battery Low 
                                    MailOption = AllSettingData[17].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[33].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }

                                    ShutdownTime = "";
                                    OSShutdownSetting = AllSettingData[6].Split(',');
                                    if (OSShutdownSetting[3] == "T" && acpiSwitch == false && inBatLTimer == false)
                                    {
                                        checkValue = OSShutdownSetting[4];

                                        if (checkValue != "0")
                                        {
                                            NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                            OSShutdownBatteryLowTimer.Interval = NumTime;
                                            ShutdownTime = "ShutdownBatL:" + checkValue;

                                            OSShutdownBatteryLowTimer.Enabled = true;
                                        }
                                        else if (checkValue == "0")
                                        {
                                            OSShutdownBatteryLowTimer.Interval = 1000;
                                            ShutdownTime = "ShutdownBatL:0";
                                            OSShutdownBatteryLowTimer.Enabled = true;
                                        }
                                        if (ShutdownTime != "")
                                        {
                                            Socket.ServerSendCommand(ShutdownTime);
                                            inBatLTimer = true;
                                            ShutdownTime = "";
                                            Thread.Sleep(1000);
                                        }
                                    }
                                    MachineData0.AddEventToBank(MachineName, 2);
                                    if (EventTrig == 0) EventTrig = 10;

                                }
                                // The single-unit capacity timer starts on any message that finds
                                // countCap() true and the timer not marked running.
                                if (inSingleCapCountTimer == false && countCap() == true)
                                {
                                    OSShutBatLowCap = AllSettingData[59].Split(',');
                                    if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                    {
                                        //Cap Low Timer On
                                        if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                        {
                                            SingleBatteryCapLowCountTimer.Enabled = true;
                                            SingleBatteryCapLowCountTimer.Interval = 100;
                                        }
                                    }
                                }
                                // Index 3 from '0' to '1': alerts from slots 21 and 37, event 4.
                                if (EventString1[3] == 0x30 && EventString2[3] == 0x31) //Replace Battery
                                {/// Event 4
                                    MailOption = AllSettingData[21].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[37].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                    MachineData0.AddEventToBank(MachineName, 4);
                                    if (EventTrig == 0) EventTrig = 10;

                                }
                                // Index 5 from '0' to '1': alerts from slots 22 and 38, event 6.
                                if (EventString1[5] == 0x30 && EventString2[5] == 0x31) //Overload
                                {/// Event 6
                                    MailOption = AllSettingData[22].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        SendMail(FromMail, MailServer, ToMail, MailOption[1]);
                                    }
                                    SMSOption = AllSettingData[38].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                    MachineData0.AddEventToBank(MachineName, 6);
                                    if (EventTrig == 0) EventTrig = 10;
                                }
                                // As on the local path, the new flags are stored last, so an
                                // exception above makes the same change fire again on the next
                                // message.
                                EventString2.CopyTo(EventString1, 0);
                            }

                        }
                    }
                    else
                    {
                        // With several units, the prefix M1 to M4 picks which stored flag array is
                        // compared. NowData1 and NowData2 play the same roles as on the local
                        // multi-machine path.
                        NowData1 = new byte[8];
                        NowData2 = new byte[8];
                        NowMachineName = "";
                        FromMail = AllSettingData[8].Split(',');
                        MailServer = AllSettingData[9].Split(',');
                        ToMail = AllSettingData[10].Split(',');
                        SMSGateway = AllSettingData[24].Split(',');
                        SMSAccount = AllSettingData[25].Split(',');
                        PhoneNum = AllSettingData[26];

                        // The first message for a given prefix fills that machine's array. A
                        // prefix other than M1 to M4 falls to the else branch, where no array is
                        // read, both buffers stay zero and no change fires.
                        if ((RS1.Substring(0, 2) == "M1" && MultiEventString11[0] == 0x0) || (RS1.Substring(0, 2) == "M2" && MultiEventString21[0] == 0x0)
                            || (RS1.Substring(0, 2) == "M3" && MultiEventString31[0] == 0x0) || (RS1.Substring(0, 2) == "M4" && MultiEventString41[0] == 0x0))
                        {
                            CompareData = System.Text.Encoding.ASCII.GetBytes(C1.Substring(38, 8));
                            if (RS1.Substring(0, 2) == "M1")
                            {
                                MachineName = "Machine1";
                                // NowMachineName comes from column 0 of the ConfigData row
                                // matching the prefix, and it starts each alert text.
                                NowMachineName = ConfigData[0, 0];
                                CompareData.CopyTo(MultiEventString11, 0);
                                MultiEventString11.CopyTo(NowData1, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M2")
                            {
                                MachineName = "Machine2";
                                NowMachineName = ConfigData[1, 0];
                                CompareData.CopyTo(MultiEventString21, 0);
                                MultiEventString21.CopyTo(NowData1, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M3")
                            {
                                MachineName = "Machine3";
                                NowMachineName = ConfigData[2, 0];
                                CompareData.CopyTo(MultiEventString31, 0);
                                MultiEventString31.CopyTo(NowData1, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M4")
                            {
                                MachineName = "Machine4";
                                NowMachineName = ConfigData[3, 0];
                                CompareData.CopyTo(MultiEventString41, 0);
                                MultiEventString41.CopyTo(NowData1, 0);
                            }
                            //OverLoadValue
                            noiseCheckData = System.Convert.ToInt16(C1.Substring(19, 3));
                            // The overload latch is shared with every other path and machine, and
                            // here the event is booked after its alerts.
                            if (noiseCheckData > 105)
                            {
                                if (EventOverLoad == false)
                                {
                                    EventOverLoad = true;
                                    MailOption = AllSettingData[20].Split(',');
                                    if (MailOption[0] == "True")
                                    {
                                        //Send Email
                                        email = NowMachineName + " " + MailOption[1];
                                        SendMail(FromMail, MailServer, ToMail, email);
                                    }
                                    SMSOption = AllSettingData[36].Split(',');
                                    if (SMSOption[0] == "True")
                                    {
                                        smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                        if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                        {
                                            //Send Sms Clickatell
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                        }
                                        else
                                        {
                                            SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                        }
                                    }
                                    MachineData0.AddEventToBank(MachineName, 8);
                                    if (EventTrig == 0) EventTrig = 10;
                                }
                            }
                            else
                            {
                                if (EventOverLoad == true)
                                {
                                    EventOverLoad = false;
                                }
                            }
                            // Here EventTrig is raised for every '1' among indexes 0 to 6,
                            // including the unbooked 2 and 4, as in the local single-unit branch.
                            for (int i = 0; i < 7; i++)
                            {
                                if (NowData1[i] == 0x31)
                                {
                                    if (i != 4 && i != 2)
                                    {
                                        MachineData0.AddEventToBank(MachineName, i + 1);
                                    }
                                    if (EventTrig == 0) EventTrig = 10;
                                }
                            }
                            // Power failure in the first message for this machine: the shared
                            // countdown is armed unless it is already running, EventPowerOff is
                            // set and the alerts carry the machine name. No UPS timer is armed.
                            if (NowData1[0] == 0x31) //inPutFault
                            {/// power off ////
                                ShutdownTime = "";
                                OSShutdownSetting = AllSettingData[6].Split(',');
                                if (OSShutdownSetting[1] == "T" && acpiSwitch == false && inPFTimer == false)
                                {
                                    checkValue = OSShutdownSetting[2];

                                    if (checkValue != "0")
                                    {
                                        NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                        OSShutdownPowerFailueTimer.Interval = NumTime;
                                        ShutdownTime = "ShutdownPF:" + checkValue;
                                        OSShutdownPowerFailueTimer.Enabled = true;
                                        downcount = System.Convert.ToInt16(checkValue) - 1;
                                    }
                                    if (ShutdownTime != "")
                                    {
                                        Socket.ServerSendCommand(ShutdownTime);
                                        inPFTimer = true;
                                        ShutdownTime = "";
                                        Thread.Sleep(1000);
                                    }
                                }
                                EventPowerOff = true;
                                MailOption = AllSettingData[16].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[32].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                            }
                            // Battery low in the first message for this machine: the shared
                            // battery-low countdown, then alerts from slots 17 and 33.
                            if (NowData1[1] == 0x31) //BatLow
                            {/// Battery Low 
                                ShutdownTime = "";
                                OSShutdownSetting = AllSettingData[6].Split(',');
                                if (OSShutdownSetting[3] == "T" && acpiSwitch == false && inBatLTimer == false)
                                {
                                    checkValue = OSShutdownSetting[4];

                                    if (checkValue != "0")
                                    {
                                        NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                        OSShutdownBatteryLowTimer.Interval = NumTime;
                                        ShutdownTime = "ShutdownBatL:" + checkValue;

                                        OSShutdownBatteryLowTimer.Enabled = true;
                                    }
                                    else if (checkValue == "0")
                                    {
                                        OSShutdownBatteryLowTimer.Interval = 1000;
                                        ShutdownTime = "ShutdownBatL:0";
                                        OSShutdownBatteryLowTimer.Enabled = true;
                                    }
                                    if (ShutdownTime != "")
                                    {
                                        Socket.ServerSendCommand(ShutdownTime);
                                        inBatLTimer = true;
                                        ShutdownTime = "";
                                        Thread.Sleep(1000);
                                    }
                                }
                                MailOption = AllSettingData[17].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[33].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                            }
                            // On this path, the multi-machine capacity timer and guard are used.
                            if (inMultiCapCountTimer == false && countCap() == true)
                            {
                                OSShutBatLowCap = AllSettingData[59].Split(',');
                                if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                {
                                    //Cap Low Timer On
                                    if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                    {
                                        MultiBatteryCapLowCountTimer.Enabled = true;
                                        MultiBatteryCapLowCountTimer.Interval = 100;
                                    }
                                }
                            }
                            // Index 3 in the first message sends the slot 21 and 37 alerts with
                            // the name.
                            if (NowData1[3] == 0x31)
                            {/// Event 4
                                MailOption = AllSettingData[21].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[37].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                            }
                            // Index 5 in the first message sends the slot 22 and 38 alerts with
                            // the name.
                            if (NowData1[5] == 0x31)
                            {/// Event 6
                                MailOption = AllSettingData[22].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[38].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For later messages, the stored flags of the prefix's machine go to
                            // NowData1 and the new ones to NowData2.
                            CompareData = System.Text.Encoding.ASCII.GetBytes(C1.Substring(38, 8));
                            if (RS1.Substring(0, 2) == "M1")
                            {
                                MachineName = "Machine1";
                                NowMachineName = ConfigData[0, 0];
                                MultiEventString11.CopyTo(NowData1, 0);
                                CompareData.CopyTo(NowData2, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M2")
                            {
                                MachineName = "Machine2";
                                NowMachineName = ConfigData[1, 0];
                                MultiEventString21.CopyTo(NowData1, 0);
                                CompareData.CopyTo(NowData2, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M3")
                            {
                                MachineName = "Machine3";
                                NowMachineName = ConfigData[2, 0];
                                MultiEventString31.CopyTo(NowData1, 0);
                                CompareData.CopyTo(NowData2, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M4")
                            {
                                MachineName = "Machine4";
                                NowMachineName = ConfigData[3, 0];
                                MultiEventString41.CopyTo(NowData1, 0);
                                CompareData.CopyTo(NowData2, 0);
                            }
                            // Power recovery on any machine cancels the shared countdown under the
                            // usual rule, then sends the recovery alerts and books event 9.
                            if (NowData1[0] == 0x31 && NowData2[0] == 0x30) //power recover
                            {
                                if (AllSettingData[44] == "True" && (inPFTimer == true || AllSettingData[61] == "T"))
                                {
                                    PrePath = SearchPath();
                                    AllSettingData[61] = "F";
                                    cmpath = PrePath + "\\config.co";
                                    File.WriteAllLines(@cmpath, AllSettingData);

                                    inPFTimer = false;
                                    OSShutdownPowerFailueTimer.Enabled = false;
                                    Socket.ServerSendCommand("ShutdownPF Stop");
                                    Thread.Sleep(1000);
                                }
                                MailOption = AllSettingData[18].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[34].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                                MachineData0.AddEventToBank(MachineName, 9);
                                if (EventTrig == 0) EventTrig = 10;
                            }
                            // As on the local multi-machine path, battery-normal is judged from
                            // this machine's flags.
                            if (NowData1[1] == 0x31 && NowData2[1] == 0x30) //battery normal
                            {
                                // Battery recovery on any machine cancels the shared battery-low
                                // countdown if this program armed it.
                                if (AllSettingData[44] == "True" && inBatLTimer == true)
                                {
                                    inBatLTimer = false;
                                    OSShutdownBatteryLowTimer.Enabled = false;
                                    Socket.ServerSendCommand("ShutdownBatL Stop");
                                    Thread.Sleep(1000);
                                }
                            }
                            // Capacity recovery stops the multi capacity timer and the capacity
                            // countdown and sends "ShutdownBatCL Stop" without option checks.
                            if (AllSettingData[44] == "True" && inMultiCapCountTimer == true && countCap() == false)
                            {
                                //Cap Normal && Cap Low Timer On
                                onCap = false;
                                inMultiCapCountTimer = false;
                                MultiBatteryCapLowCountTimer.Enabled = false;
                                OSShutdownBatteryCapLowTimer.Enabled = false;
                                OSShutBatLowCap = AllSettingData[59].Split(',');
                                UPSShutdownSetting = AllSettingData[56].Split(',');
                                Socket.ServerSendCommand("ShutdownBatCL Stop");
                                Thread.Sleep(1000);
                            }
                            // A power-failure change on this machine: alerts with its name, the
                            // shared countdown unless one is already running, then event 1.
                            if (NowData1[0] == 0x30 && NowData2[0] == 0x31)
                            {/// Event 1==0, Event 2==1
                                MailOption = AllSettingData[16].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[32].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                                ShutdownTime = "";
                                OSShutdownSetting = AllSettingData[6].Split(',');
                                if (OSShutdownSetting[1] == "T" && acpiSwitch == false && inPFTimer == false)
                                {
                                    checkValue = OSShutdownSetting[2];

                                    if (checkValue != "0")
                                    {
                                        NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                        OSShutdownPowerFailueTimer.Interval = NumTime;
                                        ShutdownTime = "ShutdownPF:" + checkValue;
                                        OSShutdownPowerFailueTimer.Enabled = true;
                                        downcount = System.Convert.ToInt16(checkValue) - 1;
                                    }
                                    if (ShutdownTime != "")
                                    {
                                        Socket.ServerSendCommand(ShutdownTime);
                                        inPFTimer = true;
                                        ShutdownTime = "";
                                        Thread.Sleep(1000);
                                    }
                                }
                                MachineData0.AddEventToBank(MachineName, 1);
                                if (EventTrig == 0) EventTrig = 10;
                            }
                            // A battery-low change on this machine: EventBatteryLow is set, the
                            // alerts go out, the countdown is armed, then event 2 is booked.
                            if (NowData1[1] == 0x30 && NowData2[1] == 0x31) //Battery Low
                            {
                                EventBatteryLow = true;
                                MailOption = AllSettingData[17].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[33].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                                ShutdownTime = "";
                                OSShutdownSetting = AllSettingData[6].Split(',');
                                if (OSShutdownSetting[3] == "T" && acpiSwitch == false && inBatLTimer == false)
                                {
                                    checkValue = OSShutdownSetting[4];

                                    if (checkValue != "0")
                                    {
                                        NumTime = System.Convert.ToInt16(checkValue) * 60 * 1000; // Time Delay ms
                                        OSShutdownBatteryLowTimer.Interval = NumTime;
                                        ShutdownTime = "ShutdownBatL:" + checkValue;

                                        OSShutdownBatteryLowTimer.Enabled = true;
                                    }
                                    else if (checkValue == "0")
                                    {
                                        OSShutdownBatteryLowTimer.Interval = 1000;
                                        ShutdownTime = "ShutdownBatL:0";
                                        OSShutdownBatteryLowTimer.Enabled = true;
                                    }
                                    if (ShutdownTime != "")
                                    {
                                        Socket.ServerSendCommand(ShutdownTime);
                                        inBatLTimer = true;
                                        ShutdownTime = "";
                                        Thread.Sleep(1000);
                                    }
                                }
                                MachineData0.AddEventToBank(MachineName, 2);
                                if (EventTrig == 0) EventTrig = 10;
                            }
                            // The multi capacity timer starts whenever countCap() returns true and
                            // it is not marked running.
                            if (inMultiCapCountTimer == false && countCap() == true)
                            {
                                OSShutBatLowCap = AllSettingData[59].Split(',');
                                if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                {
                                    //Cap Low Timer On
                                    if (OSShutBatLowCap[1] == "T" && acpiSwitch == false)
                                    {
                                        MultiBatteryCapLowCountTimer.Enabled = true;
                                        MultiBatteryCapLowCountTimer.Interval = 100;
                                    }
                                }
                            }
                            // Index 3 from '0' to '1': alerts from slots 21 and 37, event 4.
                            if (NowData1[3] == 0x30 && NowData2[3] == 0x31) //Replace Battery
                            {/// Event 4
                                MailOption = AllSettingData[21].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[37].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                                MachineData0.AddEventToBank(MachineName, 4);
                                if (EventTrig == 0) EventTrig = 10;
                            }
                            // Index 5 from '0' to '1': alerts from slots 22 and 38, event 6.
                            if (NowData1[5] == 0x30 && NowData2[5] == 0x31) //Overload
                            {/// Event 6
                                MailOption = AllSettingData[22].Split(',');
                                if (MailOption[0] == "True")
                                {
                                    //Send Email
                                    email = NowMachineName + " " + MailOption[1];
                                    SendMail(FromMail, MailServer, ToMail, email);
                                }
                                SMSOption = AllSettingData[38].Split(',');
                                if (SMSOption[0] == "True")
                                {
                                    smsMSg = NowMachineName + "_" + SMSOption[1].Replace(" ", "_");
                                    if (SMSGateway[0].Equals("http://www.clickatell.com/"))
                                    {
                                        //Send Sms Clickatell
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, SMSGateway[1]);
                                    }
                                    else
                                    {
                                        SendSMS(SMSGateway[0], SMSAccount[0], SMSAccount[1], smsMSg, PhoneNum, "");
                                    }
                                }
                                MachineData0.AddEventToBank(MachineName, 6);
                                if (EventTrig == 0) EventTrig = 10;
                            }
                            // The new flags become the stored state of the prefix's machine only;
                            // the other arrays are untouched.
                            if (RS1.Substring(0, 2) == "M1")
                            {
                                NowData2.CopyTo(MultiEventString11, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M2")
                            {
                                NowData2.CopyTo(MultiEventString21, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M3")
                            {
                                NowData2.CopyTo(MultiEventString31, 0);
                            }
                            else if (RS1.Substring(0, 2) == "M4")
                            {
                                NowData2.CopyTo(MultiEventString41, 0);
                            }
                        }
                    }
                    // The Q1 text is stored for the machine named by the prefix whether or not it
                    // fed the event checks, with String2 from characters 3 and 4 as its protocol.
                    if (RS1.Substring(0, 2) == "M1")
                    {
                        MachineData0.ReceiveToData(C1, String2);
                    }
                    else if (RS1.Substring(0, 2) == "M2")
                    {
                        MachineData1.ReceiveToData(C1, String2);
                    }
                    else if (RS1.Substring(0, 2) == "M3")
                    {
                        MachineData2.ReceiveToData(C1, String2);
                    }
                    else if (RS1.Substring(0, 2) == "M4")
                    {
                        MachineData3.ReceiveToData(C1, String2);
                    }
                    // remoteRecive records that this tick carried a usable Q1 or F message, which
                    // the bank write below requires.
                    remoteRecive = true;
                }

                else if (RS1 != "" && RS1.Length == 31 && RS1.Substring(9, 1) == "#")
                {
                    // An F message is 31 characters: a nine-character prefix such as "M1,FData,"
                    // and the F text from '#' at index 9. Its 21 characters from there plus a
                    // carriage return rebuild the 22-character F frame.
                    NewRosting = RS1.Substring(9, 21) + "\r";
                    // The protocol is set to "Q1" here instead of being read from the prefix,
                    // whose characters 3 and 4 would be "FD".
                    String2 = "Q1";
                    if (RS1.Substring(0, 2) == "M1")
                    {
                        MachineData0.ReceiveToRoating(NewRosting, String2);
                    }
                    else if (RS1.Substring(0, 2) == "M2")
                    {
                        MachineData1.ReceiveToRoating(NewRosting, String2);
                    }
                    else if (RS1.Substring(0, 2) == "M3")
                    {
                        MachineData2.ReceiveToRoating(NewRosting, String2);
                    }
                    else if (RS1.Substring(0, 2) == "M4")
                    {
                        MachineData3.ReceiveToRoating(NewRosting, String2);
                    }
                    remoteRecive = true;
                }
                else
                {
                    // Any other text, an empty message included, stops the time-based writes until
                    // a usable message arrives.
                    remoteRecive = false;
                }

                // Only the time-based rule applies in the remote branch: EventTrig does not bring
                // writes forward here, and no DBDelete or NextMachine follows.
                if (DateTime.Now.Ticks - LastAddBaseTime > 10000000 * M_AddBaseTime && RS1 != "" && remoteRecive == true)
                {
                    MachineData0.AddToBank();
                    MachineData1.AddToBank();
                    MachineData2.AddToBank();
                    MachineData3.AddToBank();

                    LastAddBaseTime = DateTime.Now.Ticks;
                }
            }
            #endregion

            }
            finally
            {
                // This is the only place the timer is re-armed. Every `break` inside the switch
                // and every exception still come through here.
                PollTimer.Enabled = true;
            }
        }
    }
}
