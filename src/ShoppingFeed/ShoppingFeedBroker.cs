/*
 * Runs four ShoppingFeed jobs: feed generation, inventory update, shipment advice and
 * canceled-order checks. Each job creates a new handler and calls one method on it. No state is
 * kept between calls, so the two order-status jobs each work on their own handler instance.
 */
using ValsaTor.ShoppingFeed.Handlers;
using ValsaTor.ShoppingFeed.Models;
using RestSharp;
using Serilog;
using System.Security.Cryptography;
using VaultConnector;

namespace ValsaTor.ShoppingFeed
{
    public class ShoppingFeedBroker
    {
        public void GenerateFeeds()
        {
            var handler = new ShoppingFeedFeedHandler();
            handler.GenerateFeed();
        }
        public void UpdateInventory()
        {
            var handler = new ShoppingFeedInventoryHandler();
            handler.UpdateInventory();
        }
        public void AdviseShipments()
        {
            var handler = new ShoppingFeedOrderStatusHandler();
            handler.AdviseShipments();
        }
        public void CheckForCanceledOrders()
        {
            var handler = new ShoppingFeedOrderStatusHandler();
            handler.CheckForCanceledOrders();
        }
    }
}
