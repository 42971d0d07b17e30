/*
 * Holds one customer record as string properties; with no JsonProperty attributes, Newtonsoft.Json
 * uses the property names as the JSON keys.
 */
using Newtonsoft.Json;

namespace ValsaTor.Masterdata.Models.Magento
{
    [Newtonsoft.Json.JsonObject("root")]
    public class MagentoCustomer
    {
        public string country { get; set; }
        public string type { get; set; }
        public string cc_customer { get; set; }
        public string cc_freight_free { get; set; }
        public string cc_invoice_allowed { get; set; }
        public string cc_tax_class_id { get; set; }
        public string b2bprices { get; set; }
        public string dataset { get; set; }
        public string pricelist { get; set; }
        /// <summary>
        /// last_visit is a string, not a DateTime, so its format passes through unchecked.
        /// </summary>
        public string last_visit { get; set; }
        public string website { get; set; }
        public string email { get; set; }
    }
}
