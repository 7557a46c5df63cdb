using System;
using System.IO;

namespace UPSConsoleApplication
{
    partial class MainThread
    {
        /// <summary>
        /// Reads config.co: AllSettingData a line each, ConfigData from the unit rows (lines 2-5:
        /// name, protocol, port, power byte or slave address, baud) and MachineCount from line 1.
        /// Polling starts again at unit 1.
        /// </summary>
        private void ReadConfig()
        {
            ReadSetting();
            ConfigData = new string[4, 5];
            for (int i = 0; i < 4; i++)
            {
                string[] Row = AllSettingData[i + 2].Split(',');
                for (int j = 0; j < 5; j++)
                {
                    ConfigData[i, j] = j < Row.Length ? Row[j] : "";
                }
            }
            MachineCount = AllSettingData[1];
            MachineIndex = 1;
            ConnectStatus = new bool[4];
        }

        /// <summary>The folder of the running program, where config.co and Data.mdb lie.</summary>
        internal static string SearchPath()
        {
            return Path.GetDirectoryName(typeof(MainThread).Assembly.Location);
        }

        /// <summary>Moves on to the next of the MachineCount units and tests its link.</summary>
        private void NextMachine()
        {
            MachineIndex++;
            if (MachineIndex > Convert.ToInt32(MachineCount))
            {
                MachineIndex = 1;
            }
            States1 = 1;
            stage = StageName.TestCon;
        }
    }
}
