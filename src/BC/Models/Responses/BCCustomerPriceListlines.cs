/*
 * Describes a paged OData list of customer price list lines. The wrapper holds the context, the
 * next-page link and the lines. Each line has customer and group filter fields, the price list and
 * source, validity dates, a minimum quantity, the discount and the sales prices.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValsaTor.BC.Models.Responses
{
    [JsonObject("Root")]
    public class BcCustomerPriceListlines
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        /// <summary>
        /// When present, this is the URL of the next page under OData; it is null on a response
        /// that omits it.
        /// </summary>
        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
        public List<BcCustomerPriceListline> value { get; set; }
    }

    [JsonObject("Value")]
    public class BcCustomerPriceListline
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string customerPriceGroupFilter { get; set; }
        public string customerDiscountGroupFilter { get; set; }
        public string customerNo { get; set; }
        public string postingDateFilter { get; set; }
        public string no { get; set; }
        public string description { get; set; }
        public string priceCalculationMethod { get; set; }
        public string priceListCode { get; set; }
        public string priceSourceType { get; set; }
        /// <summary>
        /// minQuantity and discount are ints while the prices are doubles, so only whole numbers
        /// map to the first two.
        /// </summary>
        public int minQuantity { get; set; }
        public bool discountLineAllowed { get; set; }
        /// <summary>
        /// startDate and endingDate are strings, so they are not parsed as dates: they keep the raw
        /// JSON text, and an absent key leaves them null.
        /// </summary>
        public string startDate { get; set; }
        public string endingDate { get; set; }
        public double salesPrice { get; set; }
        public string discountListCode { get; set; }
        public int discount { get; set; }
        public double calculatedSalesPrice { get; set; }
    }
}
