using System.Configuration;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ValsaTor.Tests
{
    /// <summary>
    /// Starts one stand-in server for the whole test run on a free port, before any test runs, and
    /// points the program's secrets and app settings at it (their local stand-in addresses
    /// replaced). Its ERP collections come in pages of two, so a job that reads more follows the
    /// next links.
    /// </summary>
    internal static class TestEnvironment
    {
        public static string StandInUrl { get; private set; }

        public static HttpClient StandIn { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            var app = global::StandIn.StandInServer.Start("http://127.0.0.1:0", 2);
            StandInUrl = app.Urls.First();
            StandIn = new HttpClient { BaseAddress = new Uri(StandInUrl) };

            string secrets = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "secrets.json"));
            string file = Path.Combine(Path.GetTempPath(), $"valsator-test-secrets-{Environment.ProcessId}.json");
            // The stand-in is where the ERP base URL points, on whichever port; the other local
            // services (e.g. the POS and shop APIs that tests serve themselves) keep their ports.
            string standIn = Regex.Match((string)JObject.Parse(secrets)["BC-BaseUrl"], @"http://127\.0\.0\.1:\d+").Value;
            File.WriteAllText(file, secrets.Replace(standIn, StandInUrl));
            Environment.SetEnvironmentVariable("VAULT_SECRETS_FILE", file);

            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (KeyValueConfigurationElement setting in config.AppSettings.Settings)
            {
                // The saved file keeps an earlier run's port, so any local port is replaced.
                setting.Value = Regex.Replace(setting.Value, @"http://127\.0\.0\.1:\d+", StandInUrl);
            }
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// The stand-in path of a collection of the company API of a client state, under the ERP
        /// environment that the program's connection for it reaches.
        /// </summary>
        public static string ErpPath(string clientState, string api, string collection)
        {
            var conn = new ValsaTor.BC.BcConnect(clientState);
            string root = new Uri((string)typeof(ValsaTor.BC.BcConnect).GetField("bcUrlNoCompany", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(conn)).AbsolutePath.Trim('/');
            return $"{root}/api/pritelin/{api}/v1.0/companies({conn.GetCompanyGuid()})/{collection}";
        }

        /// <summary>
        /// The stand-in's records of every collection path ending in the given suffix.
        /// </summary>
        public static JArray Records(string collectionSuffix)
        {
            var store = JObject.Parse(StandIn.GetStringAsync("/_standin/store?collection=" + Uri.EscapeDataString(collectionSuffix)).Result);
            return new JArray(((JObject)store["collections"]).Properties().SelectMany(p => p.Value.OfType<JObject>()));
        }
    }
}
