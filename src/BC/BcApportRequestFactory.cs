using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using ValsaTor.BC.Models.Requests;
using ValsaTor.Exceptions;
using ValsaTor.Helpers;
using Newtonsoft.Json;

namespace ValsaTor.BC
{
    /// <summary>
    /// Reads, answers and removes the ERP's pending requests for the warehouse (bcApportRequests).
    /// </summary>
    public class BcApportRequestFactory : FactoryClasses.Factory
    {
        private BcConnect conn;

        public BcApportRequestFactory(string clientState)
        {
            conn = new BcConnect(clientState);
        }

        private string RequestsPath => $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/bcApportRequests";

        /// <summary>
        /// The request a webhook resource names, as a one-element list; resourceId is the key in
        /// the resource. Throws ApportRequestDetailsNotFoundException when the ERP no longer holds it.
        /// </summary>
        public BcApportRequests LookupApportBcApportRequestFromResourceString(string resource, out string resourceId)
        {
            resourceId = resource.Substring(resource.LastIndexOf('(') + 1).TrimEnd(')');
            RestfulResponse result = conn.Get(resource);
            if (!result.IsSuccessStatusCode)
            {
                throw new ApportRequestDetailsNotFoundException("bcApportRequest not found: " + resource);
            }
            return new BcApportRequests { value = { JsonConvert.DeserializeObject<BcApportRequest>(result.Content) } };
        }

        /// <summary>
        /// The pending requests created since the given number of days from today (-3: the last
        /// three days).
        /// </summary>
        public BcApportRequests PullAllBcApportRequests(int days)
        {
            RestfulResponse result = conn.Get(RequestsPath + $"?$filter=systemCreatedAt ge {DateTime.UtcNow.Date.AddDays(days):yyyy-MM-ddTHH:mm:ssZ}");
            return JsonConvert.DeserializeObject<BcApportRequests>(result.Content);
        }

        public RestfulResponse DeleteApportRequest(string id)
        {
            return conn.Delete(RequestsPath + $"({id})");
        }

        /// <summary>
        /// Leaves a message on the request, which keeps it from being handled again as it is.
        /// </summary>
        public RestfulResponse PatchBcApportRequest(string id, string message)
        {
            return conn.Patch(RequestsPath + $"({id})", new List<string[]>(), "json",
                new StringContent(JsonConvert.SerializeObject(new { brokerMessage = message }), Encoding.UTF8, "application/json"), new List<string[]>());
        }
    }
}
