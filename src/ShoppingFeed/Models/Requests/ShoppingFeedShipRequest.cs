/*
 * Request body that reports orders as shipped, serialized by Json.NET as an "order" array. Each
 * order carries carrier and tracking data, the lines and quantities shipped, optional return
 * tracking and a warehouse id.
 */
using Newtonsoft.Json;

namespace ValsaTor.ShoppingFeed.Models.Requests
{
    public class ShoppingFeedShipRequest
    {
        [JsonProperty("order")]
        public ShoppingFeedShipRequestOrder[] Orders { get; set; }
    }

    public class ShoppingFeedShipRequestOrder
    {
        [JsonProperty("id")]
        public long ID { get; set; }

        [JsonProperty("carrier")]
        public string Carrier { get; set; }

        [JsonProperty("trackingLink")]
        public string TrackingLink { get; set; }

        [JsonProperty("trackingNumber")]
        public string TrackingNumber { get; set; }

        /// <summary>
        /// Each item pairs an order line id with the quantity shipped for that line.
        /// </summary>
        [JsonProperty("items")]
        public ShoppingFeedShipRequestItem[] Items { get; set; }

        /// <summary>
        /// Nested object carrying the return carrier and tracking number, separate from the
        /// outgoing tracking fields above.
        /// </summary>
        [JsonProperty("returnInfo")]
        public Returninfo ReturnInfo { get; set; }

        [JsonProperty("warehouseId")]
        public string WarehouseId { get; set; }
    }

    public class Returninfo
    {
        [JsonProperty("carrier")]
        public string Carrier { get; set; }

        [JsonProperty("trackingNumber")]
        public string TrackingNumber { get; set; }
    }

    public class ShoppingFeedShipRequestItem
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }
    }
}
