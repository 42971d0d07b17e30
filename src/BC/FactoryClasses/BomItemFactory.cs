using System.Collections.Generic;
using ValsaTor.BC.Models.Responses;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses
{
    /// <summary>
    /// Reads the bill-of-materials lines of the company named by the client state.
    /// </summary>
    public class BomItemFactory : Factory
    {
        private BcConnect conn;

        public BomItemFactory(string clientState)
        {
            conn = new BcConnect(clientState);
        }

        /// <summary>
        /// All BOM lines, following the next links until the last page.
        /// </summary>
        public BcBomItems GetAllBomItems()
        {
            var all = new BcBomItems { value = new List<BcBomItem>() };
            string resource = "/api/pritelin/pim/v1.0/companies(" + conn.GetCompanyGuid() + ")/bomItems";
            while (resource != null)
            {
                var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
                var page = JsonConvert.DeserializeObject<BcBomItems>(requestresult.Content);
                all.value.AddRange(page.value);
                resource = page.odatanextLink == null ? null : Common.StaticVariables.FixNextLink(page.odatanextLink);
            }

            return all;
        }
    }
}
