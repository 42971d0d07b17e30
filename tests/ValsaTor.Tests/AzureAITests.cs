/*
 * Checks that ConnectAsync copies each order-mapping row it holds into the ordermappinglog table.
 * The feed is built without its constructor and given a one-row DataTable through its private
 * _orderMappings field. Its table calls reach a local listener on port 10002, whose recorded
 * requests the assertion reads.
 */
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using ValsaTor.AzureAI.datastorage;
using Xunit;

namespace ValsaTor.Tests
{
    public class AzureAITests
    {
        /// <summary>
        /// azureai ConnectAsync (also order feedAIdatastorage): each order-mapping row read at
        /// start becomes an entity of the ordermappinglog table, keyed by its ID in one partition.
        /// </summary>
        [Fact]
        public async Task ConnectAsync_AddsEachOrderMappingAsATableEntity()
        {
            var rows = new DataTable();
            rows.Columns.AddRange(new[] { "ID", "OrderNumber", "CustomerRef", "InDocument", "OutDocument" }.Select(c => new DataColumn(c)).ToArray());
            rows.Columns.Add("Timestamp", typeof(DateTime));
            rows.Rows.Add("17", "SO-100", "REF-1", "in.xml", "out.json", new DateTime(2026, 12, 1, 8, 0, 0));
            // Skipping the constructor leaves every other field at its default, so ConnectAsync
            // sees only the one row set by reflection below.
            var feed = (FeedAzureDatastorage)RuntimeHelpers.GetUninitializedObject(typeof(FeedAzureDatastorage));
            typeof(FeedAzureDatastorage).GetField("_orderMappings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(feed, rows);
            using var storage = new LocalApi(10002, path => "", 204);

            await feed.ConnectAsync();

            var entity = JObject.Parse(storage.Requests.Single(r => r.Method == "POST" && r.Path.StartsWith("/devstoreaccount1/ordermappinglog")).Body);
            // The ID 17 becomes the RowKey, and the other columns come back under lower-cased
            // names, for example OrderNumber as ordernumber.
            Assert.Equal(("ordermapping", "17", "SO-100", "REF-1", "in.xml", "out.json"),
                ((string)entity["PartitionKey"], (string)entity["RowKey"], (string)entity["ordernumber"], (string)entity["customerref"], (string)entity["indocument"], (string)entity["outdocument"]));
        }
    }
}
