/*
 * Wraps the EffectConnect REST API for the handlers in this program. The constructor builds a
 * single HTTP client from secret-store values, with a system-name header, OAuth client credentials
 * for a fixed scope list and rate limiting tied to a response header. Each method then maps one
 * operation to a relative endpoint and serializes its body with Newtonsoft JSON. The two retrieval
 * methods follow nextPageToken from page to page until it comes back empty, collecting every page
 * into one list. The product and inventory writes print the response body, labelled as a process
 * ID, instead of returning it.
 */
using ValsaTor.EffectConnect.Models;
using CCUtilities.Wrappers;
using Newtonsoft.Json;
using RestSharp;
using VaultConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace ValsaTor.EffectConnect
{
    public class EffectConnectRequestWrapper
    {
        /// <summary>
        /// This client is the wrapper's only state. Each handler constructs its own wrapper, so
        /// each handler gets its own client, token handling and rate limiting.
        /// </summary>
        private HttpRequestWrapper Client { get; set; }

        public EffectConnectRequestWrapper()
        {
            // All four secrets are read here, in the constructor, so creating a wrapper needs the
            // secret store to be reachable. Endpoints in the methods below are paths relative to
            // this base URL.
            Client = new HttpRequestWrapper(SecretsConnector.GetSecretValue("EffectConnectAPI-BaseUrl"));
            Client.AddDefaultHeader("X-System-Name", "WeldaFen");
            // The scope string asks for read and write on products and orders, order creation, and
            // read-only access to channels and product selections.
            Client.AddOAuthAuthentication(
                SecretsConnector.GetSecretValue("EffectConnectAPI-ClientId"),
                SecretsConnector.GetSecretValue("EffectConnectAPI-ClientSecret"),
                "products:read products:write channels:read productSelections:read orders:read orders:write orders:create",
                SecretsConnector.GetSecretValue("EffectConnectAPI-TokenUrl"));
            // Throttling is keyed on the X-Rate-Limit-Remaining header of each response. The
            // meaning of the second argument is defined inside HttpRequestWrapper.
            Client.AddRateLimiting("X-Rate-Limit-Remaining", 10);
        }

        /// <summary>
        /// Reads the X-Rate-Limit-Reset-After-Seconds header of a response and converts it to an
        /// int. For example, a header value of "12" returns 12.
        /// </summary>
        public int RetrieveRateLimitWaitTime(RestResponse response)
        {
            var waitTime = Convert.ToInt32(response.Headers.ToList().Where(x => x.Name == "X-Rate-Limit-Reset-After-Seconds").FirstOrDefault().Value);
            return waitTime;
        }

        public async Task<List<EffectConnectCategory>> RetrieveCategories()
        {
            var endpoint = "categories";
            var categories = new List<EffectConnectCategory>();
            var shouldContinue = true;
            var nextPageToken = "";

            while (shouldContinue)
            {
                EffectConnectCategories? fetchedCategories = null;
                // The first request carries no pageToken. Each later request passes the token from
                // the previous page. If pages return tokens "A", then "B", then "", three requests
                // are made and the loop ends after the third.
                if (nextPageToken == "")
                {
                    fetchedCategories = await Client.Get<EffectConnectCategories>(endpoint);
                }
                else
                {
                    var request = new Dictionary<string, string>()
                    {
                        { "pageToken", nextPageToken }
                    };
                    fetchedCategories = await Client.Get<EffectConnectCategories>(endpoint, request);
                }

                // Pages are appended in the order they arrive, so the result keeps the API's
                // ordering across pages.
                categories.AddRange(fetchedCategories.Categories);

                if (string.IsNullOrEmpty(fetchedCategories.NextPageToken))
                {
                    shouldContinue = false;
                }
                else
                {
                    nextPageToken = fetchedCategories.NextPageToken;
                }
            }

            return categories;
        }

        public async Task<RestResponse> CreateUpdateCategories(List<EffectConnectCategory> categories)
        {
            var endpoint = "categories";
            // The whole list goes in one PUT. The raw response is returned so the caller can check
            // the status code.
            return await Client.Put(endpoint, JsonConvert.SerializeObject(categories));
        }

        public async Task DeleteCategories(Dictionary<string, string[]> categoriesToDelete)
        {
            var endpoint = "categories/delete";
            // The handler builds this body as {"categoryIdentifiers": [...]}.
            await Client.Post(endpoint, JsonConvert.SerializeObject(categoriesToDelete));
        }

        public async Task<List<EffectConnectProduct>> RetrieveProducts(string[] productIdentifiers)
        {
            var endpoint = "products/search";
            var products = new List<EffectConnectProduct>();
            var shouldContinue = true;
            var nextPageToken = "";

            // The search body is built once and sent unchanged with every page. Only the pageToken
            // query value differs between requests.
            var request = new EffectConnectProductSearchRequest();
            // The search is narrowed to the given parent identifiers; a null filter is left out of
            // the JSON entirely.
            request.ProductParentApiIdentifiers = productIdentifiers;
            request.RetrieveAttributes = true;

            while (shouldContinue)
            {
                var queryValues = new Dictionary<string, string>();
                EffectConnectProducts? fetchedProducts = null;
                if (nextPageToken == "")
                {
                    // Search is a POST with a JSON body, so paging goes through the query string
                    // rather than the body.
                    fetchedProducts = await Client.Post<EffectConnectProducts>(endpoint, JsonConvert.SerializeObject(request));
                }
                else
                {
                    queryValues.Add("pageToken", nextPageToken);
                    fetchedProducts = await Client.Post<EffectConnectProducts>(endpoint, JsonConvert.SerializeObject(request), queryValues);
                }

                products.AddRange(fetchedProducts.Products);

                if (string.IsNullOrEmpty(fetchedProducts.NextPageToken))
                {
                    shouldContinue = false;
                }
                else
                {
                    nextPageToken = fetchedProducts.NextPageToken;
                }
            }

            return products;
        }

        public async Task CreateUpdateProducts(List<EffectConnectParentProduct> parentProducts)
        {
            var endpoint = "product-parent-with-products";
            // Parents are sent together with their nested child products in one PUT.
            var response = await Client.Put(endpoint, JsonConvert.SerializeObject(parentProducts));
            Console.WriteLine($"Process ID: " + response.Content);
        }

        public async Task DeleteProducts(EffectConnectDeleteProductsRequest deleteRequest)
        {
            var endpoint = "products/delete";
            var response = await Client.Post(endpoint, JsonConvert.SerializeObject(deleteRequest));
            Console.WriteLine($"Process ID: " + response.Content);
        }

        internal async Task UpdateInventory(List<EffectConnectUpdateInventoryRequest> updateRequests)
        {
            var endpoint = "products";
            // Stock updates are a PATCH on the products collection, carrying every update in one
            // body.
            var response = await Client.Patch(endpoint, JsonConvert.SerializeObject(updateRequests));
            Console.WriteLine($"Process ID: " + response.Content);
        }
    }
}
