/*
 * A print request for one document, naming the document id and type, the host, the printer and the
 * label format. JsonProperty maps each PascalCase property to a snake_case key, so the C# names
 * can change without altering the JSON.
 */
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmondoPrintJob
    {
        public ShipmondoPrintJob() { }

        [JsonProperty(PropertyName = "document_id")]
        public int DocumentId { get; set; }
        [JsonProperty(PropertyName = "document_type")]
        public string DocumentType { get; set; }
        [JsonProperty(PropertyName = "host_name")]
        public string HostName { get; set; }
        [JsonProperty(PropertyName = "printer_name")]
        public string PrinterName { get; set; }
        [JsonProperty(PropertyName = "label_format")]
        public string LabelFormat { get; set; }
    }
}
