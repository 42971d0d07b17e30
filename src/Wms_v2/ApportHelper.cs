/*
 * Looks up an item number in the AutostoreProducts table and returns the stored ExtProductID when
 * a row is found.
 */
using ValsaTor.BC;
using CCUtilities.Helpers;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing.Imaging;

namespace ValsaTor.Wms_v2
{
    public static class ApportHelper
    {
        public static string GetAutostoreItemnumber(string itemnumber)
        {
            string query = @"SELECT TOP (1) [ExtProductID] FROM [DatahubMaster].[masterdb].[AutostoreProducts] where ExtProductID=@itemnumber";

            List<SqlParameter> parameters = new List<SqlParameter>
                {
                        new SqlParameter("@itemnumber",itemnumber ?? "")
                };

            var dt = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
            // When there is no row, the input itself is returned, including null.
            if (dt.Rows.Count == 1)
            {
                return dt.Rows[0][0].ToString();
            }
            else
            {
                return itemnumber;
            }
        }
    }
}
