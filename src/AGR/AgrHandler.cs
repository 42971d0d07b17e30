/*
 * Checks how recently the AGR data-warehouse staging table was refreshed and mails the result.
 * CheckAgrDwhUpdated reads the newest dwh_DatetimeRefreshed value and compares it with the local
 * clock. If the data is stale it sends a high-priority action mail, and otherwise a
 * normal-priority OK mail. Both mails use the same sender, recipient and blind copy. When the
 * query returns no rows, no mail is sent.
 */
using System;
using System.Data;
using ValsaTor.Connections;
using ValsaTor.Helpers;

namespace ValsaTor.AGR
{
    public class AgrHandler
    {
        public AgrHandler()
        {

        }

        public void CheckAgrDwhUpdated()
        {
            ConnectionManager cm = new ConnectionManager();
            DataTable dt = HelperFunctions.GetDataTable("SELECT TOP (1) [dwh_DatetimeRefreshed] " +
                               " FROM [20_stage_BC].[DKHQ_agrItem] " +
                               " ORDER BY dwh_DatetimeRefreshed desc", cm.GetAgrDwhConnection(), 600, null);
            if (dt.Rows.Count > 0)
            {
                // A NULL in this column makes Convert.ToDateTime throw, because DBNull does not
                // convert to DateTime.
                DateTime date = Convert.ToDateTime(dt.Rows[0][0]);
                var diffdays = DateTime.Now.Subtract(date);
                // TimeSpan.Days counts whole days only: a refresh 47 hours ago gives Days 1 and
                // the OK mail, while 48 hours gives 2 and the action mail.
                if (diffdays.Days > 1)
                {
                    MailSender sender = new MailSender();
                    var msg = new System.Net.Mail.MailMessage("messagebroker@company.example", "planning@company.example");
                    msg.Bcc.Add("monitoring@company.example");
                    msg.Subject = "AGR DWH is last updated " + date.ToString() + " Action needed";
                    msg.Priority = System.Net.Mail.MailPriority.High;
                    sender.SendMail(msg);
                }

                else
                {
                    MailSender sender = new MailSender();
                    var msg = new System.Net.Mail.MailMessage("messagebroker@company.example", "planning@company.example");
                    msg.Bcc.Add("monitoring@company.example");
                    msg.Subject = "AGR DWH is updated " + date.ToString() + " Data in AGR Data warehouse is OK!";
                    msg.Priority = System.Net.Mail.MailPriority.Normal;
                    sender.SendMail(msg);
                }
            }
           
        }
    }
}
