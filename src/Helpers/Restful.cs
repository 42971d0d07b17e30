/*
 * Sends GET, POST, PATCH and DELETE requests through a caller's HttpClient, whose BaseAddress must
 * already be set. ClientBuilder adds the headers, an Accept type and a query string, then joins
 * the endpoint to the base address. Each verb blocks on the result, disposes the client and copies
 * status, reason and body text into a RestfulResponse. A client therefore serves a single call. It
 * must not have sent a request earlier, because HttpClient rejects changes to its settings after
 * the first request.
 */
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization.Json;
using System.Collections.Specialized;
using System.Web;
using System.Collections.Generic;
using System.Net.Http;

namespace ValsaTor.Helpers
{
    public class Restful
    {
        public static RestfulResponse RestGET(HttpClient client, String endPoint, List<String[]> headers, String mediaType, List<String[]> urlParameters)
        {
            client = ClientBuilder(client, endPoint, headers, mediaType, urlParameters);

            client.Timeout = new System.TimeSpan(0, 0, 1000); //Nu 1000, så jobbet kører videre. Dette betyder at den maximale wait time er 1000 sec

            // Network failures and timeouts surface as an AggregateException from Result and are
            // not caught. Only errors while reading the body go into HttpStatusMessage.
            HttpResponseMessage response = client.GetAsync(string.Empty).Result;
            client.Dispose();

            String content = "";
            String errorMessage = "";
            byte[] bytes = null;

            try
            {
                // GetAsync buffers the body by default, so the text read and the byte read see the
                // same content.
                content = response.Content.ReadAsStringAsync().Result;
                bytes = response.Content.ReadAsByteArrayAsync().Result;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            RestfulResponse restResult = new RestfulResponse
            {
                Content = content,
                HttpStatusCode = response.StatusCode,
                HttpStatusMessage = errorMessage,
                IsSuccessStatusCode = response.IsSuccessStatusCode,
                ReasonPhrase = response.ReasonPhrase,
                Command = "GET",
                ByteArrayContent = bytes
            };

            return restResult;
        }

        /// <summary>
        /// A timeOutInSeconds of 0 or less keeps the client's current timeout.
        /// </summary>
        public static RestfulResponse RestPOST(HttpClient client, String endPoint, List<String[]> headers, String mediaType, HttpContent body, List<String[]> urlParameters, int timeOutInSeconds = 0)
        {
            RestfulResponse restResult = new RestfulResponse();

            client = ClientBuilder(client, endPoint, headers, mediaType, urlParameters);
            restResult.URL = client.BaseAddress.ToString();

            // Payload records Json.NET's serialization of the HttpContent object, not the request
            // body text.
            restResult.Payload = JsonConvert.SerializeObject(body);
            if (timeOutInSeconds > 0)
            {
                client.Timeout = new System.TimeSpan(0, 0, timeOutInSeconds);
            }

            HttpResponseMessage response = client.PostAsync(string.Empty, body).Result;
            client.Dispose();

            String content = "";
            String errorMessage = "";

            try
            {
                content = response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            restResult.Content = content;
            restResult.HttpStatusCode = response.StatusCode;
            restResult.HttpStatusMessage = errorMessage;
            restResult.IsSuccessStatusCode = response.IsSuccessStatusCode;
            restResult.ReasonPhrase = response.ReasonPhrase;
            restResult.Command = "POST"; ;

            return restResult;
        }

        /// <summary>
        /// With includeIfMatch the header pair is added to the caller's own list, so a null headers
        /// list throws here. If-Match * asks the server to apply the change only when the resource
        /// exists.
        /// </summary>
        public static RestfulResponse RestPATCH(HttpClient client, String endPoint, List<String[]> headers, String mediaType, HttpContent body, List<String[]> urlParameters, bool includeIfMatch = true)
        {
            RestfulResponse restResult = new RestfulResponse();

            List<string> ifMatch = new List<String>();
            ifMatch.Add("If-Match");
            ifMatch.Add("*");

            if (includeIfMatch)
                headers.Add(ifMatch.ToArray());

            client = ClientBuilder(client, endPoint, headers, mediaType, urlParameters);
            restResult.URL = client.BaseAddress.ToString();

            restResult.Payload = JsonConvert.SerializeObject(body);

            HttpResponseMessage response = client.PatchAsync(string.Empty, body).Result;
            client.Dispose();

            String content = "";
            String errorMessage = "";

            try
            {
                content = response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            restResult.Content = content;
            restResult.HttpStatusCode = response.StatusCode;
            restResult.HttpStatusMessage = errorMessage;
            restResult.IsSuccessStatusCode = response.IsSuccessStatusCode;
            restResult.ReasonPhrase = response.ReasonPhrase;
            restResult.Command = "PATCH"; ;

            return restResult;
        }

        /// <summary>
        /// Same flow as RestPATCH but without a body. Payload stays empty and the If-Match header
        /// changes the caller's list the same way.
        /// </summary>
        public static RestfulResponse RestDELETE(HttpClient client, String endPoint, List<String[]> headers, String mediaType, List<String[]> urlParameters, bool includeIfMatch = true)
        {
            RestfulResponse restResult = new RestfulResponse();

            List<string> ifMatch = new List<String>();
            ifMatch.Add("If-Match");
            ifMatch.Add("*");

            if (includeIfMatch)
                headers.Add(ifMatch.ToArray());

            client = ClientBuilder(client, endPoint, headers, mediaType, urlParameters);
            restResult.URL = client.BaseAddress.ToString();

            restResult.Payload = "";

            HttpResponseMessage response = client.DeleteAsync(string.Empty).Result;
            client.Dispose();

            String content = "";
            String errorMessage = "";

            try
            {
                content = response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            restResult.Content = content;
            restResult.HttpStatusCode = response.StatusCode;
            restResult.HttpStatusMessage = errorMessage;
            restResult.IsSuccessStatusCode = response.IsSuccessStatusCode;
            restResult.ReasonPhrase = response.ReasonPhrase;
            restResult.Command = "DELETE"; ;

            return restResult;
        }

        /// <summary>
        /// Each header entry is a [name, value] pair and each URL parameter is a [key, value] pair.
        /// The Accept type is "application/" plus mediaType, so "json" gives application/json.
        /// </summary>
        private static HttpClient ClientBuilder(HttpClient client, String endPoint, List<String[]> headers, String mediaType, List<String[]> urlParameters)
        {
            if (headers != null)
            {
                foreach (var h in headers)
                {
                    client.DefaultRequestHeaders.Add(h[0], h[1]);
                }
            }

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/" + mediaType));

            NameValueCollection col = HttpUtility.ParseQueryString(String.Empty);

            if (urlParameters != null)
            {
                foreach (var up in urlParameters)
                {
                    col.Add(up[0], up[1]);
                }
            }

            String query = "";

            // The collection's ToString URL-encodes the pairs, so [["status","open"],["top","5"]]
            // gives "?status=open&top=5". The query is attached to the endpoint before it is
            // joined to the base address.
            if (col.Count > 0)
            {
                query = "?" + col.ToString();
                endPoint = endPoint + query;
            }

            // An empty endpoint with no parameters keeps the base address. Otherwise Combine joins
            // the two with one slash.
            if (String.IsNullOrEmpty(endPoint))
            {
                client.BaseAddress = new Uri(client.BaseAddress.ToString());
            }
            else
            {
            client.BaseAddress = new Uri(Combine(client.BaseAddress.ToString(), endPoint));
            }
            Logging.GetInstance().LogInformation("Base address: " + client.BaseAddress.ToString(), "");
            return client;
        }

        /// <summary>
        /// Parses the XML and returns Json.NET's JSON form of it. Malformed XML makes LoadXml throw
        /// an XmlException.
        /// </summary>
        private static string sanityCheck(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return JsonConvert.SerializeXmlNode(doc);
        }

        /// <summary>
        /// All trailing slashes of the first part and all leading slashes of the second are
        /// removed, then one slash is put between them. "a/b/" and "/c" give "a/b/c", while an
        /// empty second part gives "a/b/".
        /// </summary>
        public static string Combine(string uri1, string uri2)
        {
            uri1 = uri1.TrimEnd('/');
            uri2 = uri2.TrimStart('/');
            return string.Format("{0}/{1}", uri1, uri2);
        }
    }

    /// <summary>
    /// Holds the result of one call. Every string starts as empty so readers need no null checks.
    /// ByteArrayContent is filled only by RestGET, and Guid, KeyValue, BrokerMessage, SubResponses
    /// and RequestBody are not set by Restful.
    /// </summary>
    public class RestfulResponse
    {
        public RestfulResponse()
        {
            Content = "";
            HttpStatusMessage = "";
            Guid = "";
            KeyValue = "";
            IsSuccessStatusCode = false;
            ReasonPhrase = "";
            URL = "";
            Payload = "";
            Command = "";
            BrokerMessage = "";
            RequestBody = "";
        }

        public string Content { get; set; }
        public byte[] ByteArrayContent { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public string HttpStatusMessage { get; set; }
        public string Guid { get; set; }
        public string KeyValue { get; set; }
        public bool IsSuccessStatusCode { get; set; }
        public string ReasonPhrase { get; set; }
        public string URL { get; set; }
        public string Payload { get; set; }
        public string Command { get; set; }
        public string BrokerMessage { get; set; }

        public List<RestfulResponse> SubResponses { get; set; } = new List<RestfulResponse>();
        public string RequestBody { get; set; }
    }
}
