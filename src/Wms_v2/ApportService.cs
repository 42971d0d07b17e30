/*
 * Sends typed messages to the Apport WMS over HTTP. The constructor or CreateForEnvironment picks
 * the base URL from configuration by environment. TrySendApportMessageAsync validates the message
 * with data annotations, serializes it to XML and posts it to the ApportInterfaceIn endpoint,
 * blocking until the reply comes. TrySendApportMessage gives the same call a synchronous
 * signature, and failure reasons come back through the out list.
 */
using ValsaTor.Wms;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Xml.Serialization;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;

namespace ValsaTor.Wms_v2
{
    public class ApportService
    {
        private readonly ILogger<ApportService> _logger;
        /// <summary>
        /// Each service creates its own client and reuses it for every send.
        /// </summary>
        private readonly HttpClient _httpClient;
        public string ApportBaseUrl { get; private set; }
        public string CurrentEnvironment { get; private set; }

        public ApportService(ILogger<ApportService> logger, IConfiguration configuration, string environmentFromArgs)
        {
            _logger = logger;
            _httpClient = new HttpClient();

            // Get environment from configuration or command-line
            CurrentEnvironment = configuration.GetValue<string>("ASPNETCORE_ENVIRONMENT") ?? environmentFromArgs;

            // This is an exact, case-sensitive match: only "Production" selects the production
            // URL, and any other value, including null, gets the development URL.
            if (CurrentEnvironment == "Production")
            {
                ApportBaseUrl = configuration.GetValue<string>("Wms:Apport:Production:BaseUrl");
            }
            else
            {
                ApportBaseUrl = configuration.GetValue<string>("Wms:Apport:Development:BaseUrl"); // default to test
            }
        }

        public static ApportService CreateForEnvironment(string environment)
        {
            // The configuration holds the app settings, so the environment's base URL is read
            // there; an environment without one falls back to the production URL.
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(System.Configuration.ConfigurationManager.AppSettings.AllKeys.Select(key => new KeyValuePair<string, string>(key, System.Configuration.ConfigurationManager.AppSettings[key]))).Build();
            // The object initializer runs after the constructor and overwrites both properties.
            // The logger is null, so the ?. logging calls in the send path do nothing.
            return new ApportService(null, configuration, environment)
            {
                CurrentEnvironment = environment,
                ApportBaseUrl = configuration.GetValue<string>($"Wms:Apport:{environment}:BaseUrl") ?? configuration.GetValue<string>("Wms:Apport:Production:BaseUrl")
            };
        }

        public bool TrySendApportMessage<T>(T message, out List<string> responses)
        {
            // The async method returns an already completed task, so GetResult yields its value at
            // once.
            return TrySendApportMessageAsync(message, out responses).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs synchronously despite the Task return type. The out parameter holds validation
        /// errors, the HTTP reason phrase or the network error on failure, and is empty on success.
        /// </summary>
        public Task<bool> TrySendApportMessageAsync<T>(T message, out List<string> responses)
        {
            responses = new List<string>();

            var context = new ValidationContext(message);
            var validationResults = new List<ValidationResult>();

            // validateAllProperties: true checks every validation attribute on the properties, not
            // only Required; nested objects are not validated.
            if (!Validator.TryValidateObject(message, context, validationResults, validateAllProperties: true))
            {
                foreach (var vr in validationResults)
                {
                    _logger?.LogError("Validation error: {ErrorMessage}", vr.ErrorMessage);
                }

                // Validation errors replace the empty list, and an entry without a message becomes
                // "Unknown validation error".
                responses = validationResults.Select(vr => vr.ErrorMessage ?? "Unknown validation error").ToList();
                return Task.FromResult(false);
            }

            _logger?.LogInformation("Sending message of type {MessageType} to Apport WMS.", typeof(T).Name);

            string messageXml = "";
            // XmlSerializer requires T to be a public type with a parameterless constructor;
            // otherwise construction throws.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter textWriter = new StringWriter())
            {
                serializer.Serialize(textWriter, message);
                messageXml = textWriter.ToString();
            }

            // The using declaration keeps the content alive until the method returns, after the
            // post has finished.
            using var content = new StringContent(messageXml, Encoding.UTF8, "application/json");

            var httpRequestResult = _httpClient?.PostAsync(ApportBaseUrl + "/ApportInterfaceIn", content);

            // Waiting blocks. A network failure or timeout is returned as false with its message.
            try
            {
                httpRequestResult?.Wait();
            }
            catch (AggregateException ex)
            {
                // InnerException is the first wrapped exception, so only its message is recorded.
                responses.Add(ex.InnerException?.Message ?? ex.Message);
                return Task.FromResult(false);
            }

            // A completed request with a non-success status, such as 500, reports its reason
            // phrase.
            if (httpRequestResult == null || !httpRequestResult.Result.IsSuccessStatusCode)
            {
                responses.Add(httpRequestResult?.Result.ReasonPhrase ?? "No response from Apport WMS");
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }
    }
}
