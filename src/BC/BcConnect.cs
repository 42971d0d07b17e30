/*
 * Wraps authenticated HTTP calls to the remote API for one client state. The constructor maps the
 * client state string to a company GUID, a company-scoped base URL, an environment-level base URL
 * and a "test" or "prod" environment, and these fields then drive every request. Each of Get,
 * Post, Delete and Patch builds a fresh bearer-token HttpClient through Authenticate and picks one
 * of the two base URLs. It then hands the call to the Restful helper and, on a 401 response,
 * re-authenticates and re-sends until the retry count runs out. Fields are set only in the
 * constructor, so one instance can serve many calls.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using ValsaTor.BC.Models;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Exceptions;
using ValsaTor.Helpers;
using Serilog;
using static ValsaTor.Common.StaticVariables;

namespace ValsaTor.BC
{
    public class BcConnect
    {

        /// <summary>
        /// Shared root that every URL built in the constructor starts with.
        /// </summary>
        string baseUrl = BcBaseUrl;
        /// <summary>
        /// Environment-level base, e.g. baseUrl + "ProductionDK"; used when a request opts out of
        /// the company scope or its endpoint already names a company.
        /// </summary>
        string bcUrlNoCompany = "";

        string bcTestConnectionUrlTest = BcBaseUrl + "ZENROZO/api/v2.0/";
        string bcTestConnectionUrlProd = BcBaseUrl + "ProductionNorlaNia/api/v2.0";

        /// <summary>
        /// Company-scoped base of the form baseUrl + env + "/api/v2.0/companies(guid)"; used for
        /// plain relative endpoints such as "/customers".
        /// </summary>
        string bcUrl = "";
        public string companyGuid { get; set; }
        public string clientstate { get; set; }
        public string GetCompanyGuid()
        {
            return this.companyGuid;
        }
        /// <summary>
        /// Set by the constructor and passed to the token request, so the client state decides
        /// whether test or prod credentials are used.
        /// </summary>
        string currentEnvironment = "test";


        public BcConnect (string clientState)
        {
            clientstate = clientState;

            string environmentName = "";
            // Takes the text before the first "-", e.g. "ProductionDKSales-dksales" gives
            // "ProductionDKSales"; a client state without "-" leaves the name empty.
            if (clientState.Contains("-"))
            {
                environmentName = clientState.Split("-")[0];
            }
           

            string env = "test";
            // Matching is exact and case-sensitive. An unlisted client state leaves companyGuid
            // null, both URLs empty and the environment "test", and the later new Uri("") when
            // setting a base address throws UriFormatException.
            switch (clientState)
            {
                case ("ProductionNorlaNia-MDM"):
                    companyGuid = "62562d69-6d4d-ee11-be6d-000d3ab833db";
                    // E.g. "ProductionNorlaNia-MDM" yields baseUrl +
                    // "ProductionNorlaNia/api/v2.0/companies(" + guid + ")".
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;

                case ("ProductionNOSales-nosales"):
                    companyGuid = "cfeabb06-bebc-ed11-9a88-002248dd233a";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;

                case ("ProductionDKSales-dksales"):
                    companyGuid = "4fc8b938-3e6a-ed11-8c34-0022489c8271";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;

                case ("ProductionDESales-desales"):
                    companyGuid = "b63fa63d-3b3f-ed11-946f-000d3a83d39b";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;

                // HQ's company lives in the ProductionNorlaNia environment, so the name is written out.
                case ("ProductionCCGroup-CCHQ"):
                // Both labels resolve to the same company GUID and URLs, so either client state
                // reaches the same company.
                case ("ProductionNorlaNia-RENVIRO"):
                    companyGuid = "3e3c3913-3d3f-ed11-97e8-000d3ab78230";
                    bcUrl = baseUrl + "ProductionNorlaNia/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + "ProductionNorlaNia";
                    break;

                case ("ProductionFIRetail-shopsales"):
                    companyGuid = "67d551e8-bebc-ed11-9a88-000d3ab49857";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;
                case ("ProductionFISales-fisales"):
                    companyGuid = "0e4f1ab6-bebc-ed11-9a88-000d3ab49857";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;
                case ("ProductionFRSales-frsales"):
                    companyGuid = "84d4969c-bebc-ed11-9a88-00224839bad4";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;

                case ("ProductionSESales-sesales"):
                    companyGuid = "3283f53f-a42b-ee11-9cbf-00224889051b";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;

                case ("ProductionDKRetail-dkshop"):
                    companyGuid = "38f05703-bfbc-ed11-9a88-000d3ab6de84";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;
                case ("ProductionNLSales-nlsales"):
                    companyGuid = "1d134826-bebc-ed11-9a88-000d3aa8984f";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;
                case ("ProductionGBSales-gbsales"):
                    companyGuid = "80472c41-bebc-ed11-9a88-002248c5e41b";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;

                case ("ProductionFRSales-cvsales"):
                    companyGuid = "082654bd-b3f8-ee11-a1fd-6045bd1aea7a";
                    bcUrl = baseUrl + environmentName + "/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + environmentName;
                    break;

                case ("ProductionDK-selbevel"):
                    companyGuid = "2fec5379-950d-f111-8405-7c1e52777e93";
                    bcUrl = baseUrl + "ProductionDK/api/v2.0/companies(" + companyGuid + ")";
                    env = "prod";
                    bcUrlNoCompany = baseUrl + "ProductionDK";
                    break;

                // Splitting "Test-ProdDKSales2026-dksales" on "-" would give only "Test", so the
                // full environment name is written out; the company GUID is the same as in the
                // production DK sales case, and the environment stays "test".
                case ("Test-ProdDKSales2026-dksales"):
                    companyGuid = "4fc8b938-3e6a-ed11-8c34-0022489c8271";
                    bcUrl = baseUrl + "Test-ProdDKSales2026/api/v2.0/companies(" + companyGuid + ")";
                    env = "test";
                    bcUrlNoCompany = baseUrl + "Test-ProdDKSales2026";
                    break;

                // As above, both test labels share one company and the written-out environment
                // name.
                case ("Test-ProdCCGroup2026-CCHQ"):
                case ("Test-ProdNorlaNia2026-RENVIRO"):
                    companyGuid = "3e3c3913-3d3f-ed11-97e8-000d3ab78230";
                    bcUrl = baseUrl + "Test-ProdNorlaNia2026/api/v2.0/companies(" + companyGuid + ")";
                    env = "test";
                    bcUrlNoCompany = baseUrl + "Test-ProdNorlaNia2026";
                    break;

                case ("Test-ProdDK2026-selbevel"):
                    companyGuid = "2fec5379-950d-f111-8405-7c1e52777e93";
                    bcUrl = baseUrl + "Test-ProdDK2026/api/v2.0/companies(" + companyGuid + ")";
                    env = "test";
                    bcUrlNoCompany = baseUrl + "Test-ProdDK2026";
                    break;
            }
            // Assigned last so that every case, and the unmatched fall-through, ends with a
            // defined environment.
            currentEnvironment = env;
        }


        /// <summary>
        /// Shorthand with empty header and parameter lists, company scope and one retry.
        /// </summary>
        public RestfulResponse Get(string endpoint)
        {
            return Get(endpoint, new List<string[]>(), "json", new List<string[]>());
        }

        public RestfulResponse Delete(string endpoint)
        {
            return Delete(endpoint, new List<string[]>(), "json", new List<string[]>());
        }

        /// <summary>
        /// A null body is replaced by an empty StringContent, so the full overload always receives
        /// content.
        /// </summary>
        public RestfulResponse Post(string endpoint, List<string[]> headers, string mediaType = "json", HttpContent body = null)
        {
            return Post(endpoint, headers, mediaType, body ?? new StringContent(""), new List<string[]>());
        }

        /// <summary>
        /// With includeCompany, an endpoint containing "companies" in any case goes to
        /// bcUrlNoCompany so the company segment is not doubled; any other endpoint goes to bcUrl.
        /// Without includeCompany, bcUrlNoCompany is always used.
        /// </summary>
        public RestfulResponse Get(string endpoint, List<string[]> headers, string mediaType, List<string[]> param, bool includeCompany = true, int retry = 1)
        {
            // A new token and client are obtained on every attempt, including the retry after a
            // 401.
            HttpClient client = Authenticate();
            if (includeCompany)
            {
                if (endpoint.ToLower().Contains("companies"))
                {
                    client.BaseAddress = new Uri(bcUrlNoCompany);
                }
                else
                {
                    client.BaseAddress = new Uri(bcUrl);
                }
            }
            else
            {
                client.BaseAddress = new Uri(bcUrlNoCompany);
            }
            RestfulResponse resp = Helpers.Restful.RestGET(client, endpoint, headers, mediaType, param);
            Logging.GetInstance().LogInformation("GET status" + resp.HttpStatusCode.ToString() + ". Retry:" + retry.ToString(), "");

            // With the default retry of 1, a first 401 re-sends once with retry 0, and a second
            // 401 throws. A negative retry returns the 401 response unchanged, and any other
            // status is returned as is.
            if (resp.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                if (retry > 0)
                {
                    retry--;
                    return Get(endpoint, headers, mediaType, param, includeCompany, retry);
                }
                if (retry == 0)
                {
                    throw new Exception($"Retry: {retry} CRITICAL ERROR... cannot authenticate to BC instance...");
                }
            }

            return resp;
        }
        /// <summary>
        /// Routes and retries exactly as Get does, and also logs the endpoint.
        /// </summary>
        public RestfulResponse Post(string endpoint, List<string[]> headers, string mediaType, HttpContent body, List<string[]> param, bool includeCompany = true, int retry = 1)
        {
            HttpClient client = Authenticate();
            
            if (includeCompany)
            {
                if (endpoint.ToLower().Contains("companies"))
                {
                    client.BaseAddress = new Uri(bcUrlNoCompany);
                }
                else
                {
                    client.BaseAddress = new Uri(bcUrl);
                }
            }
            else
            {
                client.BaseAddress = new Uri(bcUrlNoCompany);
            }


            RestfulResponse resp = Helpers.Restful.RestPOST(client, endpoint, headers, mediaType, body, param);
            Logging.GetInstance().LogInformation("URL " + endpoint, "");
            Logging.GetInstance().LogInformation("POST status " + resp.HttpStatusCode.ToString() + ". Retry:" + retry.ToString(), "");

            if (resp.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                if (retry > 0)
                {
                    retry--;
                    return Post(endpoint, headers, mediaType, body, param, includeCompany, retry);
                }
                if (retry == 0)
                {
                    throw new Exception($"Retry: {retry} CRITICAL ERROR... cannot authenticate to BC instance...");
                }
            }

            return resp;
        }

        /// <summary>
        /// Routes and retries exactly as Get does; no body is sent.
        /// </summary>
        public RestfulResponse Delete(string endpoint, List<string[]> headers, string mediaType, List<string[]> param, bool includeCompany = true, int retry = 1)
        {
            HttpClient client = Authenticate();
            if (includeCompany)
            {
                if (endpoint.ToLower().Contains("companies"))
                {
                    client.BaseAddress = new Uri(bcUrlNoCompany);
                }
                else
                {
                    client.BaseAddress = new Uri(bcUrl);
                }
            }
            else
            {
                client.BaseAddress = new Uri(bcUrlNoCompany);
            }

            RestfulResponse resp = Helpers.Restful.RestDELETE(client, endpoint, headers, mediaType, param);
            Logging.GetInstance().LogInformation("DELETE status" + resp.HttpStatusCode.ToString() + ". Retry:" + retry.ToString(), "");

            if (resp.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                if (retry > 0)
                {
                    retry--;
                    return Delete(endpoint, headers, mediaType, param, includeCompany, retry);
                }
                if (retry == 0)
                {
                    throw new Exception($"Retry: {retry} CRITICAL ERROR... cannot authenticate to BC instance...");
                }
            }

            return resp;
        }


        /// <summary>
        /// Routes and retries as Get does. includeIfMatch is handed to the Restful helper
        /// unchanged, and the status, message and full response content are logged on each attempt.
        /// </summary>
        public RestfulResponse Patch(string endpoint, List<string[]> headers, string mediaType, HttpContent body, List<string[]> param, bool includeCompany = true, bool includeIfMatch = true, int retry = 1)
        {
            HttpClient client = Authenticate();

            if (includeCompany)
            {
                if (endpoint.ToLower().Contains("companies"))
                {
                    client.BaseAddress = new Uri(bcUrlNoCompany);
                }
                else
                {
                    client.BaseAddress = new Uri(bcUrl);
                }
            }
            else
            {
                client.BaseAddress = new Uri(bcUrlNoCompany);
            }

            RestfulResponse resp = Helpers.Restful.RestPATCH(client, endpoint, headers, mediaType, body, param, includeIfMatch);
            Logging.GetInstance().LogInformation("PATCH status: " + resp.HttpStatusCode.ToString() + ". Retry:" + retry.ToString(), "");
            Logging.GetInstance().LogInformation("PATCH message: " + resp.HttpStatusMessage + ". Retry:" + retry.ToString(), "");
            Logging.GetInstance().LogInformation("PATCH content: " + resp.Content + ". Retry:" + retry.ToString(), "");

            if (resp.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                if (retry > 0)
                {
                    retry--;
                    return Patch(endpoint, headers, mediaType, body, param, includeCompany, includeIfMatch, retry);
                }
                if (retry == 0)
                {
                    throw new Exception($"Retry: {retry} CRITICAL ERROR... cannot authenticate to BC instance...");
                }
            }

            return resp;
        }


        /// <summary>
        /// Returns a new HttpClient carrying the bearer token for currentEnvironment, without a
        /// base address, which each caller sets afterwards.
        /// </summary>
        HttpClient Authenticate()
        {
            Logging.GetInstance().LogInformation("Authenticating BC " + currentEnvironment, null);
            // The token is fetched through its own short-lived HttpClient before the request
            // client is created.
            BcToken token = BcAuthenticator.GetToken(new HttpClient(), currentEnvironment);
            
            HttpClient httpClient = new HttpClient();
            AuthenticationHeaderValue header;
            header = new AuthenticationHeaderValue("Bearer", token.AccessToken);
            httpClient.DefaultRequestHeaders.Authorization = header;

            return httpClient;
        }
    }
}
