/*
 * Wraps calls to a remote shipping REST API in typed methods keyed by an actor ID. The constructor
 * reads the base URL and credentials from SecretsConnector and builds one HttpRequestWrapper. It
 * then attaches Basic authentication and a JSON Accept header to that wrapper, and every method
 * reuses it with a path relative to the base URL. Read calls return typed responses, shipment
 * writes return the raw RestResponse for the caller to inspect, and deletion reduces the response
 * to a success flag.
 */
using ValsaTor.Consignment.Models.ConsignorAPI;
using Newtonsoft.Json;
using RestSharp;
using System.Text;
using LanriNia.Wrappers;
using Microsoft.Graph.Models.ExternalConnectors;
using VaultConnector;

namespace ValsaTor.Consignment
{
    public class ConsignorAPIRequestWrapper
    {
        private HttpRequestWrapper RequestWrapper { get; set; }

        public ConsignorAPIRequestWrapper(bool isDevelopment)
        {
            string apiUrl = SecretsConnector.GetSecretValue("nShift-Consignor-BaseUrl");
            string apiUsername = SecretsConnector.GetSecretValue("nShift-Consignor-ApiUsername");
            string apiPassword = SecretsConnector.GetSecretValue("nShift-Consignor-ApiPassword");
            
            string encodedToken = "";

            RequestWrapper = new HttpRequestWrapper(apiUrl);

            if (isDevelopment)
            {
                apiUrl = SecretsConnector.GetSecretValue("nShift-Consignor-BaseUrl");
                apiUsername = SecretsConnector.GetSecretValue("nShift-Consignor-ApiUsername");
                apiPassword = SecretsConnector.GetSecretValue("nShift-Consignor-ApiPassword");
                encodedToken = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{apiUsername}:{apiPassword}"));
            }
            else
            {
                // The token is the Base64 of the UTF-8 bytes of username:password, as Basic
                // authentication expects; for example user and pass give user:pass, encoded as
                // dXNlcjpwYXNz.
                encodedToken = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{apiUsername}:{apiPassword}"));
            }

            // Headers are set once on the shared wrapper and none of the methods below add their
            // own, so every call depends on these for authentication and JSON content negotiation.
            RequestWrapper.AddDefaultHeader("Authorization", $"Basic " + encodedToken);
            RequestWrapper.AddDefaultHeader("Accept", "application/json");
        }


        public async Task<ConsignorAPIProductsResponse> GetProducts(int actorId)
        {
            // The path is relative to the wrapper's base URL, so actor 42 requests 42/Products;
            // the stacks call below follows the same pattern.
            string subUrl = $"{actorId}/Products";
            
            var response = await RequestWrapper.Get<ConsignorAPIProductsResponse>(subUrl);

            return response;
        }

        public async Task<ConsignorAPIStacksResponse> GetStacks(int actorId)
        {
            string subUrl = $"{actorId}/Stacks";

            var response = await RequestWrapper.Get<ConsignorAPIStacksResponse>(subUrl);

            return response;
        }

        public async Task<RestResponse> CreateShipment(int actorId, ConsignorAPIShipmentRequest request)
        {
            // Save, submit and validate build their requests the same way and differ only in the
            // path segment after the actor ID. The request object is serialized with
            // Newtonsoft.Json, and the caller gets the RestResponse back without any status check,
            // so checking it is the caller's job.
            string subUrl = $"{actorId}/SaveShipment";

            string json = JsonConvert.SerializeObject(request);
            RestRequest restRequest = new RestRequest(subUrl, Method.Post);
            restRequest.AddBody(json);
            
            return await RequestWrapper.ExecuteRequest(restRequest);
        }

        public async Task<RestResponse> SubmitShipment(int actorId, ConsignorAPIShipmentRequest request)
        {
            string subUrl = $"{actorId}/Shipments";

            string json = JsonConvert.SerializeObject(request);
            RestRequest restRequest = new RestRequest(subUrl, Method.Post);
            restRequest.AddBody(json);

            return await RequestWrapper.ExecuteRequest(restRequest);
        }

        public async Task<RestResponse> ValidateShipment(int actorId, ConsignorAPIShipmentRequest request)
        {
            string subUrl = $"{actorId}/ShipmentValidations";

            string json = JsonConvert.SerializeObject(request);
            RestRequest restRequest = new RestRequest(subUrl, Method.Post);
            restRequest.AddBody(json);

            return await RequestWrapper.ExecuteRequest(restRequest);
        }

        public async Task<bool> DeleteShipment(int actorId, int shpCSID)
        {
            string subUrl = $"{actorId}/Shipments/{shpCSID}";

            RestRequest restRequest = new RestRequest(resource: subUrl, Method.Delete);

            var response = await RequestWrapper.ExecuteRequest(restRequest);

            // Only an exact 200 OK counts as deleted; any other status, including other 2xx codes,
            // returns false.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
