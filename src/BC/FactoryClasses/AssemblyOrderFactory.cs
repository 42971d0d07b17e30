using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.BC;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses
{
    /// <summary>
    /// Reads assembly orders and books the warehouse's pick and completion confirmations on them
    /// through the warehouse API.
    /// </summary>
    public class AssemblyOrderFactory : Factory
    {
        private BcConnect conn;

        public AssemblyOrderFactory(string clientState)
        {
            conn = new BcConnect(clientState);
        }

        /// <summary>
        /// The assembly order with its lines, or null when the ERP does not return it.
        /// </summary>
        public BCAssemblyOrder GetAssemblyOrderByID(string id)
        {
            string request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/assemblyOrders({id})?$expand=assemblyLines";
            RestfulResponse result = conn.Get(request);
            if (!result.IsSuccessStatusCode)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<BCAssemblyOrder>(result.Content);
        }

        /// <summary>
        /// Books each picked line (T7) as a confirmation of its assembly order; one response per line.
        /// </summary>
        public List<RestfulResponse> UpdateAssemblyOrder(List<BCAssemblyOrderConfirmed> confirmations)
        {
            string request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/assemblyOrderConfirmations";
            return confirmations.Select(confirmation => conn.Post(request, new List<string[]>(), "json",
                new StringContent(JsonConvert.SerializeObject(confirmation), Encoding.UTF8, "application/json"))).ToList();
        }

        /// <summary>
        /// Completes the assembly order (T17) with the confirmed quantities of its lines.
        /// </summary>
        public RestfulResponse PostAssemblyOrderCompleteWithQuantity(List<BCAssemblyOrderConfirmed> confirmations)
        {
            string request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/assemblyOrderCompletions";
            return conn.Post(request, new List<string[]>(), "json",
                new StringContent(JsonConvert.SerializeObject(new { order = confirmations.FirstOrDefault()?.Order, lines = confirmations }), Encoding.UTF8, "application/json"));
        }
    }
}
