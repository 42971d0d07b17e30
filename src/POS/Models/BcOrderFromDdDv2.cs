/*
 * Shapes an order and its lines for JSON output with Newtonsoft.Json: a BcOrderFromDdDv2 header
 * holds a list of posSalesTransLinesBuffer lines. Properties marked JsonIgnore carry source
 * bookkeeping and amounts that stay on the object but are never written to the JSON. Properties
 * marked with NullValueHandling.Ignore are left out of the output when null, instead of being
 * written as null.
 */
namespace ValsaTor.POS.Models
{
    public class BcOrderFromDdDv2
    {
        [Newtonsoft.Json.JsonIgnore]
        public int dataHubRowId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string dataHubSourceTable { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public int PosNo { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string RecieptNo { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public int transactiontype { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public decimal? amount { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string RegisterNo { get; set; }

        public string transactionNo { get; set; }
        public string storeNo { get; set; }
        public string locationCode { get; set; }
        public string date { get; set; }
        public string customerNo { get; set; }

        /// <summary>
        /// When customerContact is null, the key is left out of the JSON entirely, so an order with
        /// no contact sends no customerContact key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string customerContact { get; set;}
        /// <summary>
        /// Serialized under the key posSalesTransLinesBuffer, the same text as the line class name.
        /// This property sets no null handling of its own, so a null list is written as null.
        /// </summary>
        public List<posSalesTransLinesBuffer> posSalesTransLinesBuffer { get; set; }
    }

    public class posSalesTransLinesBuffer
    {
        [Newtonsoft.Json.JsonIgnore]
        public int dataHubRowId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string dataHubSourceTable { get; set;}

        [Newtonsoft.Json.JsonIgnore]
        public int PosNo { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string RecieptNo { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public int transactiontype { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string date { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string customerNo { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string customText { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool GL { get; set; }
        public string transactionNo { get; set; }
        public string storeNo { get; set; }
        public int lineNo { get; set; }
        public string lineType { get; set; }
        public string no { get; set; }
        public string paymentType { get; set; }
        public decimal discount { get; set; }
        public decimal quantity { get; set; }

        /// <summary>
        /// A null payAmount or amount is dropped from the line's JSON. vatAmount, declared between
        /// them, is never written at all.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(
           NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal? payAmount { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public decimal? vatAmount { get; set; }

        [Newtonsoft.Json.JsonProperty(
           NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal? amount { get; set; }

        [Newtonsoft.Json.JsonProperty(
           NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string unitOfMeasure { get; set; }
    }
}
