/*
 * Runs the ShoppingFeed, EffectConnect and Bynder clients against a LocalApi listener and checks
 * the method, path and body it recorded for each call. Jobs that go on to the staging database are
 * expected to throw SqlException, and the paging they did first is checked from the recorded
 * requests. Each test class uses its own port (5091, 5092, 5093). xUnit runs classes in parallel
 * but the tests within one class one after another, so listeners never share a port. EventingTests
 * uses a real RabbitMQ broker and reads the published message from a temporary queue.
 */
using System.Configuration;
using System.Data.SqlClient;
using System.Net;
using System.Reflection;
using System.Text;
using CCUtilities.Models.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using ValsaTor.Bynder;
using ValsaTor.Bynder.Models;
using ValsaTor.EffectConnect;
using ValsaTor.EffectConnect.Models;
using ValsaTor.Eventing;
using ValsaTor.ShoppingFeed;
using ValsaTor.ShoppingFeed.Handlers;
using ValsaTor.ShoppingFeed.Models;
using Xunit;

namespace ValsaTor.Tests
{
    /// <summary>
    /// The jobs of ShoppingFeed, EffectConnect, Bynder and Eventing need SQL Server; these tests run
    /// the parts of them that work without it. The marketplace APIs are answered by a listener on
    /// the port that secrets.json gives each of them.
    /// </summary>
    public class ShoppingFeedTests
    {
        [Fact]
        public void GenerateFeeds_WritesProductsWithCategoryTreeAttributesAndImages()
        {
            // The name holds markup characters and the third category is empty, so the asserts
            // below check XML escaping and that empty category levels are dropped from the joined
            // path.
            var product = new ShoppingFeedProduct
            {
                Reference = "1001", Name = "Saw <XL>", CategoryOne = "Tools", CategoryTwo = "Saws", CategoryThree = "",
                Attributes = new List<ShoppingFeedAttribute>
                {
                    new ShoppingFeedAttribute { Name = "colour", Value = "red", LanguageCode = "en" },
                    new ShoppingFeedAttribute { Name = "size", Value = "XL", LanguageCode = "" },
                },
                Images = new List<ShoppingFeedImage> { new ShoppingFeedImage { Type = "main", Url = "http://img/1001.jpg" } },
            };
            // WriteXml writes feed.xml into this configured folder, so the folder must exist
            // before the call.
            string folder = ConfigurationManager.AppSettings["ShoppingFeedFeedDirectory"];
            Directory.CreateDirectory(folder);

            // WriteXml is private, so it is called by reflection; only the XML writing runs,
            // without the database work of the full job.
            typeof(ShoppingFeedFeedHandler).GetMethod("WriteXml", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new ShoppingFeedFeedHandler(), new object[] { new ShoppingFeedCatalog { Products = new List<ShoppingFeedProduct> { product } } });

            var feed = System.Xml.Linq.XDocument.Load(Path.Combine(folder, "feed.xml")).Root.Element("products").Element("product");
            Assert.Equal("1001", feed.Element("reference").Value);
            Assert.Equal("Saw <XL>", feed.Element("name").Value);
            Assert.Equal("Tools > Saws", feed.Element("category").Element("name").Value);
            // An attribute with a language code gets the code as a prefix ("en" and "colour" give
            // "en_colour"); one with an empty code keeps its bare name ("size").
            Assert.Equal(new[] { "en_colour", "size" }, feed.Element("attributes").Elements("attribute").Select(a => a.Element("name").Value));
            Assert.Equal("main", feed.Element("images").Element("image").Attribute("type").Value);
        }

        [Fact]
        public void UpdateInventory_PutsStockOfTheStore()
        {
            // Every request other than a token request is answered with an empty JSON object.
            using var api = new LocalApi(5091, path => "{}");
            new ShoppingFeedRequestWrapper().UpdateInventory(new ShoppingFeedInventoryRequest
            {
                Inventory = new List<ShoppingFeedInventory> { new ShoppingFeedInventory { Reference = "1001", Quantity = 7 } },
            });

            // Assert.Single also proves no token request reached this port, because LocalApi
            // records token requests too.
            var request = Assert.Single(api.Requests);
            Assert.Equal("PUT /v1/catalog/5000/inventory", request.Method + " " + request.Path);
            Assert.Equal(7, (int)JObject.Parse(request.Body)["inventory"][0]["quantity"]);
        }

        [Fact]
        public void AdviseShipments_PostsCarrierAndTrackingOfTheOrder()
        {
            using var api = new LocalApi(5091, path => "{}");
            // The carrier name is passed but not asserted; only the order id, tracking link and
            // tracking number are checked in the body.
            new ShoppingFeedRequestWrapper().ShipOrder(42, "Chronopost", "https://track/?no=998877", "998877");

            var request = Assert.Single(api.Requests);
            Assert.Equal("POST /v1/store/5000/order/ship", request.Method + " " + request.Path);
            var order = JObject.Parse(request.Body)["order"][0];
            Assert.Equal(42, (long)order["id"]);
            Assert.Equal("https://track/?no=998877", (string)order["trackingLink"]);
            Assert.Equal("998877", (string)order["trackingNumber"]);
        }

        [Fact]
        public void CheckForCanceledOrders_ReadsTheStatusOfTheOrder()
        {
            // The answer carries the status the wrapper should read back, as a cancelled order.
            using var api = new LocalApi(5091, path => "{\"id\":42,\"status\":\"canceled\"}");
            var order = new ShoppingFeedRequestWrapper().GetSpecificOrder(42);

            Assert.Equal("GET /v1/store/5000/order/42", api.Requests.Single().Method + " " + api.Requests.Single().Path);
            Assert.Equal("canceled", order.Status);
        }
    }

    public class EffectConnectTests
    {
        [Fact]
        public void RetrieveCategories_FollowsPageTokensAndWaitsForStaging()
        {
            // The first page names "p2" as its next token and the second names none, so a correct
            // pager stops after two requests.
            using var api = new LocalApi(5092, path => path.Contains("pageToken=p2")
                ? "{\"categories\":[{\"identifier\":\"8\",\"name\":{\"en\":\"Saws\"},\"path\":[\"7\"]}]}"
                : "{\"nextPageToken\":\"p2\",\"categories\":[{\"identifier\":\"7\",\"name\":{\"en\":\"Tools\"},\"path\":[]}]}");

            // The job reads every page, then ends at the staging database, which is absent here;
            // it does not return before its work is done.
            Assert.Throws<SqlException>(() => new EffectConnectBroker().RetrieveCategories());
            // The last recorded request being page two shows the token went into the query string
            // and that no request followed a page without nextPageToken.
            Assert.Equal("GET /v3/categories?pageToken=p2", api.Requests.Last().Method + " " + api.Requests.Last().Path);
        }

        [Fact]
        public async Task CreateUpdateCategories_PutsNamesAndParent()
        {
            using var api = new LocalApi(5092, path => "{}");
            // One category with names in two languages and parent "7"; the body must be a JSON
            // array that keeps both the language map and the parent path.
            var response = await new EffectConnectRequestWrapper().CreateUpdateCategories(new List<EffectConnectCategory>
            {
                new EffectConnectCategory { Identifier = "8", Name = new Dictionary<string, string> { { "da", "Save" }, { "en", "Saws" } }, Path = new List<string> { "7" } },
            });

            Assert.True(response.IsSuccessStatusCode);
            var request = api.Requests.Last();
            Assert.Equal("PUT /v3/categories", request.Method + " " + request.Path);
            var category = JArray.Parse(request.Body)[0];
            Assert.Equal("Save", (string)category["name"]["da"]);
            Assert.Equal("7", (string)category["path"][0]);
        }

        [Fact]
        public async Task DeleteCategories_PostsTheIdentifiers()
        {
            using var api = new LocalApi(5092, path => "{}");
            // The dictionary key becomes the JSON property name of the identifier list.
            await new EffectConnectRequestWrapper().DeleteCategories(new Dictionary<string, string[]> { { "categoryIdentifiers", new[] { "7", "8" } } });

            var request = api.Requests.Last();
            Assert.Equal("POST /v3/categories/delete", request.Method + " " + request.Path);
            Assert.Equal(new[] { "7", "8" }, JObject.Parse(request.Body)["categoryIdentifiers"].Values<string>());
        }

        [Fact]
        public async Task RetrieveProducts_SearchesWithAttributesOverAllPages()
        {
            // Page one holds a full product with a next token; page two holds a sparse product, so
            // both paging and tolerance of missing fields are exercised.
            using var api = new LocalApi(5092, path => path.Contains("pageToken=p2")
                ? "{\"products\":[{\"identifier\":\"1002\",\"productParent\":{\"categoryIdentifiers\":[\"8\"]}}]}"
                : "{\"nextPageToken\":\"p2\",\"products\":[{\"identifier\":\"1001\",\"ean\":\"0000000001001\",\"weight\":1.5,\"productParent\":{\"brand\":\"Acme\",\"categoryIdentifiers\":[\"7\",\"8\"]}}]}");
            var products = await new EffectConnectRequestWrapper().RetrieveProducts(new[] { "1001", "1002" });

            Assert.Equal(new[] { "1001", "1002" }, products.Select(p => p.Identifier));
            Assert.Equal("Acme", products[0].ProductParent.Brand);
            Assert.Equal(1.5m, products[0].Weight);
            // Filtering by path leaves out any token request, so the count is only the search
            // calls: one per page.
            var search = api.Requests.Where(r => r.Path.StartsWith("/v3/products/search")).ToList();
            Assert.Equal(2, search.Count);
            Assert.True((bool)JObject.Parse(search[1].Body)["retrieveAttributes"]);
        }

        [Fact]
        public async Task CreateUpdateProducts_PutsParentsWithTheirProducts()
        {
            // The answer is a bare JSON string rather than an object.
            using var api = new LocalApi(5092, path => "\"process-1\"");
            var product = new EffectConnectProduct
            {
                Identifier = "1001", Sku = "1001", DeliveryTime = "5 days",
                Attributes = new List<EffectConnectProductAttribute>
                {
                    new EffectConnectProductAttribute
                    {
                        Identifier = "colour", Name = new Dictionary<string, string> { { "en", "colour" } },
                        Values = new List<EffectConnectProductAttributeValue> { new EffectConnectProductAttributeValue { Identifier = "red", Value = new Dictionary<string, string> { { "en", "red" } } } },
                    },
                },
            };
            await new EffectConnectRequestWrapper().CreateUpdateProducts(new List<EffectConnectParentProduct>
            {
                new EffectConnectParentProduct { Identifier = "1001", Brand = "Acme", CategoryIdentifiers = new List<string> { "7" }, Products = new List<EffectConnectProduct> { product } },
            });

            var request = api.Requests.Last();
            Assert.Equal("PUT /v3/product-parent-with-products", request.Method + " " + request.Path);
            var sent = JArray.Parse(request.Body)[0]["products"][0];
            Assert.Equal("1001", (string)sent["sku"]);
            // A JObject indexer gives null only for an absent property (an explicit JSON null
            // would be a JValue), so this proves the unset EAN is left out of the body.
            Assert.Null(sent["ean"]);
            Assert.Equal("red", (string)sent["attributes"][0]["values"][0]["value"]["en"]);
        }

        [Fact]
        public async Task DeleteProducts_PostsApiIdentifiers()
        {
            using var api = new LocalApi(5092, path => "\"process-2\"");
            await new EffectConnectRequestWrapper().DeleteProducts(new EffectConnectDeleteProductsRequest
            {
                ProductIdentifiers = new List<EffectConnectDeleteProductsRequestProductidentifier> { new EffectConnectDeleteProductsRequestProductidentifier { Type = "PRODUCT_API_IDENTIFIER", Identifier = "1001" } },
            });

            var request = api.Requests.Last();
            Assert.Equal("POST /v3/products/delete", request.Method + " " + request.Path);
            Assert.Equal("1001", (string)JObject.Parse(request.Body)["productIdentifiers"][0]["identifier"]);
        }

        [Fact]
        public async Task UpdateInventory_PatchesStockByProductApiIdentifier()
        {
            using var api = new LocalApi(5092, path => "\"process-3\"");
            var updates = new List<EffectConnectUpdateInventoryRequest>
            {
                new EffectConnectUpdateInventoryRequest { Identifier = new EffectConnectUpdateInventoryRequestIdentifier("PRODUCT_API_IDENTIFIER", "1001"), Stock = 5 },
            };
            // UpdateInventory is private, so it is called by reflection; Invoke returns object,
            // which is cast to Task so the call can be awaited.
            await (Task)typeof(EffectConnectRequestWrapper).GetMethod("UpdateInventory", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new EffectConnectRequestWrapper(), new object[] { updates });

            var request = api.Requests.Last();
            Assert.Equal("PATCH /v3/products", request.Method + " " + request.Path);
            var sent = JArray.Parse(request.Body)[0];
            Assert.Equal("PRODUCT_API_IDENTIFIER", (string)sent["identifier"]["type"]);
            Assert.Equal(5, (int)sent["stock"]);
        }
    }

    public class BynderTests
    {
        [Fact]
        public async Task SyncMetaProperties_FollowsNextPageBeforeStaging()
        {
            // The nextPage link is relative and has no "/api/" prefix; the assert below shows the
            // broker prefixes it, turning "1/taxonomy/metaproperties?page=2&limit=1000" into
            // "/api/1/taxonomy/metaproperties?page=2&limit=1000".
            using var api = new LocalApi(5093, path => path.Contains("page=2")
                ? "{\"metadata\":{},\"metaproperties\":[{\"id\":\"00000000-0000-0000-0000-000000000002\",\"name\":\"Size\"}]}"
                : "{\"metadata\":{\"nextPage\":\"1/taxonomy/metaproperties?page=2&limit=1000\"},\"metaproperties\":[{\"id\":\"00000000-0000-0000-0000-000000000001\",\"name\":\"Colour\"}]}");

            // Both pages are read; the job then ends at the staging database, which is absent here.
            await Assert.ThrowsAsync<SqlException>(() => new BynderBroker().SyncMetaProperties());
            Assert.Contains(api.Requests, r => r.Path == "/api/1/taxonomy/metaproperties?page=2&limit=1000");
        }

        [Fact]
        public void SyncAssets_ReadsMetaPropertiesFromPropertyFields()
        {
            // Property fields come in three shapes: an array with a null inside, a single string
            // under a capitalised "Property_" prefix, and a null value.
            string page = "[{\"id\":\"A-1\",\"name\":\"Saw\",\"datePublished\":null,\"propertyOptions\":[\"OPT-1\"],"
                        + "\"property_Colour\":[\"red\",null,\"blue\"],\"Property_Material\":\"steel\",\"property_Empty\":null}]";

            var asset = JsonConvert.DeserializeObject<List<BynderRetrieveAssetResponse>>(page).Single();

            Assert.Equal("A-1", asset.ID);
            Assert.Null(asset.DatePublished);
            Assert.Equal(new[] { "OPT-1" }, asset.PropertyOptions);
            // The prefix is matched regardless of case and stripped, and the properties keep the
            // order of the JSON.
            Assert.Equal(new[] { "Colour", "Material", "Empty" }, asset.Properties.Select(p => p.Name));
            // A null inside an array is dropped ([red, null, blue] gives red, blue), a single
            // string becomes a one-item list, and a null field becomes an empty list.
            Assert.Equal(new[] { "red", "blue" }, asset.Properties[0].Values);
            Assert.Equal(new[] { "steel" }, asset.Properties[1].Values);
            Assert.Empty(asset.Properties[2].Values);
        }

        [Fact]
        public async Task SyncCollections_PagesUntilTheCountBeforeStaging()
        {
            // The collection id ends with the last character of the path, which is the page number
            // ("page=1" gives "C-1"), so each page returns a distinct collection.
            using var api = new LocalApi(5093, path =>
                "{\"count\":2,\"collections\":[{\"id\":\"C-" + path.Last() + "\",\"name\":\"c\",\"IsPublic\":1}]}");

            await Assert.ThrowsAsync<SqlException>(() => new BynderBroker().SyncCollections());
            // With count 2 and limit 1, exactly pages 1 and 2 are asked for; a third request would
            // mean the pager ignored the count.
            Assert.Equal(new[] { "/api/v4/collections?limit=1&count=true&page=1", "/api/v4/collections?limit=1&count=true&page=2" },
                api.Requests.Where(r => r.Path.StartsWith("/api/v4/collections")).Select(r => r.Path));
        }
    }

    /// <summary>
    /// Needs RabbitMQ on 127.0.0.1:5672 (guest), as secrets.json says; .ci/run starts it.
    /// </summary>
    public class EventingTests
    {
        [Fact]
        public async Task TriggerDatabaseEvents_PublishesTheRowEventToTheDevelopmentExchange()
        {
            // Connects with the client's defaults (guest on port 5672) to read back what the
            // broker publishes.
            await using var connection = await new ConnectionFactory { HostName = "127.0.0.1" }.CreateConnectionAsync();
            await using var channel = await connection.CreateChannelAsync();
            // The exchange is declared before publishing so the queue can be bound; a redeclare
            // must use the same type and durability or RabbitMQ refuses it.
            await channel.ExchangeDeclareAsync("development_datahub", ExchangeType.Topic, durable: true);
            // The default QueueDeclareAsync makes a server-named, exclusive, auto-delete queue,
            // which goes away with the connection.
            string queue = (await channel.QueueDeclareAsync()).QueueName;
            // Bound before TriggerEvent runs, because a topic exchange drops a message that
            // matches no bound queue.
            await channel.QueueBindAsync(queue, "development_datahub", "item.changed");

            bool sent = new EventingBroker("Development").TriggerEvent(new GenericDatabaseSubscriberEventTelegramEvent(7, "BC", "1001", "Item"), "datahub", "item.changed");

            Assert.True(sent);
            // A single poll with auto-acknowledge and no wait, so it relies on the message being
            // in the queue once TriggerEvent has returned; an empty queue gives null and the next
            // line fails.
            var message = await channel.BasicGetAsync(queue, true);
            Assert.Equal("application/json", message.BasicProperties.ContentType);
            var data = JObject.Parse(Encoding.UTF8.GetString(message.Body.ToArray()));
            Assert.Equal(7, (int)data["ID"]);
            Assert.Equal("1001", (string)data["EntityKey"]);
            Assert.Equal("Item", (string)data["EntityType"]);
        }
    }

    /// <summary>
    /// An HTTP listener on 127.0.0.1 that answers a token request with a token and every other
    /// request with the given answer, keeping what it received.
    /// </summary>
    internal sealed class LocalApi : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Filled from the background loop under a lock on the list itself; tests read it after
        /// their calls have returned.
        /// </summary>
        public List<(string Method, string Path, string Body)> Requests { get; } = new List<(string, string, string)>();

        /// <summary>
        /// The answer function gets the path with its query string; the status code is applied to
        /// every response, token responses included.
        /// </summary>
        public LocalApi(int port, Func<string, string> answer, int status = 200)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The loop runs on a pool thread and serves one request at a time until the listener
            // closes.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContextAsync throws once Dispose closes the listener, and the catch
                        // ends the loop.
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    // PathAndQuery keeps the query, so answers can switch on "pageToken=p2" or
                    // "page=2".
                    string path = context.Request.Url.PathAndQuery;
                    // The body is read fully before answering so it can be recorded with the
                    // method and path.
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    lock (Requests)
                    {
                        Requests.Add((context.Request.HttpMethod, path, body));
                    }

                    context.Response.ContentType = "application/json";
                    context.Response.StatusCode = status;
                    // A fixed rate-limit header is sent with every response.
                    context.Response.Headers["X-Ratelimit-Remaining"] = "50";
                    // The match is ordinal and case-sensitive, so "pageToken" (capital T) is not
                    // taken for a token request, while any path holding lowercase "token" gets the
                    // access-token JSON.
                    byte[] bytes = Encoding.UTF8.GetBytes(path.Contains("token") ? "{\"access_token\":\"local\",\"expires_in\":3600}" : answer(path));
                    context.Response.OutputStream.Write(bytes);
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Closing the listener frees the port for the next test and ends the background loop.
        /// </summary>
        public void Dispose()
        {
            listener.Close();
        }
    }
}
