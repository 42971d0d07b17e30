/*
 * Wraps the MailMessage constructor, which takes the sender before the recipient, the reverse of
 * this method's parameter order.
 */
namespace ValsaTor.Helpers
{
    public class CreateMail
    {
        public CreateMail() { }

        public System.Net.Mail.MailMessage CreateMailMessage(string to, string from, string subject, string body)
        {
            return new System.Net.Mail.MailMessage(from, to, subject, body);
        }



    }
}
