/*
 * Turns per-attribute database rows into one catalogue XML file. GenerateFeed reads rows sorted by
 * item number and folds each run of rows for one item into a ShoppingFeedProduct. When an item is
 * closed it gets that item's images from GetImages, which runs one query per product. After the
 * last row the whole ShoppingFeedCatalog goes to WriteXml, which writes every product to feed.xml
 * in the configured folder. All products are held in memory until writing starts.
 */
using ValsaTor.Helpers;
using ValsaTor.ShoppingFeed.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;

namespace ValsaTor.ShoppingFeed.Handlers
{
    /// <summary>
    /// Builds the catalogue XML file from product attribute rows and image records, then writes it
    /// to the folder of the setting ShoppingFeedFeedDirectory.
    /// </summary>
    public class ShoppingFeedFeedHandler
    {
        private DBFacade DBFacade { get; set; }
        /// <summary>
        /// Read once when the handler is created. If the setting is missing this is null, and
        /// Path.Combine in WriteXml throws ArgumentNullException.
        /// </summary>
        private String xmlFilePath = ConfigurationManager.AppSettings["ShoppingFeedFeedDirectory"];

        public ShoppingFeedFeedHandler()
        {
            DBFacade = new DBFacade(false);
        }

        public void GenerateFeed()
        {
            ShoppingFeedCatalog catalog = new ShoppingFeedCatalog();
            catalog.Products = new List<ShoppingFeedProduct>();

            // The ORDER BY on Itemnumber keeps all rows of one item together, and the grouping
            // loop below relies on that: rows of one item separated by another item would become
            // two products with the same reference.
            string sql = @"SELECT [Itemnumber]
                                 ,[FeedAttributeName]
                                 ,[Attributevalue]
                                 ,[LanguageCode]
                           FROM [DatahubSubscriber_FullDatasets].[shoppingfeed].[vProductData] order by Itemnumber, AttributeCategory";
            DataTable result = DBFacade.GetDataTable(sql, null);

            // Starts with a null Reference as a sentinel, so the first row always opens a new
            // product and no empty product is added to the catalogue.
            ShoppingFeedProduct feedProduct = new ShoppingFeedProduct();

            foreach (DataRow row in result.Rows)
            {
                // A change of item number closes the product being built. Example: for rows A, A,
                // B, the first A opens A and the second A is added to it. B then adds A with its
                // images to the catalogue and opens B, which is added after the loop.
                if (row["Itemnumber"].ToString() != feedProduct.Reference)
                {
                    if (feedProduct.Reference != null)
                    {
                        feedProduct.Images = GetImages(feedProduct.Reference);
                        catalog.Products.Add(feedProduct);
                    }
                    feedProduct = new ShoppingFeedProduct();
                    feedProduct.Reference = row["Itemnumber"].ToString();
                    feedProduct.Attributes = new List<ShoppingFeedAttribute>();
                    feedProduct.Images = new List<ShoppingFeedImage>();
                }

                // Field<String> gives null for a database null, so a missing value leaves the
                // named property null. The default branch uses ToString instead, which turns a
                // database null into an empty string.
                String attributeValue = row.Field<String>("Attributevalue");

                // Each name in the cases fills a fixed product property. A second row with the
                // same name for one item overwrites the first, so the order of rows within an item
                // decides which value stays.
                switch (row["FeedAttributeName"].ToString())
                {
                    case "gtin":
                        feedProduct.GTIN = attributeValue;
                        break;
                    case "product_name":
                        feedProduct.Name = attributeValue;
                        break;
                    case "price":
                        feedProduct.Price = attributeValue;
                        break;
                    case "weight":
                        feedProduct.Weight = attributeValue;
                        break;
                    case "brand":
                        feedProduct.Brand = attributeValue;
                        break;
                    case "category_one":
                        feedProduct.CategoryOne = attributeValue;
                        break;
                    case "category_two":
                        feedProduct.CategoryTwo = attributeValue;
                        break;
                    case "category_three":
                        feedProduct.CategoryThree = attributeValue;
                        break;
                    case "description_long":
                        feedProduct.DescriptionLong = attributeValue;
                        break;
                    case "description_short":
                        feedProduct.DescriptionShort = attributeValue;
                        break;
                    // Any other name becomes a free attribute that keeps its language code, so one
                    // name can appear once per language.
                    default:
                        ShoppingFeedAttribute attribute = new ShoppingFeedAttribute();
                        attribute.Name = row["FeedAttributeName"].ToString();
                        attribute.Value = row["Attributevalue"].ToString();
                        attribute.LanguageCode = row["LanguageCode"].ToString();
                        feedProduct.Attributes.Add(attribute);
                        break;
                }
            }

            // Adds the last product, which the loop never closes because no later item number
            // follows it. With no rows at all, Reference is still null, and a file with an empty
            // products element is written.
            if (feedProduct.Reference != null)
            {
                feedProduct.Images = GetImages(feedProduct.Reference);
                catalog.Products.Add(feedProduct);
            }

            WriteXml(catalog);
        }

        private void WriteXml(ShoppingFeedCatalog catalog)
        {
            // StreamWriter on a path creates the file or overwrites an existing one. The nested
            // using blocks dispose the XmlWriter first, which flushes it before the stream is
            // closed.
            using (StreamWriter sw = new StreamWriter(Path.Combine(xmlFilePath, "feed.xml")))
            using (XmlWriter writer = XmlWriter.Create(sw))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("catalog");

                writer.WriteStartElement("products");

                foreach (ShoppingFeedProduct product in catalog.Products)
                {
                    writer.WriteStartElement("product");
                    writer.WriteElementString("reference", product.Reference);

                    writer.WriteElementString("gtin", product.GTIN);

                    writer.WriteStartElement("name");
                    // CDATA keeps characters such as & and < verbatim without escaping. Text
                    // containing ]]> makes WriteCData throw ArgumentException.
                    writer.WriteCData(product.Name);
                    writer.WriteEndElement();

                    writer.WriteElementString("price", product.Price);
                    // A fixed 0 is written for every product. Per-item quantities are sent by the
                    // inventory handler through a separate request path.
                    writer.WriteElementString("quantity", "0");
                    writer.WriteElementString("weight", product.Weight);

                    writer.WriteStartElement("brand");
                    writer.WriteStartElement("name");
                    writer.WriteCData(product.Brand);
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    // Joins up to three levels into one path. For example, CategoryOne "Tools",
                    // CategoryTwo "Saws" and an empty CategoryThree give "Tools > Saws", because
                    // empty or null lower levels add no separator.
                    string fullCategoryTree = product.CategoryOne;
                    if (!string.IsNullOrEmpty(product.CategoryTwo))
                    {
                        fullCategoryTree += " > " + product.CategoryTwo;
                    }
                    if (!string.IsNullOrEmpty(product.CategoryThree))
                    {
                        fullCategoryTree +=  " > " + product.CategoryThree;
                    }

                    writer.WriteStartElement("category");
                    writer.WriteStartElement("name");
                    writer.WriteCData(fullCategoryTree);
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteStartElement("description");
                    writer.WriteStartElement("full");
                    writer.WriteCData(product.DescriptionLong);
                    writer.WriteEndElement();
                    writer.WriteStartElement("short");
                    writer.WriteCData(product.DescriptionShort);
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteStartElement("images");

                    // Images are written in the order GetImages returns them, so the main image
                    // comes first.
                    foreach (ShoppingFeedImage image in product.Images)
                    {
                        // type main or alternative
                        writer.WriteStartElement("image");
                        writer.WriteAttributeString("type", image.Type);
                        writer.WriteCData(image.Url);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("attributes");

                    // attributes with languagecode 
                    foreach (ShoppingFeedAttribute attribute in product.Attributes)
                    {
                        // An empty code gives the bare name; otherwise the code and an underscore
                        // are prefixed. For example, code "de" and name "color" give "de_color".
                        // The code comes from ToString, so it is never null.
                        String languageCode = "";
                        if (attribute.LanguageCode != "")
                        {
                            languageCode = attribute.LanguageCode + "_";
                        }
                        writer.WriteStartElement("attribute");
                        writer.WriteStartElement("name");
                        writer.WriteCData(languageCode + attribute.Name);
                        writer.WriteEndElement();
                        writer.WriteStartElement("value");
                        writer.WriteCData(attribute.Value);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }

                // Closes the products and catalog elements opened at the start, in reverse order.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns the item's .jpg images that have ImageType below 25 and are not flagged deleted,
        /// sorted by ImageType. An item with no such files gets an empty list, which produces an
        /// empty images element.
        /// </summary>
        private List<ShoppingFeedImage> GetImages(String itemnumber)
        {
            string webApiBaseUrl = "https://webapi.example/ProductMasterData/GetImageByFilename/";
            List<ShoppingFeedImage> result = new List<ShoppingFeedImage>();

            // The CAST to INT makes the column arrive as Int32, which the (int) unboxing below
            // needs, since unboxing any other numeric type throws InvalidCastException. DISTINCT
            // removes repeated filename and type pairs.
            string sql = @"SELECT DISTINCT [Filename]
                                  ,CAST([ImageType] AS INT) AS [ImageType]
                              FROM [DatahubMaster].[masterdb].[ProductImageFiles] where Itemnumber = @itemnumber AND ImageType < 25 AND [Datahub_Deleted] = 0
                              AND Filename LIKE '%.jpg'
                              ORDER BY ImageType";

            List<SqlParameter> parameters = new List<SqlParameter>();
            // Passing the item number as a parameter keeps it out of the SQL text.
            parameters.Add(new SqlParameter("@itemnumber", itemnumber));
            DataTable dataTable = DBFacade.GetDataTable(sql, parameters);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                ShoppingFeedImage image = new ShoppingFeedImage();

                // The first row has the lowest ImageType because of the ORDER BY, so it becomes
                // the main image and every later row is an alternative. When two rows share the
                // lowest ImageType, the database decides which comes first.
                if (i == 0)
                {
                    image.Type = "main";
                }
                else
                {
                    image.Type = "alternative";
                }

                image.ImageNumber = (int)dataTable.Rows[i]["ImageType"];
                // The URL is the fixed service base followed by the file name exactly as stored.
                image.Url = webApiBaseUrl + dataTable.Rows[i]["Filename"].ToString();

                result.Add(image);
            }

            return result;
        }
    }
}
