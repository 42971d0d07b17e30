/*
 * Maps one OData inventory entry: item number, location, base unit and the inventory quantity as a
 * double, together with the entity's etag.
 */
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    public class BCAgrSimpleItemsInventory    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string itemNo { get; set; }
        public string locationCode { get; set; }
        public string baseUnitOfMeasure { get; set; }
        public double inventory { get; set; }
    }
}
