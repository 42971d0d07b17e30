/*
 * Posts POS sales transactions to the pritelin pos API one order at a time, then updates a Datahub
 * staging table in SQL Server to match each outcome. After a successful post, the staging rows of
 * the order's lines and of the order itself are deleted. After a failed post, the same rows get
 * the response body written into ErrorMessage. The SQL connection string is read from a vault
 * secret once per call, and each order opens its own SQL connection.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using ValsaTor.Helpers;
using ValsaTor.POS.Models;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses
{
    public class TransactionFactory
    {
        private BcConnect conn;

        private TransactionFactory()
        {

        }
        public TransactionFactory(string clientState)
        {
            conn = new BcConnect(clientState);

        }

        /// <summary>
        /// Returns true whenever the loop finishes, since failures of single orders show only in
        /// the staging table and the log. An exception thrown inside the loop ends the method, so
        /// the orders after that one are not posted.
        /// </summary>
        public bool PostTransaction(List<BcOrderFromDdDv2> orders)
        {
            string connectionString = VaultConnector.SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString");



            foreach (BcOrderFromDdDv2 order in orders)
            {


                string endpoint = $"/api/pritelin/pos/v1.0/companies({conn.GetCompanyGuid()})/posSalesTransactionsBuffer" +
                    $"?$expand=posSalesTransLinesBuffer";
                // Null properties are left out of the JSON instead of being sent as null.
                var request = new StringContent(
    JsonConvert.SerializeObject(order, Formatting.None, new JsonSerializerSettings
    {
        NullValueHandling = NullValueHandling.Ignore
    }),
    Encoding.UTF8,
    "application/json"
);
                RestfulResponse result = conn.Post(endpoint, new List<string[]>(), "json", request, new List<string[]>());
                // The body is deserialized only after a successful post, so an error body need
                // not parse as this type.
                BcOrderResponseDdD orderResponse = result.IsSuccessStatusCode ? JsonConvert.DeserializeObject<BcOrderResponseDdD>(result.Content) : null;
                string guid = orderResponse?.id;
                if (result.IsSuccessStatusCode)
                {

                    // The SQL work runs only after the API has accepted the order, so a staging
                    // row is deleted only once its data has been posted.
                    using (var dbconn = new System.Data.SqlClient.SqlConnection(connectionString))
                    {
                        dbconn.Open();
                        foreach (posSalesTransLinesBuffer line in order.posSalesTransLinesBuffer)
                        {
                            // Lines with a row id of 0 or no source table have no staging row to
                            // match, so they are skipped.
                            if (line.dataHubRowId != 0 && line.dataHubSourceTable != null)
                            {
                                string sqlQuery = "DELETE FROM [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] WHERE SourceTable = @dataHubSourceTable AND SourceRowID=@dataHubRowId";
                                if (line.transactiontype == 30)
                                {
                                    sqlQuery = "DELETE FROM [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] WHERE SourceTable = @dataHubSourceTable AND SourceRowID=@dataHubRowId";
                                }

                                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sqlQuery, dbconn))
                                {
                                    // The values go in as parameters, so source table names are
                                    // not spliced into the SQL text.
                                    command.Parameters.AddWithValue("@dataHubSourceTable", line.dataHubSourceTable);
                                    command.Parameters.AddWithValue("@dataHubRowId", line.dataHubRowId);
                                    command.ExecuteNonQuery();
                                }
                            }

                        }

                        // Orders of type 650 are matched on the fixed source table
                        // 'DddGiftCertificate' instead of the order's own dataHubSourceTable.
                        if (order.transactiontype == 650)
                        {
                            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("DELETE FROM [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] WHERE SourceTable='DddGiftCertificate' AND SourceRowID=@dataHubRowId", dbconn))
                            {
                                command.Parameters.AddWithValue("@dataHubRowId", order.dataHubRowId);
                                command.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("DELETE FROM [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] WHERE SourceTable = @dataHubSourceTable AND SourceRowID = @dataHubRowId", dbconn))
                            {
                                command.Parameters.AddWithValue("@dataHubSourceTable", order.dataHubSourceTable);
                                command.Parameters.AddWithValue("@dataHubRowId", order.dataHubRowId);
                                command.ExecuteNonQuery();
                            }
                        }

                        Serilog.Log.Information("Success: " + order.transactionNo + " submitted successfully.");
                    }

                }
                else
                {

                    // On failure the rows are kept and marked with the error instead of being
                    // deleted; each failed attempt overwrites ErrorMessage on every matched row.
                    using (var dbconn = new System.Data.SqlClient.SqlConnection(connectionString))
                    {
                        dbconn.Open();
                        foreach (posSalesTransLinesBuffer line in order.posSalesTransLinesBuffer)
                        {
                            if (line.dataHubRowId != 0 && line.dataHubSourceTable != null)
                            {
                                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("UPDATE [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] SET ErrorMessage=@error WHERE SourceTable = @dataHubSourceTable AND SourceRowID=@dataHubRowId", dbconn))
                                {
                                    command.Parameters.AddWithValue("@dataHubSourceTable", line.dataHubSourceTable);
                                    command.Parameters.AddWithValue("@dataHubRowId", line.dataHubRowId);
                                    // result.Content, the body the API returned for the failed
                                    // post, is stored as the message.
                                    command.Parameters.AddWithValue("@error", result.Content);
                                    command.ExecuteNonQuery();
                                }
                            }
                        }

                        // The header row is chosen with the same type 650 rule as in the success
                        // branch.
                        if (order.transactiontype == 650)
                        {
                            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("UPDATE [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] SET ErrorMessage=@error WHERE SourceTable='DddGiftCertificate' AND SourceRowID=@dataHubRowId", dbconn))
                            {
                                command.Parameters.AddWithValue("@dataHubRowId", order.dataHubRowId);
                                command.Parameters.AddWithValue("@error", result.Content);
                                command.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("UPDATE [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] SET ErrorMessage=@error WHERE SourceTable = @dataHubSourceTable AND SourceRowID=@dataHubRowId", dbconn))
                            {
                                command.Parameters.AddWithValue("@dataHubSourceTable", order.dataHubSourceTable);
                                command.Parameters.AddWithValue("@dataHubRowId", order.dataHubRowId);
                                command.Parameters.AddWithValue("@error", result.Content);
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    Serilog.Log.Information("Failure: " + order.transactionNo + " failed during submit.");
                }


            }





            return true;
        }
    }
}
