// Stand-in for the VaultConnector library (the company's secret vault client).
// Secrets come from a flat JSON object in the file named by VAULT_SECRETS_FILE
// (default secrets.json in the working folder); an unknown name gives null.
using Newtonsoft.Json.Linq;

namespace VaultConnector
{
    public static class SecretsConnector
    {
        public static string GetSecretValue(string name)
        {
            string file = Environment.GetEnvironmentVariable("VAULT_SECRETS_FILE");
            if (string.IsNullOrEmpty(file))
            {
                file = "secrets.json";
            }

            if (!File.Exists(file))
            {
                return null;
            }

            JObject secrets = JObject.Parse(File.ReadAllText(file));
            return secrets.TryGetValue(name, out JToken value) ? value.ToString() : null;
        }
    }
}
