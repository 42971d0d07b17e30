/*
 * One page of customers. While odatanextLink is not null, a further page waits at that link;
 * BomItemFactory walks its own pages the same way.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Requests.Customer
{
    /// <summary>
    /// A page of the ERP's standard customers API.
    /// </summary>
    public class BCCustomer
    {
        public List<BcCustomerValue> value { get; set; }

        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
    }

    public class BcCustomerValue
    {
        public string id { get; set; }
        public string number { get; set; }
        public string displayName { get; set; }
        public string email { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string postalCode { get; set; }
        public string phoneNumber { get; set; }
        public string lastModifiedDateTime { get; set; }
        /// <summary>
        /// Null when the response holds no defaultDimensions.
        /// </summary>
        public List<BcDefaultDimension> defaultDimensions { get; set; }
    }

    public class BcDefaultDimension
    {
        public string dimensionCode { get; set; }
        public string dimensionValueCode { get; set; }
    }
}
