// Stand-in: a small working replacement for the Provance.Emailer library, which no registry
// serves. It builds the mail and hands it to System.Net.Mail.SmtpClient, which delivers it as an
// .eml file into the folder named by the LC_MAIL_DIR environment variable, as no mail server runs
// here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Provance.Emailer.Emailer
{
    public class Emailer
    {
        private const string DefaultFromAddress = "autoinvestor@localhost";

        public async Task CreateAndSendEmail(string toAddress, string toName, string subject, string body,
            string fromAddress = null, string fromName = null, IEnumerable<string> attachmentPaths = null, bool isBodyHtml = true)
        {
            using (var message = new MailMessage(new MailAddress(fromAddress ?? DefaultFromAddress, fromName), new MailAddress(toAddress, toName)))
            using (var client = new SmtpClient())
            {
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = isBodyHtml;
                foreach (var path in attachmentPaths ?? new string[0])
                {
                    message.Attachments.Add(new Attachment(path));
                }

                // Mono ignores the mailSettings of the config file, so the pickup folder is set here.
                var mailDirectory = Environment.GetEnvironmentVariable("LC_MAIL_DIR") ?? Path.Combine(Path.GetTempPath(), "lcautoinvestor-mail");
                Directory.CreateDirectory(mailDirectory);
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = mailDirectory;

                await client.SendMailAsync(message);
            }
        }
    }
}
