// Stand-in for the LanriNia helper library (the newer name of the company helper library): its
// SqlHelper, PrinterHelper, ConnectionManager, MailManager and HttpRequestWrapper hand on to the
// CCUtilities stand-ins.
using System.Data;
using System.Data.SqlClient;

namespace LanriNia.Helpers
{
    public static class SqlHelper
    {
        public static DataTable GetDataTableMsSql(string sql, SqlConnection connection, List<SqlParameter> parameters = null)
        {
            return CCUtilities.Helpers.SqlHelper.GetDataTableMsSql(sql, connection, parameters);
        }

        public static int ExecuteNonQueryMsSql(string sql, SqlConnection connection, List<SqlParameter> parameters = null)
        {
            return CCUtilities.Helpers.SqlHelper.ExecuteNonQueryMsSql(sql, connection, parameters);
        }

        public static object ExecuteScalarMsSql(string sql, SqlConnection connection, List<SqlParameter> parameters = null)
        {
            return CCUtilities.Helpers.SqlHelper.ExecuteScalarMsSql(sql, connection, parameters);
        }
    }

    public static class PrinterHelper
    {
        public static DataTable GetCCPrinters(string column, string value)
        {
            return CCUtilities.Helpers.PrinterHelper.GetCCPrinters(column, value);
        }
    }

    public static class ConnectionManager
    {
        public static SqlConnection GetDatahubConnection()
        {
            return CCUtilities.Helpers.ConnectionManager.GetDatahubConnection();
        }
    }

    public static class MailManager
    {
        public static void SendMail(List<string> to, string subject, string body)
        {
            CCUtilities.Helpers.MailManager.SendMail(to, subject, body);
        }
    }
}

namespace LanriNia.Wrappers
{
    public class HttpRequestWrapper : CCUtilities.Wrappers.HttpRequestWrapper
    {
        public HttpRequestWrapper(string baseUrl) : base(baseUrl)
        {
        }
    }
}
