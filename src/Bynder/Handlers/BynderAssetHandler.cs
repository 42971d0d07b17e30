/*
 * Copies every asset from the remote media API into staging tables. The constructor sets up one
 * HTTP wrapper from a base URL and OAuth client-credentials settings read from the secret store.
 * SyncAssets first collects all pages through GetAssets, so if any page request fails the run
 * stops before anything is written. After that, each asset gets its own pool task, which inserts
 * the asset row and then one link row per option ID.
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
    public class BynderAssetHandler
    {
        readonly HttpRequestWrapper _httpRequestWrapper;

        /// <summary>
        /// Counts API calls for the progress message and is raised with Interlocked.
        /// </summary>
        private int _requestCount;

        public BynderAssetHandler()
        {
            _httpRequestWrapper = new HttpRequestWrapper(
                SecretsConnector.GetSecretValue("BynderAPI-BaseUrl")
            );

            // The scope string and the other settings match those used by the collection and meta
            // property handlers.
            _httpRequestWrapper.AddOAuthAuthentication(
                SecretsConnector.GetSecretValue("BynderAPI-ClientId"),
                SecretsConnector.GetSecretValue("BynderAPI-ClientSecret"),
                "asset:read asset:write collection:read collection:write meta.assetbank:read meta.assetbank:write",
                SecretsConnector.GetSecretValue("BynderAPI-TokenUrl"),
                "client_credentials"
            );
        }

        public async Task SyncAssets()
        {
            List<Task> assetTasks = new List<Task>();
            // GetAssets returns only after the last page, so this loop starts once the whole asset
            // list is in memory.
            foreach (var asset in await GetAssets())
            {
                // There is one Task.Run per asset and no cap, so the inserts for every asset are
                // queued to the thread pool at once.
                assetTasks.Add(Task.Run(async () =>
                {
                    await InsertAssetIntoStagingDatabase(asset);

                    List<Task> assetPropertyTasks = new List<Task>();
                    // The null-conditional comparison is false for a null array, so an asset
                    // without PropertyOptions gets no link rows.
                    if (asset.PropertyOptions?.Length > 0)
                    {
                        foreach (var metaPropertyValueId in asset.PropertyOptions)
                        {
                            // The insert method has no await, so its SQL call is made during this
                            // call and the link inserts are issued one after another.
                            assetPropertyTasks.Add(InsertAssetPropertyValueIntoStagingDatabase(asset.ID, metaPropertyValueId));
                        }
                    }
                    await Task.WhenAll(assetPropertyTasks);

                }));
            }
            // If any asset task throws, WhenAll still waits for the others and then rethrows.
            await Task.WhenAll(assetTasks);
        }

        /// <summary>
        /// Follows cursor pagination by recursion: each level fetches 40 assets and appends
        /// whatever the deeper calls return. It stops on an empty page or when the next-cursor
        /// header is absent. Example: 90 assets give pages of 40, 40 and 10. If the third page
        /// still carries a cursor, a fourth request returns 0 items and ends the recursion.
        /// </summary>
        async Task<List<BynderRetrieveAssetResponse>> GetAssets(string? nextPageCursor = null)
        {
            var assetEndpoint = "v4/media?limit=40";
            if(nextPageCursor != null)
            {
                // The cursor is escaped because it is sent as a query-string value.
                assetEndpoint += $"&cursor={Uri.EscapeDataString(nextPageCursor)}";
            }
            var request = new RestRequest(assetEndpoint, Method.Get);
            var response = await _httpRequestWrapper.ExecuteRequest(request);
            Interlocked.Add(ref _requestCount, 1);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var assets = JsonConvert.DeserializeObject<List<BynderRetrieveAssetResponse>>(response.Content);

                // An empty page ends the recursion even if a cursor header came with it.
                if(assets.Count == 0)
                {
                    return assets;
                }

                if (response.Headers.Any(h => h.Name == "X-Bynder-NextCursor"))
                {
                    var nextCursor = response.Headers.First(h => h.Name == "X-Bynder-NextCursor").Value.ToString();
                    // This progress line is written only when another page follows.
                    Console.WriteLine($"Request {_requestCount}: Retrieved {assets.Count} assets. Next cursor: {nextCursor}");
                    var nextPageAssets = await GetAssets(nextCursor);
                    assets.AddRange(nextPageAssets);
                }

                return assets;
            }
            else
            {
                // Any status other than 200 throws, and the pages already gathered are discarded.
                throw new Exception($"Failed to retrieve assets. Status code: {response.StatusCode}, Content: {response.Content}");
            }
        }

        async Task InsertAssetIntoStagingDatabase(BynderRetrieveAssetResponse asset)
        {
            // IDs are stored in lowercase. The link rows here and the rows in the collection
            // handler use the same form, so joins on BynderID match.
            var bynderId = asset.ID.ToLower();
            var sql = @"INSERT INTO [DatahubStaging].[bynder_stg].[Assets]
                           ([BynderID]
                           ,[Name]
                           ,[Description]
                           ,[Type]
                           ,[BrandID]
                           ,[DatePublished]
                           ,[TransformBaseUrl]
                           ,[FileSize]
                           ,[Height]
                           ,[Width])
                           VALUES
                           (@bynderId
                           ,@name
                           ,@description
                           ,@type
                           ,@brandId
                           ,@datePublished
                           ,@transformBaseUrl
                           ,@fileSize
                           ,@height
                           ,@width )";
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@bynderId", bynderId));
            parameters.Add(new SqlParameter("@name", asset.Name));
            parameters.Add(new SqlParameter("@description", asset.Description));
            parameters.Add(new SqlParameter("@type", asset.Type));
            parameters.Add(new SqlParameter("@brandId", asset.BrandID));
            // Only DatePublished and TransformBaseUrl are turned into DBNull when null; the other
            // fields are bound as they are.
            parameters.Add(new SqlParameter("@datePublished", (object) asset.DatePublished ?? DBNull.Value));
            parameters.Add(new SqlParameter("@transformBaseUrl", (object) asset.TransformBaseUrl ?? DBNull.Value));
            parameters.Add(new SqlParameter("@fileSize", asset.FileSize));
            parameters.Add(new SqlParameter("@height", asset.Height));
            parameters.Add(new SqlParameter("@width", asset.Width));
            
            
            // The method contains no await, so this call is made before the returned task
            // completes.
            SqlHelper.ExecuteNonQueryMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
        }

        async Task InsertAssetPropertyValueIntoStagingDatabase(string assetId, string metaPropertyValueId)
        {
            metaPropertyValueId = metaPropertyValueId.ToLower();
            assetId = assetId.ToLower();
            var sql = @"INSERT INTO [DatahubStaging].[bynder_stg].[AssetMetaPropertyValues]
                           ([Assets_BynderID]
                           ,[MetaPropertyValues_BynderID])
                           VALUES
                           (@assetsBynderId
                           ,@metaPropertyValuesBynderId)";
            
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@assetsBynderId", assetId));
            parameters.Add(new SqlParameter("@metaPropertyValuesBynderId", metaPropertyValueId));
            
            SqlHelper.ExecuteNonQueryMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
        }
    }
}
