/*
 * Moves product data between SQL Server views and a remote product service, which is reached
 * through one shared request wrapper. RetrieveProducts fetches products for the item numbers in an
 * assortment view. It flattens each product into attribute, value and language rows, then inserts
 * them into a staging table from five parallel tasks. CreateUpdateProducts reads flattened rows
 * from another view and rebuilds one parent per item number, each with a single child product,
 * then sends them in sequential batches. DeleteProducts sends every item number from a deletion
 * view in one request.
 */
using System.Data.SqlClient;
using ValsaTor.EffectConnect.Models;
using CCUtilities.Helpers;
using ClosedXML.Excel;
using System.Data;
using System.Diagnostics;
using ValsaTor.Helpers;
using System.Runtime.CompilerServices;
using System.Web;

namespace ValsaTor.EffectConnect.Handlers;

public class EffectConnectProductHandler
{
    /// <summary>
    /// Built once in the constructor and used by all three public methods, so every remote call
    /// from one handler goes through the same wrapper.
    /// </summary>
    private EffectConnectRequestWrapper RequestWrapper { get; set; }

    public EffectConnectProductHandler()
    {
        this.RequestWrapper = new EffectConnectRequestWrapper();
    }

    public async Task RetrieveProducts()
    {
        // The item numbers in this view are the SKUs passed to the wrapper in a single call.
        var dt = SqlHelper.GetDataTableMsSql("SELECT [Itemnumber] FROM [DatahubSubscriber_EffectConnect].[dbo].[vAssortment]",
            ConnectionManager.GetDatahubConnection());
        var skus = dt.AsEnumerable().Select(x => x.Field<string>("Itemnumber")).ToArray();
        var result = new List<EffectConnectProduct>();

        result = await this.RequestWrapper.RetrieveProducts(skus!);
        
        var insertEntries = new Dictionary<string, List<DbProductInsertEntry>>();
        foreach (var product in result)
        {//product identifier = Itemnumber
            // Fixed fields such as brand, ean, weight, images and categories get an empty language
            // code and value name from the constructor defaults.
            var products = new List<DbProductInsertEntry>();
            // Categories are numbered from 1 in list order, so identifiers [A, B] become rows
            // category1 = A and category2 = B.
            for (int i = 0; i < product.ProductParent.CategoryIdentifiers.Count; i++)
            {
                products.Add(new DbProductInsertEntry($"category{i + 1}", product.ProductParent.CategoryIdentifiers[i]));
            }
            products.Add(new DbProductInsertEntry("brand", product.ProductParent.Brand ?? ""));
            products.Add(new DbProductInsertEntry("ean", product.Ean));
            // The weight is formatted with the current culture, the same culture Convert.ToDecimal
            // uses when CreateUpdateProducts parses weight rows.
            products.Add(new DbProductInsertEntry("weight", product.Weight.ToString()));
            // All images share one row joined by ';', so [a.jpg, b.jpg] becomes "a.jpg;b.jpg", the
            // form the images case in CreateUpdateProducts splits apart.
            var images = string.Join(';', product.Images);
            products.Add(new DbProductInsertEntry("images", images));
            foreach (var productAttributeTitle in product.Titles)
            {
                products.Add(new DbProductInsertEntry("title", productAttributeTitle.Value,
                                                      productAttributeTitle.Key));
            }
            foreach (var productAttributeDescription in product.Descriptions)
            {
                products.Add( new DbProductInsertEntry("description", productAttributeDescription.Value,
                                                       productAttributeDescription.Key));
            }
            // Custom attributes expand to one row per attribute, value and language: one value
            // translated into en and nl gives two rows that share the attribute identifier and the
            // value identifier.
            foreach (var attribute in product.Attributes)
            {
                var dest = attribute.Identifier;
                foreach (var valu in attribute.Values)
                {
                    var destvalname = valu.Identifier;
                    foreach (var localizedValue in valu.Value)
                    {
                        products.Add(new DbProductInsertEntry(dest, localizedValue.Value, localizedValue.Key,
                                                              destvalname));
                    }
                }
            }
            // Dictionary.Add throws ArgumentException if two products share an identifier, which
            // ends the method before any row is inserted.
            insertEntries.Add(product.Identifier, products);
        }

        var tasks = new List<Task>();
        var parts = 5;
        // With 11 products the part size is 3, giving parts of 3, 3, 3, 2 and 0 entries; with no
        // products the size is 0 and all five parts are empty.
        var partSize = (int)Math.Ceiling((double)insertEntries.Count / parts);
        var splittedDictionaries = new List<Dictionary<string, List<DbProductInsertEntry>>>();
        for (var i = 0; i < parts; i++)
        {
            // Take with a range clamps bounds that run past the end, so trailing parts come out
            // empty instead of throwing.
            var parted = insertEntries.Take((i * partSize)..(i * partSize + partSize));
            splittedDictionaries.Add(parted.ToDictionary(x => x.Key, y => y.Value));
        }
        foreach (var splittedDictionary in splittedDictionaries)
        {
            // Each part runs on its own thread-pool task, so rows from different parts are
            // inserted in no fixed order relative to each other.
            tasks.Add(Task.Run(async () =>
                               {
                                   // IndexOf gives the part's position, 0 to 4, for the log line.
                                   Console.WriteLine($"Starting task {splittedDictionaries.IndexOf(splittedDictionary)}");
                                   foreach (var (key, value) in splittedDictionary)
                                   {
                                       Console.WriteLine("about to loop kvp: " + key);
                                       foreach (var insertEntry in value)
                                       {
                                           // Each entry becomes one parameterised row, and the
                                           // item number comes from the dictionary key rather than
                                           // from the entry.
                                           var sql = @"INSERT INTO [DatahubStaging].[effectconnect_stg].[Products]
                                         ([Itemnumber]
                                         ,[DestinationAttributeName]
                                         ,[Attributevalue]
                                         ,[LanguageCode]
                                         ,[DestinationAttributeValueName])
                                         VALUES
                                         (@itemnumber
                                         ,@destinationAttributeName
                                         ,@attributevalue
                                         ,@languageCode
                                         ,@destinationAttributeValueName )";
                                           var parameters = new List<SqlParameter>();
                                           parameters.Add(new SqlParameter("@itemnumber", key));
                                           parameters.Add(new SqlParameter("@destinationAttributeName",insertEntry.DestinationAttributeName));
                                           parameters.Add(new SqlParameter("@attributevalue", insertEntry.Attributevalue));
                                           parameters.Add(new SqlParameter("@languageCode", insertEntry.LanguageCode));
                                           parameters.Add(new SqlParameter("@destinationAttributeValueName", insertEntry.DestinationAttritubeValueName));
                                           Console.WriteLine("about to insert " + key);
                                           SqlHelper.ExecuteNonQueryMsSql(sql,
                                                                          ConnectionManager.
                                                                              GetDatahubConnection(),
                                                                          parameters);
                                       }
                                   }
                                   return Task.CompletedTask;
                               }));
            
        }
        // Blocks until all five parts finish; if an insert throws, GetResult rethrows that
        // exception to the caller.
        Task.WhenAll(tasks).GetAwaiter().GetResult();
    }

    public async Task CreateUpdateProducts()
    {
        var newProducts = new List<EffectConnectParentProduct>();
        // The per-item sort by attribute name below is stable, so AttributeSorting still sets the
        // order among rows that share a name.
        var sql = @"SELECT [Itemnumber]
                                 ,[DestinationAttributeName]
                                 ,[Attributevalue]
                                 ,[LanguageCode]
                                 ,[DestinationAttributeValueName]
                                 ,[AttributeSorting]
                           FROM [DatahubSubscriber_EffectConnect].[dbo].[vProductsToCreateUpdate]
                           ORDER BY Itemnumber, AttributeSorting";

        var sw = new Stopwatch();
        sw.Start();
        var dt = SqlHelper.GetDataTableMsSql(sql,
                                             ConnectionManager.GetDatahubConnection());
        sw.Stop();
        Console.WriteLine($"SQL query took: {sw.Elapsed}");
        sw.Reset();
        sw.Start();
        // GroupBy keeps keys in first-seen order and keeps row order inside each group, so groups
        // follow the query's item number order.
        var groupedRows = dt.AsEnumerable().GroupBy(row => row.Field<string>("Itemnumber")).Select(group => group.ToList()).ToList();
        sw.Stop();
        Console.WriteLine($"Grouping 1 took: {sw.Elapsed}");
        sw.Reset();
        sw.Start();
        // The parent and product being filled live across loop passes, and each is added to
        // newProducts only when the next item starts or after the loop ends.
        var parentProduct = new EffectConnectParentProduct();
        var product = new EffectConnectProduct();
        var previousItemNumber = "";
        foreach (var itemRows in groupedRows)
        {
            var itemNumber = itemRows[0].Field<string>("Itemnumber");
            // Each group holds one item number, so this branch runs for every group: it saves the
            // previous item's parent with its one child and starts fresh objects.
            if (previousItemNumber != itemNumber)
            {
                if (previousItemNumber != "")
                {
                    parentProduct.Products.Add(product);
                    newProducts.Add(parentProduct);
                }

                parentProduct = new EffectConnectParentProduct();
                parentProduct.CategoryIdentifiers = new List<string>();
                parentProduct.Identifier = itemNumber;
                parentProduct.Titles = new Dictionary<string, string>();
                parentProduct.Descriptions = new Dictionary<string, string>();
                parentProduct.Images = new List<string>();
                parentProduct.Products = new List<EffectConnectProduct>();
                product = new EffectConnectProduct();
                product.Identifier = itemNumber;
                product.Sku = itemNumber;
                product.Titles = new Dictionary<string, string>();
                product.Descriptions = new Dictionary<string, string>();
                product.DeliveryTime = "5 days";
                product.Images = new List<string>();
                product.Attributes = new List<EffectConnectProductAttribute>();
                previousItemNumber = itemNumber;
            }

            
            // Sorting by name makes all rows of one attribute contiguous, which the name-change
            // check relies on; it also orders category1, category2 and category3 in that sequence.
            var itemRes = itemRows
                  .AsEnumerable()
                  .OrderBy(x => x.Field<string>("DestinationAttributeName"))
                  .ToList();
            // These two objects collect the rows of one custom attribute, so each attribute ends
            // up with exactly one value object that holds all its translations.
            var attribute = new EffectConnectProductAttribute();
            attribute.Name = new Dictionary<string, string>();
            attribute.Values = new List<EffectConnectProductAttributeValue>();
            var attributeValue = new EffectConnectProductAttributeValue();
            attributeValue.Value = new Dictionary<string, string>();
            var hasChangeToSave = false;
            string previousDestinationAttributeName = "";
            //we need to sort destination attributenames in alphabetical order
            foreach (var rowItem in itemRes)
            {
                var destinationAttributeName = rowItem.Field<string>("DestinationAttributeName");
                var destinationAttributeValueName = rowItem.Field<string>("DestinationAttributeValueName");
                var attributeValueString = rowItem.Field<string>("Attributevalue");
                var laguageCode = rowItem.Field<string>("LanguageCode");
                // Only the default case sets hasChangeToSave, so a name change after custom rows
                // closes that attribute under the previous name. For example, rows color/en,
                // color/nl and then size/en close color with both translations when size arrives.
                if (previousDestinationAttributeName != destinationAttributeName
                    && hasChangeToSave)
                {
                    attribute.Identifier =previousDestinationAttributeName;
                    attribute.Values.Add(attributeValue);
                    product.Attributes.Add(attribute);
                    attribute = new EffectConnectProductAttribute();
                    attribute.Name = new Dictionary<string, string>();
                    attribute.Values = new List<EffectConnectProductAttributeValue>();
                    attributeValue =new EffectConnectProductAttributeValue();
                    attributeValue.Value = new Dictionary<string, string>();
                    hasChangeToSave = false;
                }
                switch (destinationAttributeName)
                {
                    case "ean":
                        // Short EANs are zero-padded on the left, so "12345" becomes
                        // "0000000012345"; values of 13 or more characters stay unchanged.
                        var ean= attributeValueString.PadLeft(13, '0');
                        product.Ean = ean;
                        break;
                    case "title":
                        // A second title row for the same language makes Dictionary.Add throw.
                        parentProduct.Titles.Add(laguageCode, attributeValueString);
                        product.Titles.Add(laguageCode, attributeValueString);
                        break;
                    case "description":
                        parentProduct.Descriptions.Add(laguageCode, attributeValueString);
                        product.Descriptions.Add(laguageCode, attributeValueString);
                        break;
                    case "weight":
                        // The text is parsed with the current culture; a null value gives 0, and
                        // text that is not a number throws FormatException.
                        product.Weight = Convert.ToDecimal(attributeValueString);
                        break;
                    case "brand":
                        parentProduct.Brand = attributeValueString;
                        break;
                    case "images":
                        // Null image rows are skipped. Otherwise each ';'-separated part is added
                        // to both the parent and the product, and an empty string still adds one
                        // empty entry.
                        if(attributeValueString is not null)
                        {
                            var images = attributeValueString.Split(';');
                            for(int i = 0; i < images.Length; i++)
                            {
                                var image = images[i];
                                parentProduct.Images.Add(image);
                                product.Images.Add(image);
                            }
                        }
                        break;
                    // Category rows only append to the parent's list, which keeps the alphabetical
                    // order set by the sort above.
                    case "category1":
                        parentProduct.CategoryIdentifiers.Add(attributeValueString);
                        break;
                    case "category2":
                        parentProduct.CategoryIdentifiers.Add(attributeValueString);
                        break;
                    case "category3":
                        parentProduct.CategoryIdentifiers.Add(attributeValueString);
                        break;
                    // Price rows are read but add nothing to the product.
                    case "price":
                        break;
                    default:
                        // Only the first English row sets the value identifier, taken from the
                        // value name or else from the value text; rows in other languages never
                        // set it.
                        if (attributeValue.Identifier == null && laguageCode == "en")
                        {
                            //effectconnect uses the first value as key for the rest of the enum values
                            attributeValue.Identifier = destinationAttributeValueName ??attributeValueString;
                        }
                        // Both dictionaries are keyed by language code, so two rows of one
                        // attribute with the same language make Add throw.
                        attribute.Name.Add(laguageCode, destinationAttributeName);
                        attributeValue.Value.Add(laguageCode, attributeValueString);
                        hasChangeToSave = true;
                        break;
                }

                previousDestinationAttributeName = destinationAttributeName;
                
            }

            // The item's last custom attribute has no later name change to close it, so it is
            // closed here. Its value identifiers are then set to the attribute name, replacing any
            // taken from an English row.
            if (hasChangeToSave)
            {
                attribute.Identifier =previousDestinationAttributeName;
                attribute.Values.Add(attributeValue);
                attribute.Values.ForEach(x => x.Identifier = previousDestinationAttributeName);
                product.Attributes.Add(attribute);
            }
        }

        // The last item has no following item to trigger its flush, so it is added here; with no
        // rows at all nothing is added.
        if (previousItemNumber != "")
        {
            parentProduct.Products.Add(product);
            newProducts.Add(parentProduct);
        }
        // This timing covers the grouping and building phases together, because the stopwatch
        // restarted after the first grouping.
        sw.Stop();
        Console.WriteLine($"Creating all products took: {sw.Elapsed}");
        sw.Reset();
        var parts = 5;
        // Products are sent in about five batches of ceiling(count / 5): 11 products give a size
        // of 3 and batches of 3, 3, 3 and 2. An empty list gives a size of 0 and no batches, so
        // nothing is sent.
        var chunkSize = (int)Math.Ceiling((double)newProducts.Count / parts);
        var splittedProducts = newProducts.Select((value,index) => new { Value = value, Index = index })
                        .GroupBy(x => x.Index / chunkSize)
                        .Select(group => group.Select(x => x.Value).ToList())
                        .ToList();;
        // Batches are awaited one after another, so an exception from the wrapper stops every
        // later batch from being sent.
        foreach (var productBatch in splittedProducts)
        {
            await this.RequestWrapper.CreateUpdateProducts(productBatch);
        }
        
    }

    public async Task DeleteProducts()
    {
        // The item numbers in the deletion view are the products to remove.
        var skus = SqlHelper.GetDataTableMsSql("SELECT [Itemnumber]\r\n                           FROM [DatahubSubscriber_EffectConnect].[dbo].[vProductsToDelete]",
            ConnectionManager.GetDatahubConnection()).AsEnumerable().Select(x => x.Field<string>("Itemnumber")).ToArray();
        // All identifiers go into one request typed as API identifiers, and an empty view still
        // sends a request with an empty list.
        var request = new EffectConnectDeleteProductsRequest();
        request.ProductIdentifiers = new List<EffectConnectDeleteProductsRequestProductidentifier>();
        foreach (var sku in skus)
        {
            request.ProductIdentifiers.Add(new EffectConnectDeleteProductsRequestProductidentifier()
            {
                Type = "PRODUCT_API_IDENTIFIER",
                Identifier = sku
            });
        }
        await this.RequestWrapper.DeleteProducts(request);
    }

    /// <summary>
    /// Holds one staging row without its item number, which is kept as the dictionary key; language
    /// code and value name default to empty strings for fields that have neither.
    /// </summary>
    private class DbProductInsertEntry
    {
        public DbProductInsertEntry(string destinationAttributeName, string attributevalue,
                                    string languageCode = "", string destinationAttributeValueName = "")
        {
            DestinationAttributeName = destinationAttributeName;
            Attributevalue = attributevalue;
            LanguageCode = languageCode;
            DestinationAttritubeValueName = destinationAttributeValueName;
        }
        public string DestinationAttributeName { get; set; }
        public string Attributevalue { get; set; }
        public string LanguageCode { get; set; }
        public string DestinationAttritubeValueName { get; set; }

    }
}
