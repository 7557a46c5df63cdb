using System;

using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Timers;
using System.Runtime.InteropServices;
using System.Management;
using System.Data.SqlClient;
using System.Configuration.Install;

namespace UPSConsoleApplication
{
    partial class MainThread 
    {
        /// <summary>
        /// The result is left in Q1SendComand, or in MyJBus for JBUS, rather than returned, and a
        /// path that assigns nothing leaves the previous field value in place. ConnPro selects the
        /// wire format. The first character of GUIServerRequest_SetCommand selects the command:
        /// "T", "Q", "S", "R" or "C". In the Q1 case a null or empty request means a polling step.
        /// </summary>
        private void MakeSendByte(string ConnPro, string GUIServerRequest_SetCommand)
        {
            // A ConnPro other than the four cases below falls through the switch with no frame
            // built.
            switch (ConnPro)
            {
                // The Q1 case covers both the automatic polling cycle and one-off requests, each
                // in two layouts: one without a power byte and one with it.
                case "Q1":
                    if (AllSettingData[1] == "1")
                    {
                        // Null and empty are both treated as "no request", so this call takes the
                        // next step of the polling cycle instead of a user command.
                        if (GUIServerRequest_SetCommand == null || GUIServerRequest_SetCommand == "")
                        {
                            // States1 and TmpCount persist across calls, so each call emits one
                            // command. Once state 3 has set TmpCount to 1, the cycle is Q1, Q1,
                            // Q1, I, F and then back to Q1.
                            switch (States1)
                            {
                                case 1:
                                    Q1SendComand = new byte[3];
                                    Q1SendComand[0] = Convert.ToByte('Q');                  /*開機 0x51*/
                                    Q1SendComand[1] = Convert.ToByte('1');                  /*開機 0x31*/
                                    Q1SendComand[2] = Convert.ToByte((char)13);             /*停止執行 0x0D*/
                                    // Trace from TmpCount = 1: successive calls see 1, 2 and 3 and
                                    // send "Q1" each time. On the third call TmpCount >= 3 resets
                                    // it to 0 and moves to state 2, and the increment below leaves
                                    // it at 1. That third frame is still "Q1" because the bytes
                                    // were written before this test.
                                    if (TmpCount >= 3)
                                    {
                                        TmpCount = 0;
                                        States1 = 2;
                                    }
                                    TmpCount++;

                                    break;
                                case 2:
                                    Q1SendComand = new byte[2];
                                    Q1SendComand[0] = Convert.ToByte('I');
                                    Q1SendComand[1] = Convert.ToByte((char)13);
                                    States1 = 3;
                                    break;
                                // State 3 sends F and restarts the cycle. Setting TmpCount to 1
                                // here is what makes state 1 repeat its query exactly three times.
                                case 3:
                                    Q1SendComand = new byte[2];
                                    Q1SendComand[0] = Convert.ToByte('F');
                                    Q1SendComand[1] = Convert.ToByte((char)13);
                                    TmpCount = 1;
                                    States1 = 1;
                                    break;
                            }
                        }
                        else
                        {
                            if (GUIServerRequest_SetCommand != "")
                            {
                                // Only the first character picks the command. Later characters are
                                // copied into the frame by position, so a request shorter than the
                                // positions a case reads makes Substring or indexing throw.
                                switch (GUIServerRequest_SetCommand.Substring(0, 1))
                                {
                                    // A bare "T" gives T, CR and "TL..." gives T, L, CR. Anything
                                    // else takes the next two characters, so "T05" becomes 'T',
                                    // '0', '5', CR.
                                    case "T":
                                        if (GUIServerRequest_SetCommand == "T")
                                        {
                                            Q1SendComand = new byte[2];
                                            Q1SendComand[0] = Convert.ToByte('T');
                                            Q1SendComand[1] = Convert.ToByte((char)13);
                                        }
                                        else
                                        {
                                            // A second character L selects the TL frame whatever
                                            // follows it.
                                            if (GUIServerRequest_SetCommand.Substring(1, 1) == "L")
                                            {
                                                Q1SendComand = new byte[3];
                                                Q1SendComand[0] = Convert.ToByte('T');
                                                Q1SendComand[1] = Convert.ToByte('L');
                                                Q1SendComand[2] = Convert.ToByte((char)13);
                                            }
                                            else
                                            {
                                                Q1SendComand = new byte[4];
                                                Q1SendComand[0] = Convert.ToByte('T');
                                                Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);
                                                Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);
                                                Q1SendComand[3] = Convert.ToByte((char)13);
                                            }
                                        }
                                        break;
                                    // Everything after Q in the request is ignored; the frame is
                                    // always Q, CR.
                                    case "Q":
                                        Q1SendComand = new byte[2];
                                        Q1SendComand[0] = Convert.ToByte('Q');
                                        Q1SendComand[1] = Convert.ToByte((char)13);
                                        break;
                                    // Shutdown requests are told apart by length. Eleven
                                    // characters with R at index 6 computes a restore value from
                                    // tmpSTime and tmpRTime. Six characters takes the delay from
                                    // settings. Eight with R at index 3 copies both delay and
                                    // restore digits from the request. Any other length copies two
                                    // delay characters from the request.
                                    case "S":
                                        String s = "";
                                        string[] sb = AllSettingData[56].Split(Convert.ToChar(','));
                                        s = sb[1].PadLeft(2, '0');
                                        double s1 = 0;

                                        // The 11-character form reads the shared strings tmpSTime
                                        // and tmpRTime, which must hold parsable date-time text
                                        // when such a request arrives.
                                        if (GUIServerRequest_SetCommand.Length == 11)
                                        {
                                            // An 11-character request without R at index 6 assigns
                                            // nothing, so Q1SendComand keeps the bytes it held
                                            // before.
                                            if (GUIServerRequest_SetCommand.Substring(6, 1) == "R")
                                            {

                                                // Convert.ToDateTime parses with the current culture
                                                // and throws FormatException if either string is not
                                                // a valid date or time.
                                                DateTime d1 = System.Convert.ToDateTime(tmpSTime);
                                                DateTime d2 = System.Convert.ToDateTime(tmpRTime);


                                                // ex is the restore time minus the start time; a
                                                // restore time earlier than the start gives a
                                                // negative span.
                                                TimeSpan ex = d2 - d1;

                                                // A delay that begins with '.', for example ".5",
                                                // which PadLeft leaves unchanged, counts as one
                                                // minute in the subtraction, while its own two
                                                // characters '.' and '5' still go into the frame.
                                                if (s[0] == '.')
                                                {
                                                    s1 = Convert.ToDouble("1");
                                                }
                                                else
                                                {
                                                    s1 = System.Convert.ToDouble(s);
                                                }
                                                // The restore value is the minutes between the two
                                                // times less the delay. Trace: start 10:00, restore
                                                // 12:00 and s = "02" give 120 - 2 = 118.
                                                Double ex1 = ex.TotalMinutes - s1;
                                                // For the trace, 118 formats as "118" and pads to
                                                // "0118", so the four restore bytes below are '0',
                                                // '1', '1', '8'.
                                                string ex2 = ex1.ToString().PadLeft(4, '0');
                                                Q1SendComand = new byte[9];
                                                Q1SendComand[0] = Convert.ToByte('S');                  //0x53
                                                Q1SendComand[1] = Convert.ToByte(s[0]);                 //0x31
                                                Q1SendComand[2] = Convert.ToByte(s[1]);                 //0x32
                                                Q1SendComand[3] = Convert.ToByte('R');                  //0x52
                                                // The restore field is four characters wide, so the
                                                // value is clamped: zero or less is sent as "0001"
                                                // and anything above 9999 as "9999".
                                                if (ex1 <= 0)
                                                {
                                                    Q1SendComand[4] = Convert.ToByte('0');
                                                    Q1SendComand[5] = Convert.ToByte('0');
                                                    Q1SendComand[6] = Convert.ToByte('0');
                                                    Q1SendComand[7] = Convert.ToByte('1');
                                                }
                                                else if (ex1 > 9999)
                                                {
                                                    Q1SendComand[4] = Convert.ToByte('9');
                                                    Q1SendComand[5] = Convert.ToByte('9');
                                                    Q1SendComand[6] = Convert.ToByte('9');
                                                    Q1SendComand[7] = Convert.ToByte('9');
                                                }
                                                else
                                                {
                                                    Q1SendComand[4] = Convert.ToByte(ex2[0]);               //0x31
                                                    Q1SendComand[5] = Convert.ToByte(ex2[1]);               //0x32
                                                    Q1SendComand[6] = Convert.ToByte(ex2[2]);               //0x33
                                                    Q1SendComand[7] = Convert.ToByte(ex2[3]);               //0x34
                                                }
                                                // For the trace above, the whole frame is S, '0',
                                                // '2', R, '0', '1', '1', '8', CR, nine bytes in all.
                                                Q1SendComand[8] = Convert.ToByte((char)13);
                                                // OSShutdown runs as soon as the frame is built,
                                                // before this method returns. In this request path
                                                // only the 11-character and 6-character forms call
                                                // it; the 8-character and other-length forms do not.
                                                OSShutdown();
                                            }
                                        }
                                        else
                                        {
                                            // The 6-character form copies no characters from the
                                            // request. It sends only the settings delay, as S,
                                            // s[0], s[1], CR.
                                            if (GUIServerRequest_SetCommand.Length == 6)
                                            {
                                                Q1SendComand = new byte[4];
                                                Q1SendComand[0] = Convert.ToByte('S');                  //0x53
                                                Q1SendComand[1] = Convert.ToByte(s[0]);                 //0x31
                                                Q1SendComand[2] = Convert.ToByte(s[1]);                 //0x32
                                                Q1SendComand[3] = Convert.ToByte((char)13);
                                                OSShutdown();
                                            }
                                            else if (GUIServerRequest_SetCommand.Length == 8)
                                            {
                                                // An 8-character request without R at index 3
                                                // assigns nothing. With R, "S12R0120" maps directly
                                                // to S, '1', '2', R, '0', '1', '2', '0', CR.
                                                if (GUIServerRequest_SetCommand.Substring(3, 1) == "R")
                                                {
                                                    Q1SendComand = new byte[9];
                                                    Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                                    Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                                    Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                                    Q1SendComand[3] = Convert.ToByte('R');                          //0x52
                                                    Q1SendComand[4] = Convert.ToByte(GUIServerRequest_SetCommand[4]);      //0x31
                                                    Q1SendComand[5] = Convert.ToByte(GUIServerRequest_SetCommand[5]);      //0x32
                                                    Q1SendComand[6] = Convert.ToByte(GUIServerRequest_SetCommand[6]);      //0x33
                                                    Q1SendComand[7] = Convert.ToByte(GUIServerRequest_SetCommand[7]);      //0x34
                                                    Q1SendComand[8] = Convert.ToByte((char)13);
                                                }
                                            }
                                            else
                                            {
                                                // Any other length takes request characters 1 and 2
                                                // as the delay, so "S05" gives S, '0', '5', CR.
                                                Q1SendComand = new byte[4];
                                                Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                                Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                                Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                                Q1SendComand[3] = Convert.ToByte((char)13);
                                            }
                                        }
                                        break;
                                    // A second character f gives the three-byte R, f, CR.
                                    // Otherwise the next four request characters are copied, so
                                    // "R0030" becomes R, '0', '0', '3', '0', CR.
                                    case "R":
                                        if (GUIServerRequest_SetCommand.Substring(1, 1) == "f")
                                        {
                                            Q1SendComand = new byte[3];
                                            Q1SendComand[0] = Convert.ToByte('R');                      //0x52
                                            Q1SendComand[1] =  Convert.ToByte(GUIServerRequest_SetCommand[1]);  //0x66
                                            Q1SendComand[2] = Convert.ToByte((char)13);
                                        }
                                        else
                                        {
                                            Q1SendComand = new byte[6];
                                            Q1SendComand[0] = Convert.ToByte('R');                          //0x52
                                            Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                            Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                            Q1SendComand[3] = Convert.ToByte(GUIServerRequest_SetCommand[3]);      //0x33
                                            Q1SendComand[4] = Convert.ToByte(GUIServerRequest_SetCommand[4]);      //0x34
                                            Q1SendComand[5] = Convert.ToByte((char)13);
                                        }
                                        break;
                                    // Only a two-character request is tested for "CT". A
                                    // two-character request other than "CT" assigns nothing, and
                                    // any other length sends C, CR.
                                    case "C":
                                        if (GUIServerRequest_SetCommand.Length == 2)
                                        {
                                            if (GUIServerRequest_SetCommand.Substring(1, 1) == "T")
                                            {
                                                Q1SendComand = new byte[3];
                                                Q1SendComand[0] = Convert.ToByte('C');
                                                Q1SendComand[1] = Convert.ToByte('T');
                                                Q1SendComand[2] = Convert.ToByte((char)13);
                                            }
                                        }
                                        else
                                        {
                                            Q1SendComand = new byte[2];
                                            Q1SendComand[0] = Convert.ToByte('C');
                                            Q1SendComand[1] = Convert.ToByte((char)13);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // In this branch the power value goes into the frame as a raw byte, not as
                        // an ASCII digit. It starts at 1 and is replaced only by a recognised
                        // value, so anything unrecognised leaves 1.
                        byte power = 01;
                        // Null or empty again means polling; here the power byte comes from the
                        // machine's configuration row instead of the request.
                        if (GUIServerRequest_SetCommand == null || GUIServerRequest_SetCommand == "")
                        {
                            // Column 3 of ConfigData is read for row MachineIndex - 1, so
                            // MachineIndex 1 reads row 0. Values "1" to "4" map to bytes 0x01 to
                            // 0x04.
                            if (ConfigData[(MachineIndex - 1), 3] == "1")
                                                power = 0x01;
                            else if (ConfigData[(MachineIndex - 1), 3] == "2")
                                power = 0x02;
                            else if (ConfigData[(MachineIndex - 1), 3] == "3")
                                power = 0x03;
                            else if (ConfigData[(MachineIndex - 1), 3] == "4")
                                power = 0x04;
                            // These cases only read States1 and never change it or TmpCount, so
                            // repeated calls send the same command until States1 itself changes.
                            switch (States1)
                            {
                                // With power 0x02, state 1 sends 'Q', '1', 0x02, CR and state 2
                                // sends 'Q', '2', 0x02, CR.
                                case 1:
                                    Q1SendComand = new byte[4];
                                    Q1SendComand[0] = Convert.ToByte('Q');                  /*開機 0x51*/
                                    Q1SendComand[1] = Convert.ToByte('1');                  /*開機 0x31*/
                                    Q1SendComand[2] = power;
                                    Q1SendComand[3] = Convert.ToByte((char)13);             /*停止執行 0x0D*/
                                    break;
                                case 2:
                                    Q1SendComand = new byte[4];
                                    Q1SendComand[0] = Convert.ToByte('Q');                  /*開機 0x51*/
                                    Q1SendComand[1] = Convert.ToByte('2');                  /*開機 0x32*/
                                    Q1SendComand[2] = power;
                                    Q1SendComand[3] = Convert.ToByte((char)13);             /*停止執行 0x0D*/
                                    break;
                                case 3:
                                    Q1SendComand = new byte[3];
                                    Q1SendComand[0] = Convert.ToByte('I');
                                    Q1SendComand[1] = power;
                                    Q1SendComand[2] = Convert.ToByte((char)13);
                                    break;
                                case 4:
                                    Q1SendComand = new byte[3];
                                    Q1SendComand[0] = Convert.ToByte('F');
                                    Q1SendComand[1] = power;
                                    Q1SendComand[2] = Convert.ToByte((char)13);
                                    break;
                            }

                        }
                        else
                        {
                            // The request has the form "cmd,num": cmd[0] is the command text and
                            // cmd[1] the power value. A request with no comma has no cmd[1], and
                            // indexing it throws IndexOutOfRangeException.
                            string[] cmd = GUIServerRequest_SetCommand.Split(Convert.ToChar(','));
                            //更改電力大小,格式 "cmd,num"
                            if (cmd[1] == "1")
                                power = 1;
                            else if(cmd[1] =="2")
                                power = 2;
                            else if(cmd[1] =="3")
                                power = 3;
                            else if(cmd[1] =="4")
                                power = 4;
                            else if(cmd[1] =="0")
                                power = 0;
                            // Here "0" is also accepted and sets power to 0. The plain T, TL,
                            // 6-character and other-length S, CT and C frames then drop the power
                            // byte, while Q, two-digit T, R and the S forms with a restore time
                            // keep it even at 0. An empty command part, as in ",2", builds
                            // nothing.
                            if (cmd[0] != "")
                            {
                                // Dispatch uses the first character of cmd[0], so the ",num"
                                // suffix never reaches the character positions read below.
                                switch (cmd[0].Substring(0, 1))
                                {
                                    // For example, "TL,3" gives T, L, 0x03, CR and "T,0" gives T,
                                    // CR.
                                    case "T":
                                        if (cmd[0] == "T")
                                        {
                                            if (power == 0)
                                            {
                                                Q1SendComand = new byte[2];
                                                Q1SendComand[0] = Convert.ToByte('T');
                                                Q1SendComand[1] = Convert.ToByte((char)13);
                                            }
                                            else
                                            {
                                                Q1SendComand = new byte[3];
                                                Q1SendComand[0] = Convert.ToByte('T');
                                                Q1SendComand[1] = power;
                                                Q1SendComand[2] = Convert.ToByte((char)13);
                                            }
                                            
                                        }
                                        else
                                        {
                                            if (cmd[0].Substring(1, 1) == "L")
                                            {
                                                if (power == 0)
                                                {
                                                    Q1SendComand = new byte[3];
                                                    Q1SendComand[0] = Convert.ToByte('T');
                                                    Q1SendComand[1] = Convert.ToByte('L');
                                                    Q1SendComand[2] = Convert.ToByte((char)13);
                                                }
                                                else
                                                {
                                                    Q1SendComand = new byte[4];
                                                    Q1SendComand[0] = Convert.ToByte('T');
                                                    Q1SendComand[1] = Convert.ToByte('L');
                                                    Q1SendComand[2] = power;
                                                    Q1SendComand[3] = Convert.ToByte((char)13);                                                    
                                                }
                                            }
                                            else
                                            {
                                                // Two-character values are copied from cmd[0], so
                                                // "T10,2" becomes T, '1', '0', 0x02, CR.
                                                Q1SendComand = new byte[5];
                                                Q1SendComand[0] = Convert.ToByte('T');
                                                Q1SendComand[1] = Convert.ToByte(cmd[0][1]);
                                                Q1SendComand[2] = Convert.ToByte(cmd[0][2]);
                                                Q1SendComand[3] = power;
                                                Q1SendComand[4] = Convert.ToByte((char)13);
                                            }
                                        }
                                        break;
                                    // Q always includes the power byte: "Q,0" gives Q, 0x00, CR.
                                    case "Q":
                                        Q1SendComand = new byte[3];
                                        Q1SendComand[0] = Convert.ToByte('Q');
                                        Q1SendComand[1] = power;
                                        Q1SendComand[2] = Convert.ToByte((char)13);
                                        break;
                                    case "S":
                                        String s = "";
                                        string[] sb = AllSettingData[56].Split(Convert.ToChar(','));
                                        s = sb[1].PadLeft(2, '0');
                                        double s1 = 0;

                                        // The length and R tests for the 11- and 6-character forms
                                        // look at the whole request, suffix included. The
                                        // 8-character test further down looks at cmd[0] alone.
                                        if (GUIServerRequest_SetCommand.Length == 11)
                                        {
                                            if (GUIServerRequest_SetCommand.Substring(6, 1) == "R")
                                            {

                                                // CheckSchedule adds the ",num" suffix to both times
                                                // in this mode; it is left out here.
                                                DateTime d1 = System.Convert.ToDateTime(tmpSTime.Split(',')[0]);
                                                DateTime d2 = System.Convert.ToDateTime(tmpRTime.Split(',')[0]);


                                                TimeSpan ex = d2 - d1;

                                                if (s[0] == '.')
                                                {
                                                    s1 = Convert.ToDouble("1");
                                                }
                                                else
                                                {
                                                    s1 = System.Convert.ToDouble(s);
                                                }
                                                // The restore value follows the same steps as the
                                                // branch without power. For 10:00 to 12:00 with s =
                                                // "02", ex1 is 118 and the digits are '0', '1', '1',
                                                // '8'.
                                                Double ex1 = ex.TotalMinutes - s1;
                                                string ex2 = ex1.ToString().PadLeft(4, '0');
                                                // The frame is one byte longer than the form without
                                                // power because the power byte sits at index 8,
                                                // before CR at index 9.
                                                Q1SendComand = new byte[10];
                                                Q1SendComand[0] = Convert.ToByte('S');                  //0x53
                                                Q1SendComand[1] = Convert.ToByte(s[0]);                 //0x31
                                                Q1SendComand[2] = Convert.ToByte(s[1]);                 //0x32
                                                Q1SendComand[3] = Convert.ToByte('R');                  //0x52
                                                if (ex1 <= 0)
                                                {
                                                    Q1SendComand[4] = Convert.ToByte('0');
                                                    Q1SendComand[5] = Convert.ToByte('0');
                                                    Q1SendComand[6] = Convert.ToByte('0');
                                                    Q1SendComand[7] = Convert.ToByte('1');
                                                }
                                                else if (ex1 > 9999)
                                                {
                                                    Q1SendComand[4] = Convert.ToByte('9');
                                                    Q1SendComand[5] = Convert.ToByte('9');
                                                    Q1SendComand[6] = Convert.ToByte('9');
                                                    Q1SendComand[7] = Convert.ToByte('9');
                                                }
                                                else
                                                {
                                                    // Within range, the four restore digits are the
                                                    // first four characters of the padded ex2, as on
                                                    // the plain path.
                                                    Q1SendComand[4] = Convert.ToByte(ex2[0]);               //0x31
                                                    Q1SendComand[5] = Convert.ToByte(ex2[1]);               //0x32
                                                    Q1SendComand[6] = Convert.ToByte(ex2[2]);               //0x33
                                                    Q1SendComand[7] = Convert.ToByte(ex2[3]);               //0x34
                                                }
                                                Q1SendComand[8] = power;
                                                Q1SendComand[9] = Convert.ToByte((char)13);
                                                // In this branch OSShutdown is called here and in
                                                // the 6-character form, and not by the other S
                                                // forms.
                                                OSShutdown();
                                            }
                                        }
                                        else
                                        {
                                            // The delay still comes from settings. With power 0
                                            // the frame drops to the four-byte S, s[0], s[1], CR.
                                            if (GUIServerRequest_SetCommand.Length == 6)
                                            {
                                                if (power == 0)
                                                {
                                                    Q1SendComand = new byte[4];
                                                    Q1SendComand[0] = Convert.ToByte('S');                  //0x53
                                                    Q1SendComand[1] = Convert.ToByte(s[0]);                 //0x31
                                                    Q1SendComand[2] = Convert.ToByte(s[1]);                 //0x32
                                                    Q1SendComand[3] = Convert.ToByte((char)13);
                                                }
                                                else
                                                {
                                                    Q1SendComand = new byte[5];
                                                    Q1SendComand[0] = Convert.ToByte('S');                  //0x53
                                                    Q1SendComand[1] = Convert.ToByte(s[0]);                 //0x31
                                                    Q1SendComand[2] = Convert.ToByte(s[1]);                 //0x32
                                                    Q1SendComand[3] = power;
                                                    Q1SendComand[4] = Convert.ToByte((char)13);
                                                }
                                                OSShutdown();
                                            }
                                            else if (cmd[0].Length == 8)
                                            {
                                                // With R at index 3 of cmd[0], "S12R0120,2" (10
                                                // characters overall) reaches this test and becomes
                                                // S, '1', '2', R, '0', '1', '2', '0', 0x02, CR.
                                                // Without R nothing is assigned.
                                                if (cmd[0].Substring(3, 1) == "R")
                                                {
                                                    Q1SendComand = new byte[10];
                                                    Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                                    Q1SendComand[1] = Convert.ToByte(cmd[0][1]);      //0x31
                                                    Q1SendComand[2] = Convert.ToByte(cmd[0][2]);      //0x32
                                                    Q1SendComand[3] = Convert.ToByte('R');                          //0x52
                                                    Q1SendComand[4] = Convert.ToByte(cmd[0][4]);      //0x31
                                                    Q1SendComand[5] = Convert.ToByte(cmd[0][5]);      //0x32
                                                    Q1SendComand[6] = Convert.ToByte(cmd[0][6]);      //0x33
                                                    Q1SendComand[7] = Convert.ToByte(cmd[0][7]);      //0x34
                                                    Q1SendComand[8] = power;
                                                    Q1SendComand[9] = Convert.ToByte((char)13);
                                                }
                                            }
                                            else
                                            {
                                                // Other lengths copy the delay from cmd[0]
                                                // characters 1 and 2; "S05,1" gives S, '0', '5',
                                                // 0x01, CR.
                                                if (power == 0)
                                                {
                                                    Q1SendComand = new byte[4];
                                                    Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                                    Q1SendComand[1] = Convert.ToByte(cmd[0][1]);      //0x31
                                                    Q1SendComand[2] = Convert.ToByte(cmd[0][2]);      //0x32
                                                    Q1SendComand[3] = Convert.ToByte((char)13);
                                                }
                                                else
                                                {
                                                    Q1SendComand = new byte[5];
                                                    Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                                    Q1SendComand[1] = Convert.ToByte(cmd[0][1]);      //0x31
                                                    Q1SendComand[2] = Convert.ToByte(cmd[0][2]);      //0x32
                                                    Q1SendComand[3] = power;
                                                    Q1SendComand[4] = Convert.ToByte((char)13);
                                                }
                                            }
                                        }
                                        break;
                                    // Both R frames always carry the power byte: "Rf,2" becomes R,
                                    // f, 0x02, CR and "R0030,1" becomes R, '0', '0', '3', '0',
                                    // 0x01, CR.
                                    case "R":
                                        if (cmd[0].Substring(1, 1) == "f")
                                        {
                                            Q1SendComand = new byte[4];
                                            Q1SendComand[0] = Convert.ToByte('R');                      //0x52
                                            Q1SendComand[1] = Convert.ToByte(cmd[0][1]);  //0x66
                                            Q1SendComand[2] = power;
                                            Q1SendComand[3] = Convert.ToByte((char)13);
                                        }
                                        else
                                        {
                                            Q1SendComand = new byte[7];
                                            Q1SendComand[0] = Convert.ToByte('R');                          //0x52
                                            Q1SendComand[1] = Convert.ToByte(cmd[0][1]);      //0x31
                                            Q1SendComand[2] = Convert.ToByte(cmd[0][2]);      //0x32
                                            Q1SendComand[3] = Convert.ToByte(cmd[0][3]);      //0x33
                                            Q1SendComand[4] = Convert.ToByte(cmd[0][4]);      //0x34
                                            Q1SendComand[5] = power;
                                            Q1SendComand[6] = Convert.ToByte((char)13);
                                        }
                                        break;
                                    // Only a cmd[0] of length 1 or 2 builds a frame here. "CT,0"
                                    // gives C, T, CR and "C,3" gives C, 0x03, CR.
                                    case "C":
                                        if (cmd[0].Length == 2)
                                        {
                                            if (cmd[0].Substring(1, 1) == "T")
                                            {
                                                if (power == 0)
                                                {
                                                    Q1SendComand = new byte[3];
                                                    Q1SendComand[0] = Convert.ToByte('C');
                                                    Q1SendComand[1] = Convert.ToByte('T');
                                                    Q1SendComand[2] = Convert.ToByte((char)13);
                                                }
                                                else
                                                {
                                                    Q1SendComand = new byte[4];
                                                    Q1SendComand[0] = Convert.ToByte('C');
                                                    Q1SendComand[1] = Convert.ToByte('T');
                                                    Q1SendComand[2] = power;
                                                    Q1SendComand[3] = Convert.ToByte((char)13);
                                                }
                                            }
                                        }
                                        else if (cmd[0].Length == 1)
                                        {
                                            if (power == 0)
                                            {
                                                Q1SendComand = new byte[2];
                                                Q1SendComand[0] = Convert.ToByte('C');
                                                Q1SendComand[1] = Convert.ToByte((char)13);
                                            }
                                            else
                                            {
                                                Q1SendComand = new byte[3];
                                                Q1SendComand[0] = Convert.ToByte('C');
                                                Q1SendComand[1] = power;
                                                Q1SendComand[2] = Convert.ToByte((char)13);

                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        
                    }
                    break;
                // Each JBUS frame holds one numeric value per byte: slave address, function code,
                // then two 16-bit values high byte first. Read frames (function 0x03) give a start
                // register and a count; the write frame (0x06) gives a register and a value.
                case "JBUS":
                    // The list is created fresh on each call, so no bytes carry over from an
                    // earlier frame.
                    System.Collections.ArrayList JBusFrame = new System.Collections.ArrayList();
                    JBusFrame.Clear();

                    if (AllSettingData[1] == "1")
                    {
                        string[] ST = AllSettingData[2].Split(Convert.ToChar(','));

                        int SlaveAddress = Convert.ToInt16(ST[3]);
                        // States1 moves from 1 to 6, one step per call. The read blocks start at
                        // 0x1000, 0x1020, 0x1040, 0x1060 and 0x10E0, with counts 0x0C, 0x04, 0x04,
                        // 0x30 and 0x20 (12, 4, 4, 48 and 32).
                        switch (States1)
                        {
                            case 1:
                                JBusFrame.Add(SlaveAddress);                    //0x01 位址    
                                JBusFrame.Add(0x03);                       //0x03 功能  :多個參數讀取
                                JBusFrame.Add(0x10);
                                JBusFrame.Add(0x00);
                                JBusFrame.Add(0x00);
                                JBusFrame.Add(0x0C);
                                States1 = 2;
                                break;
                            case 2:
                                JBusFrame.Add(SlaveAddress);                    //0x01 位址    
                                JBusFrame.Add(0x03);                       //0x03 功能  :多個參數讀取
                                JBusFrame.Add(0x10);
                                JBusFrame.Add(0x20);
                                JBusFrame.Add(0x00);
                                JBusFrame.Add(0x04);
                                States1 = 3;
                                break;
                            case 3:
                                JBusFrame.Add(SlaveAddress);                    //0x01 位址    
                                JBusFrame.Add(0x03);                       //0x03 功能  :多個參數讀取
                                JBusFrame.Add(0x10);
                                JBusFrame.Add(0x40);
                                JBusFrame.Add(0x00);
                                JBusFrame.Add(0x04);
                                States1 = 4;
                                break;
                            case 4:
                                JBusFrame.Add(SlaveAddress);                    //0x01 位址    
                                JBusFrame.Add(0x03);                       //0x03 功能  :多個參數讀取
                                JBusFrame.Add(0x10);
                                JBusFrame.Add(0x60);
                                JBusFrame.Add(0x00);
                                JBusFrame.Add(0x30);
                                States1 = 5;
                                break;
                            case 5:
                                JBusFrame.Add(SlaveAddress);                    //0x01 位址    
                                JBusFrame.Add(0x03);                       //0x03 功能  :多個參數讀取
                                JBusFrame.Add(0x10);
                                JBusFrame.Add(0xE0);
                                JBusFrame.Add(0x00);
                                JBusFrame.Add(0x20);
                                States1 = 6;
                                break;
                            // State 6 writes value 0x0001 to register 0x15B0 and leaves States1 at
                            // 6, so each later call rebuilds this write frame until States1
                            // changes.
                            case 6:
                                JBusFrame.Add(SlaveAddress);                    //0x01 位址    
                                JBusFrame.Add(0x06);                       //0x06 功能  :單筆參數寫入
                                JBusFrame.Add(0x15);                       //0x15
                                JBusFrame.Add(0xB0);                       //0xB0
                                JBusFrame.Add(0x00);                       //0x00
                                JBusFrame.Add(0x01);                       //0x01
                                break;
                        }

                        // The list goes by reference to MyJBus.AddCRC and then to ArrayToByte, in
                        // that order. MemAddress below is read only after both calls.
                        MyJBus.AddCRC(ref JBusFrame);
                        MyJBus.ArrayToByte(JBusFrame);
                        // MemAddress is 0x1000 plus twice byte 3 of MyJBus.GetSendData. A byte of
                        // 0x20 gives 0x1000 + 0x40 = 0x1040, and 0x00 gives 0x1000.
                        MemAddress = 0x1000 + MyJBus.GetSendData[3] * 2;
                    }
                    break;
                // The Command case has no polling cycle: it builds a frame only for a non-empty
                // request, using the character layouts of the Q1 request paths.
                case "Command":
                    if (AllSettingData[1] == "1")
                    {
                        if (GUIServerRequest_SetCommand != "")
                        {
                            switch (GUIServerRequest_SetCommand.Substring(0, 1))
                            {
                                // The T, Q and R frames built here are byte for byte the same as
                                // in the Q1 request path.
                                case "T":
                                    if (GUIServerRequest_SetCommand == "T")
                                    {
                                        Q1SendComand = new byte[2];
                                        Q1SendComand[0] = Convert.ToByte('T');
                                        Q1SendComand[1] = Convert.ToByte((char)13);
                                    }
                                    else
                                    {
                                        if (GUIServerRequest_SetCommand.Substring(1, 1) == "L")
                                        {
                                            Q1SendComand = new byte[3];
                                            Q1SendComand[0] = Convert.ToByte('T');
                                            Q1SendComand[1] = Convert.ToByte('L');
                                            Q1SendComand[2] = Convert.ToByte((char)13);
                                        }
                                        else
                                        {
                                            Q1SendComand = new byte[4];
                                            Q1SendComand[0] = Convert.ToByte('T');
                                            Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);
                                            Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);
                                            Q1SendComand[3] = Convert.ToByte((char)13);
                                        }
                                    }
                                    break;
                                case "Q":
                                    Q1SendComand = new byte[2];
                                    Q1SendComand[0] = Convert.ToByte('Q');
                                    Q1SendComand[1] = Convert.ToByte((char)13);
                                    break;
                                case "S":
                                    // "SnnRmmmm" carries a restore time, with R at index 3; "Snn"
                                    // is the delay alone.
                                    if (GUIServerRequest_SetCommand.Length == 8 && GUIServerRequest_SetCommand.Substring(3, 1) == "R")
                                    {
                                        Q1SendComand = new byte[9];
                                        Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                        Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                        Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                        Q1SendComand[3] = Convert.ToByte('R');                          //0x52
                                        Q1SendComand[4] = Convert.ToByte(GUIServerRequest_SetCommand[4]);      //0x31
                                        Q1SendComand[5] = Convert.ToByte(GUIServerRequest_SetCommand[5]);      //0x32
                                        Q1SendComand[6] = Convert.ToByte(GUIServerRequest_SetCommand[6]);      //0x33
                                        Q1SendComand[7] = Convert.ToByte(GUIServerRequest_SetCommand[7]);      //0x34
                                        Q1SendComand[8] = Convert.ToByte((char)13);
                                        // Both S forms here call OSShutdown after building the
                                        // frame.
                                        OSShutdown();
                                    }
                                    else
                                    {
                                        Q1SendComand = new byte[4];
                                        Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                        Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                        Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                        Q1SendComand[3] = Convert.ToByte((char)13);
                                        OSShutdown();
                                    }
                                    break;
                                case "R":
                                    if (GUIServerRequest_SetCommand.Substring(1, 1) == "f")
                                    {
                                        Q1SendComand = new byte[3];
                                        Q1SendComand[0] = Convert.ToByte('R');                      //0x52
                                        Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);  //0x66
                                        Q1SendComand[2] = Convert.ToByte((char)13);
                                    }
                                    else
                                    {
                                        Q1SendComand = new byte[6];
                                        Q1SendComand[0] = Convert.ToByte('R');                          //0x52
                                        Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                        Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                        Q1SendComand[3] = Convert.ToByte(GUIServerRequest_SetCommand[3]);      //0x33
                                        Q1SendComand[4] = Convert.ToByte(GUIServerRequest_SetCommand[4]);      //0x34
                                        Q1SendComand[5] = Convert.ToByte((char)13);
                                    }
                                    break;
                                // Both C variants record event 14 for MachineName through
                                // MachineData0.AddEventToBank after building the frame; no other
                                // command in this method records an event.
                                case "C":
                                    if (GUIServerRequest_SetCommand.Substring(1, 1) == "T")
                                    {
                                        Q1SendComand = new byte[3];
                                        Q1SendComand[0] = Convert.ToByte('C');
                                        Q1SendComand[1] = Convert.ToByte('T');
                                        Q1SendComand[2] = Convert.ToByte((char)13);
                                        MachineData0.AddEventToBank(MachineName, 14);
                                    }
                                    else
                                    {
                                        Q1SendComand = new byte[2];
                                        Q1SendComand[0] = Convert.ToByte('C');
                                        Q1SendComand[1] = Convert.ToByte((char)13);

                                        MachineData0.AddEventToBank(MachineName, 14);
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // In this branch each case sizes its array two bytes larger than its
                        // command bytes, and the shared fill after the switch writes the last two
                        // slots.
                        if (GUIServerRequest_SetCommand != "")
                        {
                            string[] cmd = GUIServerRequest_SetCommand.Split(Convert.ToChar(','));
                            // The power byte defaults to 1. Unlike the Q1 request branch, "0" is
                            // not recognised here, so a ",0" suffix still sends 0x01.
                            byte power = 1;
                            if (cmd[1] == "1")
                                power = 0x01;
                            else if (cmd[1] == "2")
                                power = 0x02;
                            else if (cmd[1] == "3")
                                power = 0x03;
                            else if (cmd[1] == "4")
                                power = 0x04;

                            // Dispatch uses the first character of the whole request, which is
                            // also the first character of cmd[0].
                            switch (GUIServerRequest_SetCommand.Substring(0, 1))
                            {
                                case "T":
                                    // The request carries its ",n" power suffix, so the plain test
                                    // is told by cmd[0].
                                    if (cmd[0] == "T")
                                    {
                                        // For "T,2" the array is three bytes long and becomes T,
                                        // 0x02, CR once the shared fill has run.
                                        Q1SendComand = new byte[3];
                                        Q1SendComand[0] = Convert.ToByte('T');
                                    }
                                    else
                                    {
                                        if (GUIServerRequest_SetCommand.Substring(1, 1) == "L")
                                        {
                                            Q1SendComand = new byte[4];
                                            Q1SendComand[0] = Convert.ToByte('T');
                                            Q1SendComand[1] = Convert.ToByte('L');
                                        }
                                        else
                                        {
                                            Q1SendComand = new byte[5];
                                            Q1SendComand[0] = Convert.ToByte('T');
                                            Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);
                                            Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);
                                        }
                                    }
                                    break;
                                // Q sends Q, power, CR; anything after the first character is
                                // ignored.
                                case "Q":
                                    Q1SendComand = new byte[3];
                                    Q1SendComand[0] = Convert.ToByte('Q');
                                    break;
                                case "S":
                                    // "SnnRmmmm,n": R at index 3 marks the restore time.
                                    if (GUIServerRequest_SetCommand.Substring(3, 1) == "R")
                                    {
                                        // The restore digits are read from indexes 4 to 7 of the
                                        // whole request, so "S12R0120,3" gives S, '1', '2', R,
                                        // '0', '1', '2', '0', then 0x03 and CR from the shared
                                        // fill.
                                        Q1SendComand = new byte[10];
                                        Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                        Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                        Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                        Q1SendComand[3] = Convert.ToByte('R');                          //0x52
                                        Q1SendComand[4] = Convert.ToByte(GUIServerRequest_SetCommand[4]);      //0x31
                                        Q1SendComand[5] = Convert.ToByte(GUIServerRequest_SetCommand[5]);      //0x32
                                        Q1SendComand[6] = Convert.ToByte(GUIServerRequest_SetCommand[6]);      //0x33
                                        Q1SendComand[7] = Convert.ToByte(GUIServerRequest_SetCommand[7]);      //0x34
                                        OSShutdown();
                                    }
                                    else
                                    {
                                        // Without R the five-slot array holds S and two delay
                                        // characters, and power and CR follow from the shared
                                        // fill.
                                        Q1SendComand = new byte[5];
                                        Q1SendComand[0] = Convert.ToByte('S');                          //0x53
                                        Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                        Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                        OSShutdown();
                                    }
                                    break;
                                // "Rf,n" gives a four-slot array; other R requests copy indexes 1
                                // to 4 of the request into a seven-slot array.
                                case "R":
                                    if (GUIServerRequest_SetCommand.Substring(1, 1) == "f")
                                    {
                                        Q1SendComand = new byte[4];
                                        Q1SendComand[0] = Convert.ToByte('R');                      //0x52
                                        Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);  //0x66
                                    }
                                    else
                                    {
                                        Q1SendComand = new byte[7];
                                        Q1SendComand[0] = Convert.ToByte('R');                          //0x52
                                        Q1SendComand[1] = Convert.ToByte(GUIServerRequest_SetCommand[1]);      //0x31
                                        Q1SendComand[2] = Convert.ToByte(GUIServerRequest_SetCommand[2]);      //0x32
                                        Q1SendComand[3] = Convert.ToByte(GUIServerRequest_SetCommand[3]);      //0x33
                                        Q1SendComand[4] = Convert.ToByte(GUIServerRequest_SetCommand[4]);      //0x34
                                    }
                                    break;
                                case "C":
                                    if (GUIServerRequest_SetCommand.Substring(1, 1) == "T")
                                    {
                                        Q1SendComand = new byte[4];
                                        Q1SendComand[0] = Convert.ToByte('C');
                                        Q1SendComand[1] = Convert.ToByte('T');
                                    }
                                    else
                                    {
                                        Q1SendComand = new byte[3];
                                        Q1SendComand[0] = Convert.ToByte('C');
                                    }
                                    break;
                            }
                            // Power goes into the next-to-last slot and CR into the last. Trace:
                            // "TL,3" allocates 4 bytes, the case sets T and L, then index 2
                            // becomes 0x03 and index 3 becomes 13. If no case matched, these two
                            // writes land on whatever array the field already held.
                            Q1SendComand[Q1SendComand.Length - 2] = power;
                            Q1SendComand[Q1SendComand.Length - 1] = Convert.ToByte((char)13);
                        }
                    }
                    
                break;
                // The "new" protocol builds no frame, so Q1SendComand and MyJBus keep their
                // earlier contents.
                case "new":
                    
                    break;
            }
        }
        private void ReadSetting()
        {
            // PrePath comes from SearchPath, and ConfigPath is appended to it to form the file
            // path.
            PrePath = SearchPath();

            // If the file is missing, AllSettingData keeps whatever it held before, and no error
            // is raised.
            if (File.Exists(PrePath + ConfigPath))
            {
                using (StreamReader sr1 = new StreamReader(PrePath + ConfigPath, System.Text.Encoding.Default))
                {
                    // ReadAllLines replaces the whole array. A file with fewer than nine lines
                    // makes the next statement throw IndexOutOfRangeException.
                    AllSettingData = File.ReadAllLines(PrePath + ConfigPath);       //存入系統設定
                    AllSettingData[8] = AllSettingData[8].Replace(' ', '_');
                }
            }
        }
    }
}
