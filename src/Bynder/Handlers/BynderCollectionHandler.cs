/*
 * Copies collections and their asset membership from the remote API into staging tables.
 * GetCollections pages through every collection before any insert. Each collection then gets a
 * pool task that inserts its row, fetches its asset IDs and inserts one CollectionAssets row per
 * asset, with at most 20 of those inserts in flight per collection. The HTTP wrapper is built the
 * same way as in the other handlers, and _requestCount is shared by the concurrent relation
 * requests.
 */
using ValsaTor.Bynder.Converters.ValsaTor.Bynder.Models;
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
    public class BynderCollectionHandler
    {
        readonly HttpRequestWrapper _httpRequestWrapper;

        /// <summary>
        /// Raised with Interlocked because GetCollectionAssetRelations runs from many pool tasks at
        /// once.
        /// </summary>
        private int _requestCount;

        public BynderCollectionHandler()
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

        public async Task SyncCollections()
        {
            // Retrieve all collections, and insert them into the staging database
            var collectionTasks = new List<Task>();
            // All collections are in memory before the first insert starts.
            foreach (var collection in await GetCollections())
            {
                collectionTasks.Add(Task.Run(async () =>
                {
                    await InsertCollectionIntoStagingDatabase(collection);

                    List<Task> collectionAssetTasks = new List<Task>();
                    // The asset IDs are requested only after the collection row has been written.
                    var collectionAssetsRelations = await GetCollectionAssetRelations(collection.ID);
                    // A new semaphore is made for each collection, so the cap of 20 applies per
                    // collection, and the total across collections can be higher.
                    SemaphoreSlim semaphore = new SemaphoreSlim(20); // SemaphoreSlim to limit concurrency to 20

                    foreach (var assetId in collectionAssetsRelations)
                    {
                        // Every relation task is created up front; each one waits on the semaphore
                        // before inserting.
                        collectionAssetTasks.Add(Task.Run(async () =>
                        {
                            await semaphore.WaitAsync();
                            try
                            {
                                await InsertCollectionAssetIntoStagingDatabase(collection.ID, assetId);
                            }
                            finally
                            {
                                // Releasing in finally frees the slot even when an insert throws,
                                // so the remaining tasks are not blocked.
                                semaphore.Release();
                            }
                        }));
                    }

                    await Task.WhenAll(collectionAssetTasks);
                }));

            }
            // Completes only when every collection and all of its link inserts have finished.
            await Task.WhenAll(collectionTasks);
        }

        /// <summary>
        /// Requests one collection per page and recurses until the number gathered reaches the
        /// total reported by the first page, or a page comes back empty. Example: a count of 12 gives 12 requests and 12 levels
        /// of recursion.
        /// </summary>
        async Task<List<BynderRetrieveCollectionsResponseCollection>> GetCollections(int? totalCollectionCount = null, int page = 1, List<BynderRetrieveCollectionsResponseCollection>? collections = null)
        {

            // count=true asks the service for the total in Count, but the code reads that total
            // only on the first call.
            var request = new RestRequest($"v4/collections?limit=1&count=true&page={page}", Method.Get);
            var response = await _httpRequestWrapper.ExecuteRequest(request);
            Interlocked.Add(ref _requestCount, 1);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var responseObject = JsonConvert.DeserializeObject<BynderRetrieveCollectionsResponse>(response.Content);
                // The list is created on the first call and passed down, so every level adds to
                // and returns the same instance.
                if(collections == null)
                {
                    collections = new List<BynderRetrieveCollectionsResponseCollection>();
                }
                collections.AddRange(responseObject.Collections);

                if (totalCollectionCount == null)
                {
                    // Example: Count 3 gives pages 1, 2 and 3. After page 3 the list holds 3
                    // items, 3 < 3 is false, and the recursion ends.
                    totalCollectionCount = responseObject.Count;
                }

                // If the service reports more than it returns, this keeps requesting later pages
                // until an empty page comes back.
                if (collections.Count < totalCollectionCount && responseObject.Collections.Any())
                {
                    return await GetCollections(totalCollectionCount, page + 1, collections);
                }
                else
                {
                    return collections;
                }
            }
            else
            {
                throw new Exception($"Failed to retrieve collections. Status code: {response.StatusCode}, Content: {response.Content}");
            }
        }

        async Task<string[]> GetCollectionAssetRelations(string collectionId)
        {
            // This is a single request with no paging parameters, so the result is whatever one
            // response contains.
            var request = new RestRequest($"v4/collections/{collectionId}/media", Method.Get);
            var response = await _httpRequestWrapper.ExecuteRequest(request);
            Interlocked.Add(ref _requestCount, 1);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // The body is parsed as a plain JSON array of asset ID strings.
                var responseObject = JsonConvert.DeserializeObject<string[]>(response.Content);
                return responseObject;
            }
            else
            {
                throw new Exception($"Failed to retrieve assets for collection {collectionId}. Status code: {response.StatusCode}, Content: {response.Content}");
            }
        }

        Task InsertCollectionIntoStagingDatabase(BynderRetrieveCollectionsResponseCollection collection)
        {
            var sql = @"INSERT INTO [DatahubStaging].[bynder_stg].[Collections]
                           ([BynderID]
                           ,[Name]
                           ,[Description]
                           ,[IsPublic]
                           ,[DateModified]
                           ,[DateCreated])
                           VALUES
                           (@bynderId
                           ,@name
                           ,@description
                           ,@isPublic
                           ,@dateModified
                           ,@dateCreated )";
            var parameters = new List<SqlParameter>();
            // The ID is lowercased, matching the Collections_BynderID values written in the link
            // rows.
            parameters.Add(new SqlParameter("@bynderId", collection.ID.ToLower()));
            parameters.Add(new SqlParameter("@name", collection.Name));
            // Only Description is turned into DBNull when null; Name and the dates are bound
            // unchanged.
            parameters.Add(new SqlParameter("@description", (object)collection.Description ?? DBNull.Value));
            parameters.Add(new SqlParameter("@isPublic", Convert.ToBoolean(collection.IsPublic)));
            parameters.Add(new SqlParameter("@dateModified", collection.DateModified));
            parameters.Add(new SqlParameter("@dateCreated", collection.DateCreated));
            
            SqlHelper.ExecuteNonQueryMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
            // The SQL call has already been made, so a completed task is returned.
            return Task.CompletedTask;
        }

        Task InsertCollectionAssetIntoStagingDatabase(string collectionId, string assetId)
        {
            var sql = @"INSERT INTO [DatahubStaging].[bynder_stg].[CollectionAssets]
                           ([Collections_BynderID]
                           ,[Assets_BynderID])
                           VALUES
                           (@collectionsBynderId
                           ,@assetsBynderId)";
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@collectionsBynderId", collectionId.ToLower()));
            // Both IDs are lowercased to match the lowercase keys stored in the Collections and
            // Assets rows.
            parameters.Add(new SqlParameter("@assetsBynderId", assetId.ToLower()));
            
            SqlHelper.ExecuteNonQueryMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
            return Task.CompletedTask;
        }
    }
}
