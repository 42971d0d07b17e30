/*
 * Copies recent order-mapping log rows from SQL into an Azure Table. The constructor loads the 100
 * newest rows by Timestamp once, so ConnectAsync uploads that snapshot rather than data read at
 * call time. ConnectAsync creates the table if it is absent, then inserts one entity per row.
 * Every entity goes under partition ordermapping, with the row ID as the row key, and rows whose
 * key already exists are skipped.
 */
namespace ValsaTor.AzureAI.datastorage
{
    using System.Data;
    using System.Globalization;
    using Azure.Data.Tables;
    using ValsaTor.Helpers;
    public sealed class FeedAzureDatastorage
    {
        private const string TableName = "ordermappinglog";
        /// <summary>
        /// Read once, on first use of the type; if the vault lookup fails, every use of the class
        /// throws TypeInitializationException.
        /// </summary>
        private static readonly string StorageConnectionString = VaultConnector.SecretsConnector.GetSecretValue("AzureAI-Storage-ConnectionString");
        private readonly DataTable _orderMappings;

        public FeedAzureDatastorage()
        {
            DBFacade facade = new DBFacade(false);
            this._orderMappings = facade.GetDataTable("SELECT TOP (100) [ID]\r\n    ,[OrderNumber]\r\n    ,[CustomerRef]\r\n    ,[CustomerName]\r\n    ,[Timestamp]\r\n    ,[InDocument]\r\n    ,[OutDocument]\r\nFROM [ValsaTor].[orderbroker].[OrderMappingLog]\r\nORDER BY Timestamp DESC", null);
        }

        public async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            Console.WriteLine("START");
            TableClient tableClient = new TableClient(StorageConnectionString, TableName);
            await tableClient.CreateIfNotExistsAsync(cancellationToken);
            Console.WriteLine("Table name is: " + tableClient.Name);
            foreach (DataRow row in this._orderMappings.Rows)
            {
                string rowKey = Convert.ToString(row["ID"], CultureInfo.InvariantCulture) ?? throw new InvalidOperationException("An order-mapping row did not contain an ID.");
                // DateTimeOffset treats a DateTime of unspecified kind as local time, so the
                // offset comes from this machine's time zone.
                DateTime timestamp = Convert.ToDateTime(row["Timestamp"], CultureInfo.InvariantCulture);
                // Partition key and row key together identify the entity, so rerunning with the
                // same IDs reaches the 409 branch instead of adding duplicates.
                TableEntity orderMapping = new TableEntity("ordermapping", rowKey)
                {
                    Timestamp = new DateTimeOffset(timestamp),
                };
                orderMapping["ordernumber"] = row["OrderNumber"].ToString() ?? string.Empty;
                orderMapping["customerref"] = row["CustomerRef"].ToString() ?? string.Empty;
                orderMapping["indocument"] = row["InDocument"].ToString() ?? string.Empty;
                orderMapping["outdocument"] = row["OutDocument"].ToString() ?? string.Empty;
                try
                {
                    await tableClient.AddEntityAsync(orderMapping, cancellationToken);
                }
                catch (global::Azure.RequestFailedException ex) when (ex.Status == 409)
                {
                    Console.WriteLine($"Entity '{orderMapping.PartitionKey}/{orderMapping.RowKey}' already exists.");
                }
            }

            Console.WriteLine("Records Inserted");
            Console.WriteLine("END");
        }
    }
}
