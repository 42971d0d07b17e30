/*
 * Copies meta properties and their options from the taxonomy API into staging tables.
 * RetrieveMetaProperties and RetrieveMetaPropertyValues each follow next-page links by recursion
 * and return one merged response. SyncMetaProperties fetches all meta properties first; then a
 * pool task per property inserts the property row, fetches its options and inserts one row per
 * option. Before storage, each ID has the character at index 23 removed.
 */
using ValsaTor.Bynder.Models;
using LanriNia.Helpers;
using LanriNia.Wrappers;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RestSharp;
using System.Data.SqlClient;
using VaultConnector;

namespace ValsaTor.Bynder.Handlers
{
    public class BynderMetaPropertyHandler
    {
        readonly HttpRequestWrapper _httpRequestWrapper;

        private int _requestCount;

        public BynderMetaPropertyHandler()
        {
            _httpRequestWrapper = new HttpRequestWrapper(
                SecretsConnector.GetSecretValue("BynderAPI-BaseUrl")
            );

            _httpRequestWrapper.AddOAuthAuthentication(
                SecretsConnector.GetSecretValue("BynderAPI-ClientId"),
                SecretsConnector.GetSecretValue("BynderAPI-ClientSecret"),
                "asset:read asset:write collection:read collection:write meta.assetbank:read meta.assetbank:write",
                SecretsConnector.GetSecretValue("BynderAPI-TokenUrl"),
                "client_credentials"
            );
        }

        public async Task SyncMetaProperties()
        {
            // Retrieve all meta properties, and insert them into the staging database
            List<Task> metaPropertyTasks = new List<Task>();

            // All meta property pages are fetched before any insert starts.
            foreach (var metaProperty in (await RetrieveMetaProperties()).MetaProperties)
            {

                metaPropertyTasks.Add(Task.Run(async () =>
                {
                    await InsertMetaPropertyToStagingDatabase(metaProperty);

                    List<Task> metaPropertyValueTasks = new List<Task>();
                    // A property's options are requested only after its own row has been written.
                    foreach (var metaPropertyValue in (await RetrieveMetaPropertyValues(metaProperty.ID)).Options)
                    {
                        // The insert has no await, so each option row is written during this call,
                        // one after another.
                        metaPropertyValueTasks.Add(InsertMetaPropertyValueToStagingDatabase(metaProperty.ID, metaPropertyValue));
                    }
                    await Task.WhenAll(metaPropertyValueTasks);

                }));
            }
            await Task.WhenAll(metaPropertyTasks);
        }
        
        /// <summary>
        /// Recursion merges pages front to back. Example: with pages A, B and C, C returns as it
        /// is, B becomes B+C, and A becomes A+B+C.
        /// </summary>
        async Task<BynderRetrieveMetaPropertiesResponse> RetrieveMetaProperties(string? nextPageEndpoint = null)
        {
            // Later pages use the NextPage value as the request resource exactly as returned.
            var request = new RestRequest(nextPageEndpoint ?? "1/taxonomy/metaproperties?page=1&limit=1000", Method.Get);
            var response = await _httpRequestWrapper.ExecuteRequest(request);
            Interlocked.Add(ref _requestCount, 1);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var metaPropertiesResponse = JsonConvert.DeserializeObject<BynderRetrieveMetaPropertiesResponse>(response.Content);
                if (!string.IsNullOrEmpty(metaPropertiesResponse.MetaData.NextPage))
                {
                    var nextPageMetaPropertiesResponse = await RetrieveMetaProperties(metaPropertiesResponse.MetaData.NextPage);
                    metaPropertiesResponse.MetaProperties = metaPropertiesResponse.MetaProperties.Concat(nextPageMetaPropertiesResponse.MetaProperties).ToArray();
                }
                return metaPropertiesResponse;
            }
            else
            {
                throw new Exception($"Failed to retrieve meta properties. Status code: {response.StatusCode}, Content: {response.Content}");
            }
        }

        async Task<BynderRetrieveMetaPropertyValuesResponse> RetrieveMetaPropertyValues(string metaPropertyId, string? nextPageEndpoint = null)
        {
            // Once a next-page endpoint is given, metaPropertyId is used only in the error
            // message.
            var request = new RestRequest(nextPageEndpoint ?? $"1/taxonomy/metaproperties/{metaPropertyId}/options?limit=1000", Method.Get);
            var response = await _httpRequestWrapper.ExecuteRequest(request);
            Interlocked.Add(ref _requestCount, 1);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var metaPropertyValuesResponse = JsonConvert.DeserializeObject<BynderRetrieveMetaPropertyValuesResponse>(response.Content);
                if(!string.IsNullOrEmpty(metaPropertyValuesResponse.MetaData.NextPage))
                {
                    var nextPageMetaPropertyValuesResponse = await RetrieveMetaPropertyValues(metaPropertyId, metaPropertyValuesResponse.MetaData.NextPage);
                    // The options from deeper pages are appended after this page's options.
                    metaPropertyValuesResponse.Options = metaPropertyValuesResponse.Options.Concat(nextPageMetaPropertyValuesResponse.Options).ToArray();
                }
                return metaPropertyValuesResponse;
            }
            else
            {
                throw new Exception($"Failed to retrieve meta property values for meta property ID {metaPropertyId}. Status code: {response.StatusCode}, Content: {response.Content}");
            }
        }

        Task InsertMetaPropertyToStagingDatabase(BynderRetrieveMetaPropertiesResponseMetaProperty metaProperty)
        {
            // Remove(23, 1) drops the single character at index 23; an ID shorter than 24
            // characters throws ArgumentOutOfRangeException.
            var bynderId = metaProperty.ID.Remove(23, 1);
            var sql = @"INSERT INTO [DatahubStaging].[bynder_stg].[MetaProperties]
                           ([BynderID]
                           ,[Name])
                           VALUES
                           (@bynderId
                           ,@name)";
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@bynderId", bynderId));
            parameters.Add(new SqlParameter("@name", metaProperty.Name));
            
            SqlHelper.ExecuteNonQueryMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
            return Task.CompletedTask;
        }

        Task InsertMetaPropertyValueToStagingDatabase(string metaPropertyId, BynderRetrieveMetaPropertyValuesResponseOption metaPropertyValue)
        {
            // The parent ID gets the same removal, so MetaProperties_BynderID equals the BynderID
            // stored by InsertMetaPropertyToStagingDatabase.
            metaPropertyId = metaPropertyId.Remove(23, 1);
            var bynderId = metaPropertyValue.ID.Remove(23, 1);

            var sql = @"INSERT INTO [DatahubStaging].[bynder_stg].[MetaPropertyValues]
                           ([MetaProperties_BynderID]
                           ,[BynderID]
                           ,[Name])
                           VALUES
                           (@bynderMetaPropertiesGuid
                           ,@bynderId
                           ,@name)";
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@bynderMetaPropertiesGuid", metaPropertyId));
            parameters.Add(new SqlParameter("@bynderId", bynderId));
            parameters.Add(new SqlParameter("@name", metaPropertyValue.Name));
            
            SqlHelper.ExecuteNonQueryMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
            return Task.CompletedTask;
        }   
    }
}
