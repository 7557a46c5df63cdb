// Stand-in for SMSTo.exe, another program of this product that sends an event's text message
// through an outside gateway. It contacts nothing: each message it is asked to send is written as
// a line to SMSTo.log beside it (the service starts it in its own folder).
//   SMSTo gateway account password text phone [apiid]
// gateway: 0 and 1 are the two named gateways, 2 any other, which also takes the API id.
using System;
using System.IO;

namespace SMSTo
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string Line = "gateway=" + args[0] + " account=" + args[1] + " password=" + args[2] + " text=" + args[3] + " phone=" + args[4];
            if (args.Length > 5)
                Line += " api=" + args[5];
            File.AppendAllText("SMSTo.log", Line + Environment.NewLine);
        }
    }
}
