/*
 * Sends current stock levels to the remote service in batches. UpdateInventory reads every item
 * and its quantity from the inventory view. GetInventoryRequests packs them into requests of at
 * most 100 entries, and SendInventoryRequests passes each request to
 * ShoppingFeedRequestWrapper.UpdateInventory one after another.
 */
using ValsaTor.Helpers;
using ValsaTor.ShoppingFeed.Models;
using System;
using System.Collections.Generic;
using System.Data;

namespace ValsaTor.ShoppingFeed.Handlers
{
    public class ShoppingFeedInventoryHandler
    {
        private ShoppingFeedRequestWrapper RequestWrapper { get; set; }
        private DBFacade DBFacade { get; set; }

        public ShoppingFeedInventoryHandler()
        {
            RequestWrapper = new ShoppingFeedRequestWrapper();
            DBFacade = new DBFacade(false);
        }

        public void UpdateInventory()
        {
            SendInventoryRequests(GetInventoryRequests());
        }

        private List<ShoppingFeedInventoryRequest> GetInventoryRequests()
        {
            List<ShoppingFeedInventoryRequest> requests = new List<ShoppingFeedInventoryRequest>();

            string sql = "SELECT [Itemnumber], [Inventory] FROM [DatahubSubscriber_FullDatasets].[shoppingfeed].[vInventory]";
            DataTable items = DBFacade.GetDataTable(sql, null);

            // Fill requests with 100 products each
            int collectionCounter = 0;
            ShoppingFeedInventoryRequest collector = new ShoppingFeedInventoryRequest();
            collector.Inventory = new List<ShoppingFeedInventory>();

            foreach (DataRow item in items.Rows)
            {
                // The counter reaches 100 after the hundredth item, so the 101st item first closes
                // the full batch. Example: 250 rows give batches of 100, 100 and 50.
                if (collectionCounter > 99)
                {
                    collectionCounter = 0;
                    requests.Add(collector);
                    collector = new ShoppingFeedInventoryRequest();
                    collector.Inventory = new List<ShoppingFeedInventory>();
                }

                // Convert.ToInt32 accepts any numeric column type, but a database null in
                // Inventory makes it throw InvalidCastException.
                collector.Inventory.Add(new ShoppingFeedInventory { Reference = item.Field<String>("Itemnumber"), Quantity = Convert.ToInt32(item["Inventory"]) });

                collectionCounter++;
            }

            // The collector is only emptied when a further item follows, so it is empty here only
            // when the view returned no rows; in that case no request is sent.
            if (collector.Inventory.Count != 0)
            {
                requests.Add(collector);
            }
            

            return requests;
        }

        private void SendInventoryRequests(List<ShoppingFeedInventoryRequest> requests)
        {
            // Requests go out in list order, one call per batch.
            foreach (ShoppingFeedInventoryRequest request in requests)
            {
                RequestWrapper.UpdateInventory(request);
            }
        } 
        
        
    }
}
