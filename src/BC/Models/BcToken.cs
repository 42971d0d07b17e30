/*
 * JSON model for an OAuth token reply; each property maps to its snake_case field name, and
 * ExpiresIn holds the lifetime as a whole number.
 */
using Newtonsoft.Json;

namespace ValsaTor.BC.Models
{
    public class BcToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }


}
