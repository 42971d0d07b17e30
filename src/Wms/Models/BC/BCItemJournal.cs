/*
 * Json.NET model of one item journal line, giving posting date, item, quantity, source and target
 * location codes and a free-text note.
 */
using Newtonsoft.Json;

namespace ValsaTor.Wms.Models.BC
{
    [JsonObject("Rootobject")]
    public class BCItemJournal
    {
        public int diffType { get; set; }
        public string postingDate { get; set; }
        public string itemNo { get; set; }
        public double quantity { get; set; }
        public string locationCode { get; set; }
        public string newLocationCode { get; set; }
        public string info { get; set; }
    }
}
