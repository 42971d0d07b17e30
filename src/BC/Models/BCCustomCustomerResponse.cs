/*
 * Wraps an OData collection response: the context string and the BCCustomCustomer records under
 * value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models
{
    public class BCCustomCustomerResponse
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        public List<BCCustomCustomer> value { get; set; }
    }
}
