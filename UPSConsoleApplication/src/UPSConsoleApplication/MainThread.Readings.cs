/*
 * Turns status replies into the strings the program passes on, and handles housekeeping on the
 * reading side. Q1NoiseCheck and Q1MultiNoiseCheck parse a fixed-width reply into seven numbers
 * and eight flag characters and keep the last accepted values in class fields. They accept a jump
 * of more than five percent only when it persists for three replies, so one noisy reply does not
 * change the output. FtoMultiLan reformats a space-separated reply. The other methods delete old
 * rows from a local Jet database file, arm a timer from a note and compare the capacity from
 * Hub.calCap against set thresholds.
 */
using System;
using DataHub_Library;
using ConnectOBJ;
using System.Data.OleDb;
using System.Management;

namespace UPSConsoleApplication
{
	/// <summary>
	/// MainThread 的摘要描述。
	/// </summary>
	internal partial class MainThread
	{
		/// <summary>
		/// Deletes rows older than Sdays days from Machine0 upward, one table per machine. For
		/// example, machineNumber "3" clears Machine0, Machine1 and Machine2, and any value other
		/// than "1" to "4" deletes nothing.
		/// </summary>
		private void DBClear(string Sdays,string machineNumber)
		{
			OleDbConnection objConn=null;
			OleDbCommand objcommand = null;
			int days=Convert.ToInt16(Sdays);
			DateTime DT= DateTime.Now.AddDays(-days);
			try
			{
				string strConnection="Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|\\Data.mdb";
				objConn=new OleDbConnection(strConnection);
					objConn.Open();
				int Tcount=0;
				if(machineNumber=="1" || machineNumber=="2" || machineNumber=="3" || machineNumber=="4")
				{
					// Dates are compared as yyyy/MM/dd text, which sorts in date order because
					// every part is zero-padded. With Sdays "7" the cutoff is seven days before
					// now, and rows dated on the cutoff day itself are kept.
					string objstrSql="Delete From Machine0 Where Format(date, 'yyyy/MM/dd')<'"+ DT.ToString("yyyy/MM/dd") +"'";
					objcommand=new OleDbCommand(objstrSql,objConn);
					Tcount=objcommand.ExecuteNonQuery();
				}
				if(machineNumber=="2" || machineNumber=="3" || machineNumber=="4")
				{
					string objstrSql="";
					objstrSql="Delete From Machine1 Where Format(date, 'yyyy/MM/dd')<'"+ DT.ToString("yyyy/MM/dd") +"'";
					objcommand=new OleDbCommand(objstrSql,objConn);
					Tcount=objcommand.ExecuteNonQuery();
				}
				if(machineNumber=="3" || machineNumber=="4")
				{
					string objstrSql="";
					objstrSql="Delete From Machine2 Where Format(date, 'yyyy/MM/dd')<'"+ DT.ToString("yyyy/MM/dd") +"'";
					objcommand=new OleDbCommand(objstrSql,objConn);
					Tcount=objcommand.ExecuteNonQuery();
				}
				if(machineNumber=="4")
				{
					string objstrSql="";
					objstrSql="Delete From Machine3 Where Format(date, 'yyyy/MM/dd')<'"+ DT.ToString("yyyy/MM/dd") +"'";
					objcommand=new OleDbCommand(objstrSql,objConn);
					Tcount=objcommand.ExecuteNonQuery();
				}
			}
			catch{}
			
			finally
			{
				if (objConn!=null) objConn.Close();
				if (objcommand!=null) objcommand.Dispose();
			}
		}
		/// <summary>
		/// Values come from fixed columns: five characters at 1, 7 and 13, three at 19, four at 23,
		/// 28 and 33, then one flag character at each position from 38 to 45. The reply must
		/// therefore be at least 46 characters long.
		/// </summary>
		private string Q1NoiseCheck(string Q1data)
		{
			string Reading="";
			// A first stored value of 0 means no reading has been accepted yet, so the whole reply
			// is taken as it is and returned without filtering.
			if (Q1dataBuffer[0].ToString()=="0")//第一次資料不檢查
			{
				Q1dataBuffer[0]=float.Parse(Q1data.Substring(1,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1dataBuffer[1]=float.Parse(Q1data.Substring(7,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1dataBuffer[2]=float.Parse(Q1data.Substring(13,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1dataBuffer[3]=float.Parse(Q1data.Substring(19,3),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1dataBuffer[4]=float.Parse(Q1data.Substring(23,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1dataBuffer[5]=float.Parse(Q1data.Substring(28,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1dataBuffer[6]=float.Parse(Q1data.Substring(33,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1FlagBuffer[0]=Q1data.Substring(38,1);
				Q1FlagBuffer[1]=Q1data.Substring(39,1);
				Q1FlagBuffer[2]=Q1data.Substring(40,1);
				Q1FlagBuffer[3]=Q1data.Substring(41,1);
				Q1FlagBuffer[4]=Q1data.Substring(42,1);
				Q1FlagBuffer[5]=Q1data.Substring(43,1);
				Q1FlagBuffer[6]=Q1data.Substring(44,1);
				Q1FlagBuffer[7]=Q1data.Substring(45,1);
				string tmp="";
				// Keeps this field four characters wide: 12.34 becomes "12.3" and 9.5 becomes
				// "9.50".
				if (Q1dataBuffer[5]>=10)
				{
					tmp=Q1dataBuffer[5].ToString("00.0");
				}
				else
				{
					tmp=Q1dataBuffer[5].ToString("0.00");
				}
				Reading=Q1dataBuffer[0].ToString("000.0")+" "+Q1dataBuffer[1].ToString("000.0")+" "+Q1dataBuffer[2].ToString("000.0")+" "+Q1dataBuffer[3].ToString("000")+" "+Q1dataBuffer[4].ToString("00.0")+" "+tmp+" "+Q1dataBuffer[6].ToString("00.0")+" "+Q1FlagBuffer[0]+Q1FlagBuffer[1]+Q1FlagBuffer[2]+Q1FlagBuffer[3]+Q1FlagBuffer[4]+Q1FlagBuffer[5]+Q1FlagBuffer[6]+Q1FlagBuffer[7];
				// The result is wrapped in "(" and a carriage return, the same as the filtered
				// path below.
				return (char)0x28+Reading+(char)0x0D;
			}
			else
			{
				Q1NewData[0]=float.Parse(Q1data.Substring(1,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1NewData[1]=float.Parse(Q1data.Substring(7,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1NewData[2]=float.Parse(Q1data.Substring(13,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1NewData[3]=float.Parse(Q1data.Substring(19,3),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1NewData[4]=float.Parse(Q1data.Substring(23,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1NewData[5]=float.Parse(Q1data.Substring(28,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1NewData[6]=float.Parse(Q1data.Substring(33,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1NewFlag[0]=Q1data.Substring(38,1);
				Q1NewFlag[1]=Q1data.Substring(39,1);
				Q1NewFlag[2]=Q1data.Substring(40,1);
				Q1NewFlag[3]=Q1data.Substring(41,1);
				Q1NewFlag[4]=Q1data.Substring(42,1);
				Q1NewFlag[5]=Q1data.Substring(43,1);
				Q1NewFlag[6]=Q1data.Substring(44,1);
				Q1NewFlag[7]=Q1data.Substring(45,1);
				// A value within five percent of the held one is accepted at once; otherwise it is
				// accepted only on the third such reply in a row, and the newest value is taken.
				// Example: held 220.0 and new 235.0 differ by 6.8 percent, so the count rises; a
				// later 225.0 (2.3 percent) is taken at once and the count reset.
				for(int i=0;i<7;i++)
				{
					if((Math.Abs(Q1NewData[i]-Q1dataBuffer[i])/Q1dataBuffer[i]*100)>5)
					{
						ChangeCount[i]++;
						if (ChangeCount[i]==3)
						{
							Q1dataBuffer[i]=Q1NewData[i];
							ChangeCount[i]=0;
						}
					}
					else
					{
						Q1dataBuffer[i]=Q1NewData[i];
						ChangeCount[i]=0;
					}
				} 
				// Flags use counters 7 to 14 of ChangeCount, after the seven value counters. A
				// flag changes only after three differing replies in a row, and a matching reply
				// resets its counter.
				for(int i=0;i<8;i++)
				{
					if(Q1NewFlag[i] !=Q1FlagBuffer[i])
					{
						ChangeCount[i+7]++;
						if(ChangeCount[i+7]==3)
						{
							Q1FlagBuffer[i]=Q1NewFlag[i];
							ChangeCount[i+7]=0;
						}
					}
					else
					{
						Q1FlagBuffer[i]=Q1NewFlag[i];
						ChangeCount[i+7]=0;
					}
				}
				string tmp="";
				if (Q1dataBuffer[5]>=10)
				{
					tmp=Q1dataBuffer[5].ToString("00.0");
				}
				else
				{
					tmp=Q1dataBuffer[5].ToString("0.00");
				}
				Reading=Q1dataBuffer[0].ToString("000.0")+" "+Q1dataBuffer[1].ToString("000.0")+" "+Q1dataBuffer[2].ToString("000.0")+" "+Q1dataBuffer[3].ToString("000")+" "+Q1dataBuffer[4].ToString("00.0")+" "+tmp+" "+Q1dataBuffer[6].ToString("00.0")+" "+Q1FlagBuffer[0]+Q1FlagBuffer[1]+Q1FlagBuffer[2]+Q1FlagBuffer[3]+Q1FlagBuffer[4]+Q1FlagBuffer[5]+Q1FlagBuffer[6]+Q1FlagBuffer[7];
			}
			return (char)0x28+Reading+(char)0x0D;
		}
		/// <summary>
		/// Applies the same filtering as Q1NoiseCheck but keeps state per device: number selects
		/// row number-1 of the value, flag and counter arrays, so it starts at 1. Q1MultiNewData
		/// and Q1MultiNewFlag are scratch arrays reused for every device.
		/// </summary>
		private string Q1MultiNoiseCheck(string Q1data,int number)
		{
			string Reading="";
			// Each device counts as unseen on its own, when the first value in its row is 0.
			if (Q1MultidataBuffer[number-1,0]==0)//第一次資料不檢查
			{
				Q1MultidataBuffer[number-1,0]=float.Parse(Q1data.Substring(1,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultidataBuffer[number-1,1]=float.Parse(Q1data.Substring(7,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultidataBuffer[number-1,2]=float.Parse(Q1data.Substring(13,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultidataBuffer[number-1,3]=float.Parse(Q1data.Substring(19,3),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultidataBuffer[number-1,4]=float.Parse(Q1data.Substring(23,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultidataBuffer[number-1,5]=float.Parse(Q1data.Substring(28,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultidataBuffer[number-1,6]=float.Parse(Q1data.Substring(33,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultiFlagBuffer[number-1,0]=Q1data.Substring(38,1);
				Q1MultiFlagBuffer[number-1,1]=Q1data.Substring(39,1);
				Q1MultiFlagBuffer[number-1,2]=Q1data.Substring(40,1);
				Q1MultiFlagBuffer[number-1,3]=Q1data.Substring(41,1);
				Q1MultiFlagBuffer[number-1,4]=Q1data.Substring(42,1);
				Q1MultiFlagBuffer[number-1,5]=Q1data.Substring(43,1);
				Q1MultiFlagBuffer[number-1,6]=Q1data.Substring(44,1);
				Q1MultiFlagBuffer[number-1,7]=Q1data.Substring(45,1);
				string tmp="";
				if (Q1MultidataBuffer[number-1,5]>=10)
				{
					tmp=Q1MultidataBuffer[number-1,5].ToString("00.0");
				}
				else
				{
					tmp=Q1MultidataBuffer[number-1,5].ToString("0.00");
				}
				Reading=Q1MultidataBuffer[number-1,0].ToString("000.0")+" "+Q1MultidataBuffer[number-1,1].ToString("000.0")+" "+Q1MultidataBuffer[number-1,2].ToString("000.0")+" "+Q1MultidataBuffer[number-1,3].ToString("000")+" "+Q1MultidataBuffer[number-1,4].ToString("00.0")+" "+tmp+" "+Q1MultidataBuffer[number-1,6].ToString("00.0")+" "+Q1MultiFlagBuffer[number-1,0]+Q1MultiFlagBuffer[number-1,1]+Q1MultiFlagBuffer[number-1,2]+Q1MultiFlagBuffer[number-1,3]+Q1MultiFlagBuffer[number-1,4]+Q1MultiFlagBuffer[number-1,5]+Q1MultiFlagBuffer[number-1,6]+Q1MultiFlagBuffer[number-1,7];
				return (char)0x28+Reading+(char)0x0D;
			}
			else
			{
				Q1MultiNewData[0]=float.Parse(Q1data.Substring(1,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultiNewData[1]=float.Parse(Q1data.Substring(7,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultiNewData[2]=float.Parse(Q1data.Substring(13,5),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultiNewData[3]=float.Parse(Q1data.Substring(19,3),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultiNewData[4]=float.Parse(Q1data.Substring(23,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultiNewData[5]=float.Parse(Q1data.Substring(28,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultiNewData[6]=float.Parse(Q1data.Substring(33,4),new System.Globalization.CultureInfo("zh-TW").NumberFormat);
				Q1MultiNewFlag[0]=Q1data.Substring(38,1);
				Q1MultiNewFlag[1]=Q1data.Substring(39,1);
				Q1MultiNewFlag[2]=Q1data.Substring(40,1);
				Q1MultiNewFlag[3]=Q1data.Substring(41,1);
				Q1MultiNewFlag[4]=Q1data.Substring(42,1);
				Q1MultiNewFlag[5]=Q1data.Substring(43,1);
				Q1MultiNewFlag[6]=Q1data.Substring(44,1);
				Q1MultiNewFlag[7]=Q1data.Substring(45,1);
				for(int i=0;i<7;i++)
				{
					if((Math.Abs(Q1MultiNewData[i]-Q1MultidataBuffer[number-1,i])/Q1MultidataBuffer[number-1,i]*100)>5)
					{
						MultiChangeCount[number-1,i]++;
						if (MultiChangeCount[number-1,i]==3)
						{
							Q1MultidataBuffer[number-1,i]=Q1MultiNewData[i];
							MultiChangeCount[number-1,i]=0;
						}
					}
					else
					{
						Q1MultidataBuffer[number-1,i]=Q1MultiNewData[i];
						MultiChangeCount[number-1,i]=0;
					}
				} 
				for(int i=0;i<8;i++)
				{
					if(Q1MultiNewFlag[i] !=Q1MultiFlagBuffer[number-1,i])
					{
						MultiChangeCount[number-1,i+7]++;
						if(MultiChangeCount[number-1,i+7]==3)
						{
							Q1MultiFlagBuffer[number-1,i]=Q1MultiNewFlag[i];
							MultiChangeCount[number-1,i+7]=0;
						}
					}
					else
					{
						Q1MultiFlagBuffer[number-1,i]=Q1MultiNewFlag[i];
						MultiChangeCount[number-1,i+7]=0;
					}
				}
				string tmp="";
				if (Q1MultidataBuffer[number-1,5]>=10)
				{
					tmp=Q1MultidataBuffer[number-1,5].ToString("00.0");
				}
				else
				{
					tmp=Q1MultidataBuffer[number-1,5].ToString("0.00");
				}
				Reading=Q1MultidataBuffer[number-1,0].ToString("000.0")+" "+Q1MultidataBuffer[number-1,1].ToString("000.0")+" "+Q1MultidataBuffer[number-1,2].ToString("000.0")+" "+Q1MultidataBuffer[number-1,3].ToString("000")+" "+Q1MultidataBuffer[number-1,4].ToString("00.0")+" "+tmp+" "+Q1MultidataBuffer[number-1,6].ToString("00.0")+" "+Q1MultiFlagBuffer[number-1,0]+Q1MultiFlagBuffer[number-1,1]+Q1MultiFlagBuffer[number-1,2]+Q1MultiFlagBuffer[number-1,3]+Q1MultiFlagBuffer[number-1,4]+Q1MultiFlagBuffer[number-1,5]+Q1MultiFlagBuffer[number-1,6]+Q1MultiFlagBuffer[number-1,7];
			}
			return (char)0x28+Reading+(char)0x0D;
		}
		/// <summary>
		/// Drops the first character, splits the rest on single spaces and reformats four numbers,
		/// returning them wrapped in "#" and a carriage return.
		/// </summary>
		private string FtoMultiLan(string Fdata)
		{
			Fdata=Fdata.Substring(1,Fdata.Length-1);
			string[] Split=Fdata.Split(" ".ToCharArray());
			float[] data=new float[4];
			data[0]=float.Parse(Split[0],new System.Globalization.CultureInfo("zh-TW").NumberFormat);
			data[1]=float.Parse(Split[1],new System.Globalization.CultureInfo("zh-TW").NumberFormat);
			data[2]=float.Parse(Split[2],new System.Globalization.CultureInfo("zh-TW").NumberFormat);
			data[3]=float.Parse(Split[3],new System.Globalization.CultureInfo("zh-TW").NumberFormat);
			string tmp="";
			// Example: 50 becomes "50.00" and 120 becomes "120.0", so the field stays five
			// characters wide.
			if (data[2]<100)
			{
				tmp=data[2].ToString("00.00");
			}
			else
			{
				tmp=data[2].ToString("000.0");
			}
			string newFdata=data[0].ToString("000.0")+" "+data[1].ToString("000")+" "+tmp+" "+data[3].ToString("00.0");
			return (char)0x23+newFdata+(char)0x0D;
		}
		/// <summary>
		/// A note starting with M arms the test timer for the minutes that follow: "M10" splits
		/// into "" and "10", giving a ten-minute wait.
		/// </summary>
		private void checkNote(String note)
		{
			if (note=="") return;
			if (note[0]=='M')
			{
				string[] Tnote=note.Split('M');
				int nint=Convert.ToInt16(Tnote[1]);
				TestCancelTimerAwake(nint);
			}
			else if (note[0]=='%')
			{

			}
		}
		//Time test Begin

		private void TestCancelTimerAwake(int Minute)
		{
			// Converts minutes to milliseconds, so 10 gives 600000.
			TestCancelTimer.Interval=Minute*60*1000;
			TestCancelTimer.Enabled=true;
		}
		/// <summary>
		/// The timer is stopped first so that each check fires once. If the capacity from
		/// Hub.calCap is at or below TargetCap, the command is sent with a reply expected;
		/// otherwise the timer restarts and the test waits another interval.
		/// </summary>
		private void TestCancelTimer_Tick(object sender,EventArgs s)
		{
			TestCancelTimer.Enabled=false;
			if (Hub.calCap()<=TargetCap)
			{
				byte[] ByteCommand=new byte[3]{0x43,0x54,0x0D};
				ConnOBJ.SetCommand(ByteCommand,true);
			}
			else
			{
				TestCancelTimer.Enabled=true;
			}
		}
		//Time test End

		private bool countCap()
		{
			// Setting 59 is a comma-separated list: item 0 is the capacity threshold and item 2 is
			// stored in OSShutBatLowCapMin. onCap and the return value are true when the capacity
			// is at or below the threshold, such as 25 against "30".
			string[] SetCapTimeMin=AllSettingData[59].Split(',');
			OSShutBatLowCapMin=SetCapTimeMin[2];
			SetCap=Convert.ToInt32(SetCapTimeMin[0]);
			if (Hub.calCap()<=SetCap)
			{
				onCap=true;
				return true;
			}
			else
			{
				onCap=false;
				return false;
			}

		}
	}
}
