// Stand-in for SMSTo.exe, another program of this product that sends an event's text message
// through an outside gateway. It contacts nothing: each message it is asked to send is written as
// a line to SMSTo.log beside it (the service starts it in its own folder).
//   SMSTo gateway account password text phone [apiid]
// gateway: 0 and 1 are the two named gateways, 2 any other, which also takes the API id.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace SMSTo
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string Line = "gateway=" + args[0] + " account=" + args[1] + " password=" + args[2] + " text=" + args[3] + " phone=" + args[4];
            if (args.Length > 5)
                Line += " api=" + args[5];
            // The service starts one for each message without waiting, so several may write at once:
            // each holds a lock on the log while it appends its line.
            using (FileStream Log = new FileStream("SMSTo.log", FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                while (true)
                    try { Log.Lock(0, 1); break; } catch (IOException) { Thread.Sleep(10); }
                Log.Seek(0, SeekOrigin.End);
                byte[] Bytes = Encoding.UTF8.GetBytes(Line + Environment.NewLine);
                Log.Write(Bytes, 0, Bytes.Length);
            }
        }
    }
}
