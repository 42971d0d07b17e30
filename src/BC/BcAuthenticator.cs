using System.Net.Http;
using Newtonsoft.Json;
using ValsaTor.BC.Models;
using VaultConnector;

namespace ValsaTor.BC
{
    /// <summary>
    /// Gets an ERP API token with the client-credentials grant. The token endpoint and the client
    /// of each environment ("prod" or "test") come from the secrets BC-&lt;env&gt;-TokenUrl,
    /// BC-&lt;env&gt;-ClientId and BC-&lt;env&gt;-ClientSecret.
    /// </summary>
    public static class BcAuthenticator
    {
        public static BcToken GetToken(HttpClient client, string env)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "client_credentials" },
                { "client_id", SecretsConnector.GetSecretValue($"BC-{env}-ClientId") },
                { "client_secret", SecretsConnector.GetSecretValue($"BC-{env}-ClientSecret") },
                { "scope", "https://api.businesscentral.dynamics.com/.default" },
            });

            HttpResponseMessage response = client.PostAsync(SecretsConnector.GetSecretValue($"BC-{env}-TokenUrl"), form).Result;
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<BcToken>(response.Content.ReadAsStringAsync().Result);
        }
    }
}
