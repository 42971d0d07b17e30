/*
 * Reads item, inventory and availability data from custom Business Central API endpoints through a
 * BcConnect for one client state. Three of the reads page through OData results. A call with no
 * nextLink resets a shared instance field and fetches the first page; while a response carries
 * @odata.nextLink, the method calls itself with that link so later pages append to the same field.
 * The field, not the return value of the recursive calls, carries the result. The single-item
 * lookups filter by item number and return the first match or null.
 */
using System;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses
{
    public class InventoryFactory : Factory
    {
	    private readonly BcConnect conn;
	    /// <summary>
	    /// These three fields collect the results of the three paging methods. Each is replaced on
	    /// a first-page call and filled by that method's recursive page calls.
	    /// </summary>
	    private BCSalesItems extendedSalesList;
	    private BCAgrSimpleItemsInventoryList extendedList;
	    private BcItemAvailabilities bcItemAvailabilities;


        public InventoryFactory(string clientState)
        {
	        conn = new BcConnect(clientState);
        }

        private InventoryFactory()
        {

        }

        public BCSalesItems GetFullListOfInventory(string nextLink = "")
        {
	        // Precondition: the first call passes no nextLink, because only that call creates the
	        // list that later pages append to.
	        if (string.IsNullOrEmpty(nextLink))
	        {
		        extendedSalesList = new BCSalesItems();
		        extendedSalesList.value = new System.Collections.Generic.List<BCSalesItem>();
	        }

	        var url = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/salesItems";
	        if (!string.IsNullOrEmpty(nextLink))
	        {
		        // The next link is absolute. Removing the base URL and environment name leaves a
		        // relative path like the one built above.
		        url = nextLink.Replace(Common.StaticVariables.BcBaseUrl + "ProductionNorlaNia", "");
	        }

	        var list = JsonConvert.DeserializeObject<BCSalesItems>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
	        // Worked example: a first page of 100 items with a nextLink, then a page of 40 without
	        // one, leaves 140 items in extendedSalesList once the recursion unwinds.
	        extendedSalesList.value.AddRange(list.value);
	        if (list.odatanextLink != null)
	        {
		        GetFullListOfInventory(list.odatanextLink);
	        }

	        // After a first-page call the field is set, so the accumulated list is what comes
	        // back.
	        if (extendedSalesList != null) return extendedSalesList;
	        return null;
        }

        /// <summary>
        /// Same paging scheme, filtered to one location code. The filter is built only for the
        /// first page; later pages follow the server's link.
        /// </summary>
        public BCAgrSimpleItemsInventoryList GetFullListOfInventoryFromAgrEndpoint(string locationcode, string nextLink = "")
        {
	        if (string.IsNullOrEmpty(nextLink))
	        {
		        extendedList = new BCAgrSimpleItemsInventoryList();
		        extendedList.value = new System.Collections.Generic.List<BCAgrSimpleItemsInventory>();
	        }

	        var url = $"/api/pritelin/agr/v1.0/companies({conn.GetCompanyGuid()})/agrSimpleItemsInventory?$filter=locationCode eq '{locationcode}'";
	        if (!string.IsNullOrEmpty(nextLink))
	        {
		        // Two environment prefixes are stripped in turn; a link from any other base stays
		        // absolute.
		        url = nextLink.Replace(Common.StaticVariables.BcBaseUrl + "ProductionNorlaNia", "");
		        url = url.Replace(Common.StaticVariables.BcBaseUrl + "Test-ProdNorlaNia2026", "");
	        }

	        var list = JsonConvert.DeserializeObject<BCAgrSimpleItemsInventoryList>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
	        extendedList.value.AddRange(list.value);
	        if (list.odatanextLink != null)
	        {
		        GetFullListOfInventoryFromAgrEndpoint(locationcode, list.odatanextLink);
	        }

	        if (extendedList != null) return extendedList;
	        return null;
        }

		public BCSalesItem GetInventoryByItemnumber(string itemnumber)
		{
			var url = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/salesItems?$filter=no eq '{itemnumber}'";
			var salesItemsList = JsonConvert.DeserializeObject<BCSalesItems>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
			// Returns null if the filter matches nothing.
			if (salesItemsList != null && salesItemsList.value.Count > 0) return salesItemsList.value[0];
			return null;
		}

        /// <summary>
        /// Starts a fresh paged read by calling with no nextLink, which resets the accumulator.
        /// </summary>
        public BcItemAvailabilities GetAllItemAvailabilities()
        {
	        return GetItemAvailabilities();
        }

        public BcItemAvailabilities GetItemAvailabilities(string nextLink = "")
        {
	        if (string.IsNullOrEmpty(nextLink))
	        {
		        bcItemAvailabilities = new BcItemAvailabilities();
		        bcItemAvailabilities.value = new System.Collections.Generic.List<BcItemAvailability>();
	        }

	        var url = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/itemAvailabilityReps";
	        if (!string.IsNullOrEmpty(nextLink))
	        {
		        // The link is rewritten by StaticVariables.FixNextLink and then used whole as the
		        // request URL.
		        nextLink = StaticVariables.FixNextLink(nextLink);
		        url = nextLink;
	        }

	        var list = JsonConvert.DeserializeObject<BcItemAvailabilities>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
	        // Pages collect in bcItemAvailabilities; the recursive call for the next page adds its
	        // rows before this call returns.
	        bcItemAvailabilities.value.AddRange(list.value);
	        if (list.odatanextLink != null)
	        {
		        GetItemAvailabilities(list.odatanextLink);
	        }

	        if (bcItemAvailabilities != null) return bcItemAvailabilities;
	        return null;
        }

        public BcItemAvailability GetAutoItemAvailability(string itemnumber)
        {
	        // A null or empty item number returns null without sending a request.
	        if (string.IsNullOrEmpty(itemnumber)) return null;
	        // Queries the itemAvailabilityRepAdvs endpoint but maps the result into the same
	        // BcItemAvailabilities type as the plain report.
	        var url = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/itemAvailabilityRepAdvs?$filter=itemNo eq '{itemnumber}'";
	        var itemAvailabilityRep = JsonConvert.DeserializeObject<BcItemAvailabilities>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
	        // A missing or empty value list returns null.
	        if (itemAvailabilityRep != null && itemAvailabilityRep.value != null && itemAvailabilityRep.value.Count > 0) return itemAvailabilityRep.value[0];
	        return null;
        }

        public BcItemAvailability GetItemAvailabilityByItemnumber(string itemnumber)
        {
	        // Returns the first row the item filter matches, or null when the list is empty.
	        var url = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/itemAvailabilityReps?$filter=itemNo eq '{itemnumber}'";
	        var itemAvailabilityRep = JsonConvert.DeserializeObject<BcItemAvailabilities>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
	        if (itemAvailabilityRep != null && itemAvailabilityRep.value.Count > 0) return itemAvailabilityRep.value[0];
	        return null;
        }

        /// <summary>
        /// Posts a fixed request for quantity 1 at location CWH and deserialises whatever body
        /// comes back, without checking the status.
        /// </summary>
        public BCItemAvialableToPromise GetAvailableToPromiseByItemnumber(string itemnumber)
		{
			var url = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/itemAvailability";
			var anonymous = new
			{
                ItemNo = itemnumber,
				Location = "CWH",
                Qty = 1
			};
			var jsonString = JsonConvert.SerializeObject(anonymous);
			var content = new System.Net.Http.StringContent(jsonString, System.Text.Encoding.UTF8, "application/json");
			var res = conn.Post(url, new System.Collections.Generic.List<string[]>(), "json", content, new System.Collections.Generic.List<string[]>());

			// Payload is set after the call from a fresh serialisation of the same object, so it
			// matches the body that was sent.
			res.Payload = JsonConvert.SerializeObject(anonymous); //just for future logging
			return JsonConvert.DeserializeObject<BCItemAvialableToPromise>(res.Content);
		}

        /// <summary>
        /// Reads the ctpItems collection in one request and returns it whole, or null when it has
        /// no rows.
        /// </summary>
        public BCItemCapableToPromise GetCapableToPromiseCollection()
        {
			var url = $"/api/pritelin/ctp/v1.0/companies({conn.GetCompanyGuid()})/ctpItems";

			var itemCtps = JsonConvert.DeserializeObject<BCItemCapableToPromise>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
            if (itemCtps != null && itemCtps.value.Count > 0)
            {
                return itemCtps;
            }

			return null;
		}
	}
}
