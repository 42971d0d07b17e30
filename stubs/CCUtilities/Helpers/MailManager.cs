// Stand-in for CCUtilities.Helpers.MailManager (company helper library): sends a plain mail over
// SMTP; server and sender come from the secrets "Mail-SmtpHost", "Mail-SmtpPort" and "Mail-From".
using System.Net.Mail;
using VaultConnector;

namespace CCUtilities.Helpers
{
    public static class MailManager
    {
        public static void SendMail(List<string> to, string subject, string body)
        {
            using var message = new MailMessage { From = new MailAddress(SecretsConnector.GetSecretValue("Mail-From")), Subject = subject, Body = body, IsBodyHtml = true };
            to.ForEach(message.To.Add);
            using var client = new SmtpClient(SecretsConnector.GetSecretValue("Mail-SmtpHost"), int.Parse(SecretsConnector.GetSecretValue("Mail-SmtpPort") ?? "25"));
            client.Send(message);
        }
    }
}
