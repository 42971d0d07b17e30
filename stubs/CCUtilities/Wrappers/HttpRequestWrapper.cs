// Stand-in for CCUtilities.Wrappers.HttpRequestWrapper (company helper library): a RestSharp client
// for one base URL with default headers, an optional OAuth client-credentials token and an optional
// wait when a rate-limit header runs low. Requests are really sent.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace CCUtilities.Wrappers
{
    public class HttpRequestWrapper
    {
        private readonly RestClient client;
        private string tokenUrl;
        private Dictionary<string, string> tokenForm;
        private string accessToken;
        private DateTime accessTokenExpires;
        private string rateLimitHeader;
        private int rateLimitThreshold;

        public HttpRequestWrapper(string baseUrl)
        {
            client = new RestClient(baseUrl);
        }

        public void AddDefaultHeader(string name, string value)
        {
            client.AddDefaultHeader(name, value);
        }

        public void AddOAuthAuthentication(string clientId, string clientSecret, string scopes, string tokenUrl, string grantType = "client_credentials")
        {
            this.tokenUrl = tokenUrl;
            tokenForm = new Dictionary<string, string>
            {
                { "grant_type", grantType },
                { "client_id", clientId },
                { "client_secret", clientSecret },
                { "scope", scopes },
            };
        }

        public void AddRateLimiting(string header, int threshold)
        {
            rateLimitHeader = header;
            rateLimitThreshold = threshold;
        }

        public Task<RestResponse> Get(string endpoint)
        {
            return ExecuteRequest(new RestRequest(endpoint, Method.Get));
        }

        public Task<T> Get<T>(string endpoint)
        {
            return Get<T>(endpoint, null);
        }

        public async Task<T> Get<T>(string endpoint, Dictionary<string, string> query)
        {
            return Read<T>(await ExecuteRequest(WithQuery(new RestRequest(endpoint, Method.Get), query)));
        }

        public Task<RestResponse> Post(string endpoint, string json)
        {
            return ExecuteRequest(WithJson(new RestRequest(endpoint, Method.Post), json));
        }

        public Task<T> Post<T>(string endpoint, string json)
        {
            return Post<T>(endpoint, json, null);
        }

        public async Task<T> Post<T>(string endpoint, string json, Dictionary<string, string> query)
        {
            return Read<T>(await ExecuteRequest(WithQuery(WithJson(new RestRequest(endpoint, Method.Post), json), query)));
        }

        public Task<RestResponse> Put(string endpoint, string json)
        {
            return ExecuteRequest(WithJson(new RestRequest(endpoint, Method.Put), json));
        }

        public Task<RestResponse> Patch(string endpoint, string json)
        {
            return ExecuteRequest(WithJson(new RestRequest(endpoint, Method.Patch), json));
        }

        public async Task<RestResponse> ExecuteRequest(RestRequest request)
        {
            if (tokenUrl != null)
            {
                request.AddOrUpdateHeader("Authorization", "Bearer " + await GetAccessToken());
            }

            RestResponse response = await client.ExecuteAsync(request);

            string remaining = response.Headers?.FirstOrDefault(h => string.Equals(h.Name, rateLimitHeader, StringComparison.OrdinalIgnoreCase))?.Value?.ToString();
            if (rateLimitHeader != null && int.TryParse(remaining, out int left) && left <= rateLimitThreshold)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            return response;
        }

        private async Task<string> GetAccessToken()
        {
            if (accessToken != null && DateTime.UtcNow < accessTokenExpires)
            {
                return accessToken;
            }

            var request = new RestRequest(tokenUrl, Method.Post);
            foreach (var field in tokenForm)
            {
                request.AddParameter(field.Key, field.Value);
            }

            using var tokenClient = new RestClient();
            RestResponse response = await tokenClient.ExecuteAsync(request);
            if (!response.IsSuccessful)
            {
                throw new HttpRequestException($"Token request to {tokenUrl} failed: {(int)response.StatusCode} {response.ErrorMessage ?? response.Content}");
            }

            JObject token = JObject.Parse(response.Content);
            accessToken = (string)token["access_token"];
            accessTokenExpires = DateTime.UtcNow.AddSeconds(((int?)token["expires_in"] ?? 3600) - 60);
            return accessToken;
        }

        private static RestRequest WithJson(RestRequest request, string json)
        {
            return request.AddStringBody(json, ContentType.Json);
        }

        private static RestRequest WithQuery(RestRequest request, Dictionary<string, string> query)
        {
            foreach (var parameter in query ?? new Dictionary<string, string>())
            {
                request.AddQueryParameter(parameter.Key, parameter.Value);
            }

            return request;
        }

        private static T Read<T>(RestResponse response)
        {
            if (!response.IsSuccessful)
            {
                throw new HttpRequestException($"{response.Request.Method} {response.ResponseUri} failed: {(int)response.StatusCode} {response.ErrorMessage ?? response.Content}");
            }

            return JsonConvert.DeserializeObject<T>(response.Content);
        }
    }
}
