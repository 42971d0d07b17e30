/*
 * Pushes stock levels from the inventory view to EffectConnect. Each row becomes one update keyed
 * by item number, and all updates go in a single PATCH.
 */
using ValsaTor.EffectConnect.Models;
using System.Data;

namespace ValsaTor.EffectConnect.Handlers
{
    public class EffectConnectInventoryHandler
    {
        private EffectConnectRequestWrapper RequestWrapper { get; set; }

        public EffectConnectInventoryHandler()
        {
            RequestWrapper = new EffectConnectRequestWrapper();
        }

        public async Task UpdateInventory()
        {
            var query = @"SELECT [Itemnumber], [Inventory]
                           FROM [DatahubSubscriber_EffectConnect].[dbo].[vInventory]";

            var updateRequests = new List<EffectConnectUpdateInventoryRequest>();
            var inventories = CCUtilities.Helpers.SqlHelper.GetDataTableMsSql(query,
                        CCUtilities.Helpers.ConnectionManager.GetDatahubConnection());

            foreach (System.Data.DataRow inventory in inventories.Rows)
            {
                var updateRequest = new EffectConnectUpdateInventoryRequest();
                // The identifier type tells the API that Itemnumber is a product API identifier.
                updateRequest.Identifier = new EffectConnectUpdateInventoryRequestIdentifier("PRODUCT_API_IDENTIFIER", inventory.Field<string>("Itemnumber"));
                // Field<int> requires the Inventory column to be a non-null int. A DBNull value
                // throws InvalidCastException.
                updateRequest.Stock = inventory.Field<int>("Inventory");
                updateRequests.Add(updateRequest);
            }

            await RequestWrapper.UpdateInventory(updateRequests);
        }
    }
}
