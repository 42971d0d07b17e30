/*
 * Sends a prepared message over SMTP with SSL, always as an HTML body. The host and port are read
 * from the secret store on each call.
 */
using System.Net;
using System.Net.Mail;

namespace ValsaTor.Helpers
{
    public class MailSender
    {
        public MailSender()
        {
        }

        public string SendMail(MailMessage mail)
        {
            var client = new SmtpClient(VaultConnector.SecretsConnector.GetSecretValue("Mail-SmtpHost"));

            mail.IsBodyHtml = true;

            // A port secret that is not an integer throws a FormatException here. Send errors also
            // reach the caller, so "Sent" is returned only after a successful send.
            client.Port = int.Parse(VaultConnector.SecretsConnector.GetSecretValue("Mail-SmtpPort"));
            client.Credentials = new NetworkCredential("<SMTP_USERNAME>", "<SMTP_PASSWORD>");
            client.EnableSsl = true;

            client.Send(mail);

            return "Sent";
        }
    }
}
