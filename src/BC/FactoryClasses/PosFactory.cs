/*
 * Reads and adjusts point-of-sale item inventory through a custom Business Central endpoint for
 * one client state. GetItemsFromLocation pages through a location's items. A call with no nextLink
 * resets the shared bcPosItemsInventory, and each later page is appended through a recursive call.
 * UpdateItemInventory posts one adjustment and reports only whether the call succeeded.
 */
using System;
using ValsaTor.POS.Models;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses
{
    public class PosFactory : Factory
    {
	    private readonly BcConnect conn;
	    private BcPosItemsInventory bcPosItemsInventory;

        public PosFactory(string clientState)
        {
	        conn = new BcConnect(clientState);
        }

        private PosFactory()
        {

        }

		/// <summary>
		/// Filters by both location and item number and returns the whole response collection
		/// rather than one row. It is null only when the body deserialises to null.
		/// </summary>
		public BcPosItemsInventory GetItemFromLocation(string locationCode, string itemnumber)
		{
			var url = $"/api/pritelin/pos/v1.0/companies({conn.GetCompanyGuid()})/posItemsInventory?$filter=locationCode eq '{locationCode}' and itemNo eq '{itemnumber}'";
			var inventories = JsonConvert.DeserializeObject<BcPosItemsInventory>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
			if (inventories != null) return inventories;
			return null;
		}

		/// <summary>
		/// The first call must omit nextLink, because only that call creates the list the later
		/// pages append to.
		/// </summary>
		public BcPosItemsInventory GetItemsFromLocation(string locationCode, string nextLink = "")
		{
			if (string.IsNullOrEmpty(nextLink))
			{
                bcPosItemsInventory = new BcPosItemsInventory();
                bcPosItemsInventory.value = new System.Collections.Generic.List<BCPosItemInventory>();
			}

			var url = $"/api/pritelin/pos/v1.0/companies({conn.GetCompanyGuid()})/posItemsInventory?$filter=locationCode eq '{locationCode}'";
			if (!string.IsNullOrEmpty(nextLink))
			{
				// Three environment prefixes are stripped in turn so the next link becomes a
				// relative path.
				nextLink = nextLink.Replace(Common.StaticVariables.BcBaseUrl + "ProductionNorlaNia", "");
				nextLink = nextLink.Replace(Common.StaticVariables.BcBaseUrl + "ProductionDKRetail", "");
				url = nextLink.Replace(Common.StaticVariables.BcBaseUrl + "ProductionFIRetail", "");
			}

			var list = JsonConvert.DeserializeObject<BcPosItemsInventory>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
            bcPosItemsInventory.value.AddRange(list.value);
			if (list.odatanextLink != null)
			{
				GetItemsFromLocation(locationCode, list.odatanextLink);
			}

            if(bcPosItemsInventory != null) return bcPosItemsInventory;
			return null;
		}

		/// <summary>
		/// Posts the adjustment as JSON and returns true only for a success status. Payload is
		/// filled afterwards with the same serialised body.
		/// </summary>
		public bool UpdateItemInventory(BcPosItemInventory inventoryAdjustment)
        {
			var url = $"/api/pritelin/pos/v1.0/companies({conn.GetCompanyGuid()})/posAdjustItemInventories";

			var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(inventoryAdjustment), System.Text.Encoding.UTF8, "application/json");

			var res = conn.Post(url, new System.Collections.Generic.List<string[]>(), "json", content, new System.Collections.Generic.List<string[]>());
			res.Payload = JsonConvert.SerializeObject(inventoryAdjustment);
			if (!res.IsSuccessStatusCode) return false;
			return true;
		}
    }
}
