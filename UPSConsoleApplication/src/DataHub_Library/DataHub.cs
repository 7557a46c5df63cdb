using System;
using System.Globalization;

namespace DataHub_Library
{
    /// <summary>
    /// Keeps the latest Q1, I and F frames of the unit being polled and works out the battery
    /// capacity from them.
    /// </summary>
    public class DataHub
    {
        private string Q1 = "";
        private string I = "";
        private string F = "";

        public void getQ1(string Q1data) { Q1 = Q1data; }
        public void getI(string Idata) { I = Idata; }
        public void getF(string Fdata) { F = Fdata; }

        /// <summary>Battery capacity in percent from the last Q1 and F frames.</summary>
        public int calCap()
        {
            if (Q1.Length < 32)
                return 0;
            float Rated = 0;
            string[] Split = F.TrimStart('#').Split(' ');
            if (Split.Length > 2)
                float.TryParse(Split[2], NumberStyles.Float, CultureInfo.CurrentCulture, out Rated);
            return Capacity(float.Parse(Q1.Substring(28, 4), CultureInfo.CurrentCulture), Rated);
        }

        /// <summary>
        /// A battery voltage below 3 is per cell (six cells make a 12 V block); above, it is the
        /// whole battery, of Rated/12 blocks (one when F has not come). 10.5 V a block is 0 %,
        /// 13.0 V is 100 %.
        /// </summary>
        public static int Capacity(float Battery, float Rated)
        {
            float Block;
            if (Battery < 3)
                Block = Battery * 6;
            else
                Block = Battery / Math.Max(1, Rated / 12);
            int Percent = (int)Math.Round((Block - 10.5) / (13.0 - 10.5) * 100);
            return Math.Min(100, Math.Max(0, Percent));
        }
    }
}
