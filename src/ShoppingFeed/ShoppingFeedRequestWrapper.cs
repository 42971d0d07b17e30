/*
 * Wraps a REST client for the ShoppingFeed API, reading the base URL and bearer token from the
 * secrets store when an instance is created. Each public method builds an endpoint under store or
 * catalog 5000, serializes a request model with Json.NET and passes it to one of three private
 * senders. The read methods deserialize the returned body. The senders share the remaining-request
 * count from the last response, pause once before a call when that count is zero, and throw on any
 * non-success status.
 */
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using VaultConnector;
using ValsaTor.ShoppingFeed.Models;
using ValsaTor.ShoppingFeed.Models.Requests;
using System.Threading;


namespace ValsaTor.ShoppingFeed
{
    public class ShoppingFeedRequestWrapper
    {
        RestClient Client { get; set; }
        /// <summary>
        /// Rate-limit budget copied from the X-Ratelimit-Remaining header of the latest response.
        /// It starts at 100, so the first call never waits. The count belongs to one instance, so
        /// separate wrappers don't see each other's budget.
        /// </summary>
        int RemainingRequests = 100;
        /// <summary>
        /// Both secrets are read in field initializers, which run before the constructor body that
        /// uses them.
        /// </summary>
        string BaseAddress = SecretsConnector.GetSecretValue("ShoppingFeed-BaseUrl");
        string Token = SecretsConnector.GetSecretValue("ShoppingFeed-AuthorizationToken");

        public ShoppingFeedRequestWrapper()
        {
            Client = new RestClient(BaseAddress);
            Client.AddDefaultHeader("Authorization", $"Bearer {Token}");
        }

        /// <summary>
        /// Fetches one page of at most 200 orders, filtered to unacknowledged ones. No further
        /// pages are requested.
        /// </summary>
        public ShoppingFeedOrderList GetOrdersList()
        {
            var endpoint = $"/store/5000/order";
            var dictionary = new Dictionary<string, string>();

            dictionary.Add("acknowledgment", "unacknowledged");
            dictionary.Add("limit", "200");
            return JsonConvert.DeserializeObject<ShoppingFeedOrderList>(Get(endpoint, dictionary));
        }

        public ShoppingFeedOrder GetSpecificOrder(long orderId)
        {
            var endpoint = $"/store/5000/order/{orderId}";
            return JsonConvert.DeserializeObject<ShoppingFeedOrder>(Get(endpoint));
        }

        /// <summary>
        /// Acknowledges a single order as successful, stamped with local server time and linked to
        /// the internal order number through StoreReference.
        /// </summary>
        public void AcknowledgeOrder(long orderId, string internalOrdernumber)
        {
            var endpoint = $"/store/5000/order/acknowledge";
            var request = new ShoppingFeedAcknowledgeRequest()
            {
                Orders = new ShoppingFeedAcknowledgeOrder[]{
                    new ShoppingFeedAcknowledgeOrder()
                    {
                        ID = orderId,
                        Status = "success",
                        AcknowledgedAt = DateTime.Now,
                        StoreReference = internalOrdernumber
                    }
                }
            };
            
            Post(endpoint, JsonConvert.SerializeObject(request));
        }

        public void AcceptOrder(long orderId)
        {
            var endpoint = $"/store/5000/order/accept";
            var request = new ShoppingFeedAcceptOrderRequest()
            {
                Orders = new ShoppingFeedAcceptOrder[]
                {
                    new ShoppingFeedAcceptOrder()
                    {
                        ID = orderId
                    }
                }
            };

            Post(endpoint, JsonConvert.SerializeObject(request));
        }

        /// <summary>
        /// Marks one order as shipped, passing the carrier and tracking values through unchanged.
        /// </summary>
        public void ShipOrder(long orderId, string carrier, string trackingLink, string trackingNumber)
        {
            var endpoint = $"/store/5000/order/ship";
            var request = new ShoppingFeedShipRequest()
            {
                Orders = new ShoppingFeedShipRequestOrder[]
                {
                    new ShoppingFeedShipRequestOrder()
                    {
                        ID = orderId,
                        Carrier = carrier,
                        TrackingLink = trackingLink,
                        TrackingNumber = trackingNumber

                    }
                }
            };

            Post(endpoint, JsonConvert.SerializeObject(request));
        }

        /// <summary>
        /// Sends the whole inventory request as one body through Put, so any rate-limit pause uses
        /// the longer 4-second wait.
        /// </summary>
        public void UpdateInventory(ShoppingFeedInventoryRequest inventory)
        {
            var endpoint = $"catalog/5000/inventory";

            Put(endpoint, JsonConvert.SerializeObject(inventory));
        }

        /// <summary>
        /// When the remaining count is exactly 0, the call sleeps 2 seconds once and then sends
        /// anyway, without checking the count again. Query parameters are added with encoding on,
        /// so their values are URL-encoded.
        /// </summary>
        private string Get(string endpoint, Dictionary<string, string> queryParameters = null)
        {
            if (RemainingRequests == 0)
                Thread.Sleep(2000);

            var request = new RestRequest(endpoint, Method.Get);
            if (queryParameters != null)
            {
                foreach (var param in queryParameters)
                {
                    request.AddQueryParameter(param.Key, param.Value, true);
                }
            }

            var response = Client.ExecuteGet(request);
            // The count is read before the status check, so every response, errors included, must
            // carry an integer X-Ratelimit-Remaining header, and First throws if that header is
            // absent. Example: a header value of 0 makes the next call wait 2 seconds.
            RemainingRequests = Convert.ToInt32(response.Headers.First(x => x.Name == "X-Ratelimit-Remaining").Value);
            // A failure becomes a plain Exception that carries the status code and the response
            // body.
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception($"Response was not succesful. Error: {response.StatusCode} /// {response.Content}");
            }

            return response.Content;
        }

        private string Post(string endpoint, string json)
        {
            if (RemainingRequests == 0)
                Thread.Sleep(2000);

            var request = new RestRequest(endpoint, Method.Post);
            request.AddBody(json);
            var response = Client.ExecutePost(request);
            RemainingRequests = Convert.ToInt32(response.Headers.First(x => x.Name == "X-Ratelimit-Remaining").Value);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception($"Response was not succesful. Error: {response.StatusCode} /// {response.Content}");
            }

            return response.Content;
        }

        /// <summary>
        /// Same flow as Post, but it waits 4 seconds when the budget is used up and sends through
        /// ExecutePut.
        /// </summary>
        private string Put(string endpoint, string json)
        {
            if (RemainingRequests == 0)
                Thread.Sleep(4000);

            var request = new RestRequest(endpoint, Method.Post);

            request.AddBody(json);
            var response = Client.ExecutePut(request);
            RemainingRequests = Convert.ToInt32(response.Headers.First(x => x.Name == "X-Ratelimit-Remaining").Value);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception($"Response was not succesful. Error: {response.StatusCode} /// {response.Content}");
            }

            return response.Content;
        }
    }
}
