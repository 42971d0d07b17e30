/*
 * Works out the next catalogue number for a debtor reference and document id by reading the
 * catalogue log.
 */
using ValsaTor.Helpers;

namespace ValsaTor.Catalogues.Helpers;

public class CatalogueHelper
{


    /*Returns next catlaog number for specified Debtor reference and document id */
    public static int GetDocuemntNumber(string debref, string docid, bool istest)
    {
        // Test runs get 0 and never query the database.
        if (istest) return 0;

        // Only rows not marked as test count. ISNULL turns a missing maximum into 1, so the first
        // real catalogue gets 2, and a logged maximum of 5 gives 6.
        var sql =
            $"SELECT isnull(max([KatalogNumber]),1)  FROM[DatahubMaster].[masterdb].[PricatCatalogLog]  where testMarked=0 and docid = '{EscapeSqlLiteral(docid)}' and debref = '{EscapeSqlLiteral(debref)}'";
        var db = new DBFacade(false);
        var dt = db.GetDataTable(sql);
        if (dt.Rows.Count > 0) return Convert.ToInt32(dt.Rows[0][0]) + 1;

        return 1;
    }

    private static string EscapeSqlLiteral(string value)
    {
        // Null becomes empty, and each single quote is doubled so the value stays inside its
        // quoted literal.
        return (value ?? string.Empty).Replace("'", "''");
    }
}
