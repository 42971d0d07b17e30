/*
 * Reads and deletes sales price lists, price list lines and calculated customer prices through
 * OData endpoints of the pritelin sales API, scoped to the company GUID of a BcConnect built from
 * the client state. Each method builds a URL, sends it through that connection and, for reads,
 * deserializes the JSON body with Newtonsoft. The three paging readers follow OData next links by
 * recursion. They collect pages into instance fields that a call without a nextLink resets, so
 * paged reads on one instance share that state.
 */
using System;
using System.Collections.Generic;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses
{
    public class SalesPriceFactory : Factory
    {
        /// <summary>
        /// Set only by the public constructor; on an instance made by the private constructor it
        /// stays null, and any method then fails when it uses conn.
        /// </summary>
        private BcConnect conn;
        public SalesPriceFactory(string clientState)
        {
            conn = new BcConnect(clientState);
        }
        private SalesPriceFactory()
        {

        }

        public BCSalesPriceLists GetListOfSalesPriceGroups()
        {
            // Only lists whose priceType is 'Sale' are requested, and the filter and schema
            // version travel in one query string; no next link is followed, so only the first
            // response is read.
            string endpoint = "/api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/salesPriceLists?$filter=priceType eq 'Sale' &$schemaversion=1.0";
            RestfulResponse result = conn.Get(endpoint);
            BCSalesPriceLists pricelist = null;
            pricelist = JsonConvert.DeserializeObject<BCSalesPriceLists>(result.Content);
            if (pricelist != null)
            {
                return pricelist;
            }
            return null;
        }

        public BCSalesPriceLists GetPricelistAdhocFilter()
        {
            // The filter and field selection are fixed text, so callers get only the code and id
            // of the lists this filter matches.
            string additonalParameters = "?$filter=code eq 'BOD*'&$select=code,id";
            string endpoint = "/api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/salesPriceLists" + additonalParameters;
            RestfulResponse result = conn.Get(endpoint);
            BCSalesPriceLists pricelist = null;
            pricelist = JsonConvert.DeserializeObject<BCSalesPriceLists>(result.Content);
            if (pricelist != null)
            {
                return pricelist;
            }
            return null;
        }

        public RestfulResponse DeleteSalesPriceGroups(String id)
        {
            String request = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/salesPriceLists({id})";
            // The raw response is returned without reading its body, so the caller has to check
            // its status to learn whether the delete succeeded.
            RestfulResponse result = conn.Delete(request);

            return result;
        }

        public BCSalesPriceLists GetListOfSalesPriceGroupsByAssignToNo(string assignToNo)
        {
            // assignToNo is placed between single quotes in the OData filter exactly as given.
            String request = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/salesPriceLists?$filter=assignToNo eq '{assignToNo}' &$schemaversion=1.0";
            RestfulResponse result = conn.Get(request);
            BCSalesPriceLists pricelist = null;
            pricelist = JsonConvert.DeserializeObject<BCSalesPriceLists>(result.Content); ;
            if (pricelist != null)
            {
                return pricelist;
            }
            return null;
        }

        public BCSalesPriceLines GetCatalogueLiness(string pricelistCode)
        {
            // Returns the lines of one price list from the first response only; unlike
            // GetListOfSalesPriceLines, it does not follow a next link.
            String request = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/priceListLines?$filter=priceListCode eq '{pricelistCode}' ";
            RestfulResponse result = conn.Get(request);
            BCSalesPriceLines catalogueList = null;
            catalogueList = JsonConvert.DeserializeObject<BCSalesPriceLines>(result.Content); ;
            if (catalogueList != null)
            {
                return catalogueList;
            }
            return null;
        }


        /// <summary>
        /// Collects pages for GetListOfSalesPriceLines across its recursive calls; a call with an
        /// empty nextLink replaces it with a new empty list.
        /// </summary>
        BCSalesPriceLines extendedItemList = null;
        /// <summary>
        /// A separate accumulator for GetListOfDeltaSalesPriceLines, so a delta read does not reset
        /// the list of GetListOfSalesPriceLines.
        /// </summary>
        BCSalesPriceLines extendedItemList2 = null;
        /// <summary>
        /// Get list of sales price lines
        /// </summary>
        /// <param name="groupCode"></param>
        /// <param name="nextLink"> Nextlink from response</param>
        /// <returns>BCSalesPriceLines object</returns>
        public BCSalesPriceLines GetListOfSalesPriceLines(string groupCode, string additionalParameters, string nextLink = "")
        {
            // Only the outermost call, which has no nextLink, starts a fresh list; the recursive
            // calls add to that same list.
            if (string.IsNullOrEmpty(nextLink))
            {
                extendedItemList = new BCSalesPriceLines();
                extendedItemList.value = new List<BCSalesPriceLine>();
            }

            string endpoint = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/priceListLines?$filter=priceListCode eq '{groupCode}' ";
            if (!string.IsNullOrEmpty(additionalParameters))
            {
                // Extra conditions join the price list filter with 'and'. Example: groupCode "A"
                // with "status eq 'Active'" gives "$filter=priceListCode eq 'A'  and status eq
                // 'Active' &$schemaversion = 1.0".
                endpoint += " and " + additionalParameters;
            }
            endpoint += " &$schemaversion = 1.0";

            if (!string.IsNullOrEmpty(nextLink))
            {
                // On later pages the URL built above is discarded, and the server's next link,
                // passed through FixNextLink, is requested instead.
                nextLink = ValsaTor.Common.StaticVariables.FixNextLink(nextLink);
                endpoint = nextLink;
            }
            RestfulResponse result = conn.Get(endpoint);
            BCSalesPriceLines item = null;

            item = JsonConvert.DeserializeObject<BCSalesPriceLines>(result.Content);
            if (item != null && item.value != null && item.value.Count > 0)
            {

                extendedItemList.value.AddRange(item.value);
            }
            // A body that deserializes to null makes this read throw. The recursive call's return
            // value is dropped because that call fills the same field this call returns.
            if (item.odatanextLink != null)
            {
                GetListOfSalesPriceLines(groupCode, additionalParameters, item.odatanextLink);

            }
            if (extendedItemList != null)
            {
                return extendedItemList;
            }
            return null;

        }
        public BCSalesPriceLines GetListOfDeltaSalesPriceLines(string additionalParameters, string nextLink = "")
        {
            if (string.IsNullOrEmpty(nextLink))
            {
                extendedItemList2 = new BCSalesPriceLines();
                extendedItemList2.value = new List<BCSalesPriceLine>();
            }

            // additionalParameters here is the value compared with systemModifiedAt and is
            // inserted without quotes; only Active lines are read, and only pricelistCode is
            // selected.
            string endpoint = $"api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/priceListLines?$filter=systemModifiedAt gt {additionalParameters} and status eq 'Active' &$select=pricelistCode";
            endpoint += " &$schemaversion = 1.0";

            if (!string.IsNullOrEmpty(nextLink))
            {
                nextLink = ValsaTor.Common.StaticVariables.FixNextLink(nextLink);
                endpoint = nextLink;
            }
            RestfulResponse result = conn.Get(endpoint);
            BCSalesPriceLines item = null;

            item = JsonConvert.DeserializeObject<BCSalesPriceLines>(result.Content);
            if (item != null && item.value != null && item.value.Count > 0)
            {

                extendedItemList2.value.AddRange(item.value);
            }
            if (item.odatanextLink != null)
            {
                // Follows paging into extendedItemList2 the same way GetListOfSalesPriceLines
                // does.
                GetListOfDeltaSalesPriceLines(additionalParameters, item.odatanextLink);

            }
            if (extendedItemList2 != null)
            {
                return extendedItemList2;
            }
            return null;

        }
        public int GeSalesPriceLinesCount(string groupCode, string timestamp)
        {
            // The $count endpoint answers with the number as plain text, which is parsed below.
            string request = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/priceListLines/$count?$filter=priceListCode eq '{groupCode}'";
            if (!string.IsNullOrEmpty(timestamp))
            {
                // With a timestamp, only the lines modified after it are counted.
                request = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/priceListLines/$count?$filter=priceListCode eq '{groupCode}' and systemModifiedAt gt {timestamp}";
            }
            RestfulResponse result = conn.Get(request);
            if (result != null && result.IsSuccessStatusCode)
            {
                try
                {
                    return Convert.ToInt32(result.Content);
                }
                catch (Exception e)
                {

                    // A body that is not an integer counts as 0, as does a failed or null response
                    // below, so a result of 0 does not tell a failure from an empty list.
                    return 0;
                }
            }
            return 0;


        }
        /// <summary>
        /// Accumulator for GetListOfCustomerSalesPriceLines across its recursive calls; a call
        /// without a nextLink resets it.
        /// </summary>
        BcCustomerPriceListlines exentedPricelist = null;
        /// <summary>
        /// Get list of calculated customer  sales price lines
        /// </summary>
        public BcCustomerPriceListlines GetListOfCustomerSalesPriceLines(string customerNo, string qtyprices, string nextLink = "")
        {
            // Today's local date goes into the filter without quotes, so prices are calculated as
            // of the day of the call. On later pages it is not used, because the next link
            // replaces the URL.
            string postingDate = DateTime.Now.ToString("yyyy-MM-dd");

            if (string.IsNullOrEmpty(nextLink))
            {
                exentedPricelist = new BcCustomerPriceListlines();
                exentedPricelist.value = new List<BcCustomerPriceListline>();
            }

            string endpoint = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/calculatedSalesPrices?$filter=customerNo eq '{customerNo}' and postingDateFilter eq {postingDate} ";
            if (!string.IsNullOrEmpty(qtyprices))
            {
                // qtyprices is appended after a single space with no 'and', so it has to be query
                // text that is ready to use.
                endpoint += " " + qtyprices;
            }
            if (!string.IsNullOrEmpty(nextLink))
            {
                nextLink = ValsaTor.Common.StaticVariables.FixNextLink(nextLink);
                endpoint = nextLink;
            }
            RestfulResponse result = conn.Get(endpoint);
            BcCustomerPriceListlines item = null;

            item = JsonConvert.DeserializeObject<BcCustomerPriceListlines>(result.Content);
            // Unlike the other pagers, this adds value without a null check, so a null body or a
            // page with no value list throws here.
            exentedPricelist.value.AddRange(item.value);
            if (item.odatanextLink != null)
            {
                GetListOfCustomerSalesPriceLines(customerNo, qtyprices, item.odatanextLink);
            }
            return exentedPricelist;

        }

        public SalesPriceCataloguesLists GetEduSalesPriceLines()
        {
            string endpoint = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/salesPriceCataloguesLists";
            RestfulResponse result = conn.Get(endpoint);
            SalesPriceCataloguesLists item = null;

            // Sends one request with no paging and returns whatever the body deserializes to, null
            // included.
            item = JsonConvert.DeserializeObject<SalesPriceCataloguesLists>(result.Content);

            return item;

        }
    }
}
