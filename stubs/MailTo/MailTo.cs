// Stand-in for MailTo.exe, another program of this product that is not in these sources. The
// service starts it to send an event's mail; it sends it over SMTP to the server and port given:
//   MailTo account displayname password server port todisplayname toaddress subject body...
// Display names and the subject come with their spaces as '_'; the body is the rest.
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;

namespace MailTo
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            MailMessage Mail = new MailMessage(new MailAddress(args[0], args[1].Replace('_', ' ')), new MailAddress(args[6], args[5].Replace('_', ' ')));
            Mail.Subject = args[7].Replace('_', ' ');
            Mail.Body = string.Join(" ", args.Skip(8));
            SmtpClient Client = new SmtpClient(args[3], int.Parse(args[4]));
            Client.Credentials = new NetworkCredential(args[0], args[2]);
            try
            {
                Client.Send(Mail);
                return 0;
            }
            catch (SmtpException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
