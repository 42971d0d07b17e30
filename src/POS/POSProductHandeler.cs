/*
 * Reads pending product changes for one store from Datahub views joined to TransactionTable and
 * turns each row into a create or update article request with a single variant. A second path
 * reads barcode changes and builds, for each matching stored item, a create request carrying the
 * new barcode and an update request that re-marks the existing article under its old barcode. The
 * cleanup methods delete the TransactionTable row behind a processed request, keyed on SourceTable
 * and SourceRowID, so the join no longer returns it on the next read. Every method opens and
 * disposes its own connection; only the connection string is shared.
 */
using System.Data.SqlClient;
using ValsaTor.POS.Models;

namespace ValsaTor.POS
{
    public class POSProductHandeler
    {
        /// <summary>
        /// Field initializers run during construction, so each new handler looks up the secret
        /// once, and a failing lookup makes construction itself throw.
        /// </summary>
        private string connectionString = VaultConnector.SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString");
        /// <summary>
        /// Returns creates and updates as separate lists, adding one article with exactly one
        /// variant per row read. Rows whose Command is neither create nor update are skipped. The
        /// store must be a key of the view map ("dk" or "fi"); any other value makes the dictionary
        /// indexer throw KeyNotFoundException while the query text is built, after the connection
        /// is already open.
        /// </summary>
        public (List<DdDCreateArticle>, List<DdDUpdateArticle>) AllChangedArticles(string store)
        {
            Dictionary<string, string> viewName = new Dictionary<string, string>();

            // Selects the view per store, which also decides which column values feed the
            // requests, for example "fi" reads vProductMasterData_SIN.
            viewName = new Dictionary<string, string>
            {
                { "dk", "[vProductMasterData]" },
                { "fi", "[vProductMasterData_SIN]" }
            };
            List<DdDCreateArticle> articlesToCreate = new List<DdDCreateArticle>();
            List<DdDUpdateArticle> articlesToUpdate = new List<DdDUpdateArticle>();

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // The view name is placed into the SQL text because an identifier cannot be a
                // parameter; only the two fixed map values can reach it. Each
                // isnull(nullif(x,''),' ') turns both NULL and an empty parameter into one space:
                // '' becomes NULL, then ' '. Every parameter string read below is therefore
                // non-empty.
                using (SqlCommand query = new SqlCommand($@"SELECT
                                    p.[SourceTable],
                                    p.[SourceRowID],
                                    p.[styleId],
                                    p.[variantId],
                                    p.[barcode],
                                    p.[styleSalesPrice],
                                    p.[variantSalesPrice],
                                    p.[styleCostPrice],
                                    p.[variantCostPrice],
                                    isnull(nullif(p.[styleParameter1],''),' ') as [styleParameter1],
                                    isnull(nullif(p.[styleParameter2],''),' ') as [styleParameter2],
	                                isnull(nullif(p.[styleParameter3],''),' ') as [styleParameter3],
                                    isnull(nullif(p.[styleParameter4],''),' ') as [styleParameter4],
                                    isnull(nullif(p.[styleParameter5],''),' ') as [styleParameter5],
                                    isnull(nullif(p.[variantParameter1],''),' ') as [variantParameter1],
                                    isnull(nullif(p.[variantParameter2],''),' ') as [variantParameter2],
                                    isnull(nullif(p.[variantParameter3],''),' ') as [variantParameter3],
                                    isnull(nullif(p.[variantParameter4],''),' ') as [variantParameter4],
                                    isnull(nullif(p.[variantParameter5],''),' ') as [variantParameter5],
                                    p.[CompanyCode],
                                    p.[Command],
                                    p.itemGroupId
                                FROM
                                    [DatahubSubscriber_DdD].[dbo].{viewName[store]} AS p
                                JOIN
                                    [DatahubSubscriber_DdD].[dbo].[TransactionTable] AS t
                                ON
                                    p.[SourceRowID] = t.[SourceRowID]
                                WHERE
                                    p.[SourceTable] = @val2
                                    AND CompanyCode = @val1", connection))
                {
                    // Both filters derive from the store code. For store "dk", CompanyCode must
                    // equal "dk" and SourceTable must equal "ItemMasterDatadk", the same
                    // SourceTable the cleanup methods delete by.
                    query.Parameters.AddWithValue("@val1", store);
                    query.Parameters.AddWithValue("@val2", $"ItemMasterData{store}");

                    using (var reader = query.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The variant prices are used for both the article and its variant;
                            // the style price columns are selected but not read. The value passes
                            // through a string, which Convert.ToDecimal parses with the current
                            // culture. A NULL column gives an empty string, which
                            // Convert.ToDecimal rejects with a FormatException, so both prices
                            // must be present on every row.
                            var outSalePrice = Convert.ToDecimal(Convert.ToString(reader["variantSalesPrice"]));
                            var outCostPrice = Convert.ToDecimal(Convert.ToString(reader["variantCostPrice"]));
                            // The match ignores case, so "Create" and "CREATE" take this branch,
                            // and the Command value is copied unchanged into the request.
                            if (reader["Command"].ToString().ToLower() == "create")
                            {
                                // A create request uses fixed values: groupId 639 and itemGroup
                                // 90. Its supplier is 359 for "dk" and 2 for any other store,
                                // which here can only be "fi". styleId and variantId are not read
                                // on this path. datahubRowId keeps the SourceRowID that
                                // ArticleCreateCleanup later deletes by.
                                var article = new DdDCreateArticle
                                {
                                    command = reader["Command"].ToString(),
                                    datahubRowId = Convert.ToInt32(reader["SourceRowID"]),
                                    groupId = 639,
                                    supplierId = store == "dk" ? 359 : 2,
                                    itemGroup = 90,
                                    matchOnEan = true,
                                    styleParameter1 = Convert.ToString(reader["styleParameter1"]),
                                    styleParameter2 = Convert.ToString(reader["styleParameter2"]),
                                    styleParameter3 = Convert.ToString(reader["styleParameter3"]),
                                    styleParameter4 = Convert.ToString(reader["styleParameter4"]),
                                    styleParameter5 = Convert.ToString(reader["styleParameter5"]),
                                    salesPrice = outSalePrice,
                                    costPrice = outCostPrice,
                                    variantInformation = new List<DdDVariant>()
                                };
                                // The row's barcode becomes the variant's EAN, and the variant
                                // repeats the article's prices.
                                var variant = new DdDVariant
                                {
                                    eAN = Convert.ToString(reader["barcode"]),
                                    variantParameter1 = Convert.ToString(reader["variantParameter1"]),
                                    variantParameter2 = Convert.ToString(reader["variantParameter2"]),
                                    variantParameter3 = Convert.ToString(reader["variantParameter3"]),
                                    variantParameter4 = Convert.ToString(reader["variantParameter4"]),
                                    variantParameter5 = Convert.ToString(reader["variantParameter5"]),
                                    salesPrice = outSalePrice,
                                    costPrice = outCostPrice,
                                };
                                article.variantInformation.Add(variant);
                                articlesToCreate.Add(article);

                            }
                            else if (reader["Command"].ToString().ToLower() == "update")
                            {
                                // An update request takes styleId, variantId and itemGroupId from
                                // the row, so those columns must not be NULL here or
                                // Convert.ToInt32 throws. The supplier depends on the store in the
                                // same way as for a create request.
                                var article = new DdDUpdateArticle
                                {
                                    command = reader["Command"].ToString(),
                                    datahubRowId = Convert.ToInt32(reader["SourceRowID"]),
                                    styleId = Convert.ToInt32(reader["styleId"]),
                                    supplierId = store == "dk" ? 359 : 2,
                                    itemGroup = Convert.ToInt32(reader["itemGroupId"]),
                                    matchOnEan = true,
                                    styleParameter1 = Convert.ToString(reader["styleParameter1"]),
                                    styleParameter2 = Convert.ToString(reader["styleParameter2"]),
                                    styleParameter3 = Convert.ToString(reader["styleParameter3"]),
                                    styleParameter4 = Convert.ToString(reader["styleParameter4"]),
                                    styleParameter5 = Convert.ToString(reader["styleParameter5"]),
                                    salesPrice = outSalePrice,
                                    costPrice = outCostPrice,
                                    variantInformation = new List<DdDUpdateVariant>()
                                };
                                // Unlike a create variant, an update variant carries the row's
                                // variantId, so a NULL variantId throws here.
                                var variant = new DdDUpdateVariant
                                {
                                    eAN = Convert.ToString(reader["barcode"]),
                                    variantId = Convert.ToInt32(reader["variantId"]),
                                    variantParameter1 = Convert.ToString(reader["variantParameter1"]),
                                    variantParameter2 = Convert.ToString(reader["variantParameter2"]),
                                    variantParameter3 = Convert.ToString(reader["variantParameter3"]),
                                    variantParameter4 = Convert.ToString(reader["variantParameter4"]),
                                    variantParameter5 = Convert.ToString(reader["variantParameter5"]),
                                    salesPrice = outSalePrice,
                                    costPrice = outCostPrice,
                                };
                                article.variantInformation.Add(variant);
                                articlesToUpdate.Add(article);
                            }
                        }
                    }
                }
            }
            // Both lists are empty when the join returns no rows for the store.
            return (articlesToCreate, articlesToUpdate);
        }

        /// <summary>
        /// Works in two phases on one connection. First it reads every barcode change into memory
        /// and closes that reader, because a connection without multiple active result sets cannot
        /// run the per-change queries while a reader is open. Then, for each change, it looks up
        /// the stored item rows and adds one create and one update article per row found. The two
        /// returned lists therefore stay parallel: index i in both comes from the same stored item
        /// row.
        /// </summary>
        public (List<DdDCreateArticle>, List<DdDUpdateArticle>) ReplaceBarcode(string store)
        {
            List<DdDCreateArticle> articles = new List<DdDCreateArticle>();
            List<DdDUpdateArticle> updateArticles = new List<DdDUpdateArticle>();

            List<DdDBarChange> barChanges = new List<DdDBarChange>();

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                // The CompanyCode test sits in the inner join's ON clause, which filters the same
                // way a WHERE would. A change row is returned only while a TransactionTable row
                // with its SourceRowID exists.
                using (SqlCommand barcodeChangesCommand = new SqlCommand(@"  SELECT
                                                b.[SourceTable],
                                                b.[SourceRowID],
                                                b.[CCItemnumber],
                                                b.[retailItemNumber],
                                                b.[BARSALES],
                                                b.[variantId],
                                                b.[CompanyCode]
                                            FROM
                                                [DatahubSubscriber_DdD].[dbo].[vDdDItemBarcodeChange] AS b
                                            JOIN
                                                [DatahubSubscriber_DdD].[dbo].[TransactionTable] AS t
                                            ON
                                                b.[SourceRowID] = t.[SourceRowID]
                                                AND CompanyCode = @val1", connection))
                {
                    barcodeChangesCommand.Parameters.AddWithValue("@val1", store);
                    using (var reader = barcodeChangesCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Values are kept as strings, and a NULL column becomes an empty
                            // string. variantId stays a string for the lookup parameter and is
                            // parsed only when the update variant is built. SourceRowID must not
                            // be NULL, or Convert.ToInt32 throws.
                            var barChange = new DdDBarChange();
                            barChange.SourceTable = reader["SourceTable"].ToString();
                            barChange.SourceRowID = Convert.ToInt32(reader["SourceRowID"]);
                            barChange.CCItemnumber = reader["CCItemnumber"].ToString();
                            barChange.retailItemNumber = reader["retailItemNumber"].ToString();
                            barChange.BARSALES = reader["BARSALES"].ToString();
                            barChange.variantId = reader["variantId"].ToString();
                            barChanges.Add(barChange);
                        }
                    }
                }

                // Looks up the stored items for one variant and store. The IN subquery
                // additionally requires that variant to still appear in the barcode change view.
                // Unlike the article query, parameter columns are not wrapped in isnull/nullif, so
                // NULL values come back as empty strings.
                var readDddItemTable =
                    @"SELECT [Datahub_RowId]
                                          ,[groupId]
                                          ,[styleId]
                                          ,[supplierId]
                                          ,[itemGroupId]
                                          ,[variantId]
                                          ,[barcode]
                                          ,[styleSalesPrice]
                                          ,[styleCostPrice]
                                          ,[variantSalesPrice]
                                          ,[variantCostPrice]
                                          ,[styleParameter1]
                                          ,[styleParameter2]
                                          ,[styleParameter3]
                                          ,[styleParameter4]
                                          ,[styleParameter5]
                                          ,[variantParameter1]
                                          ,[variantParameter2]
                                          ,[variantParameter3]
                                          ,[variantParameter4]
                                          ,[variantParameter5]
                                          ,[CompanyCode]
                                          ,[CompositeKey]
                                          ,[Datahub_CreatedDate]
                                          ,[Datahub_ModifiedDate]
                                          ,[Datahub_ValidityDate]
                                          ,[Datahub_DeletedDate]
                                          ,[Datahub_HasChanged]
                                          ,[Datahub_Deleted]
                                    FROM [DatahubMaster].[masterdb].[DddItems]
                                    WHERE variantId = @val1
                                    AND CompanyCode = @val2
                                    AND variantId IN (
                                        SELECT variantId
                                        FROM [DatahubSubscriber_DdD].[dbo].[vDdDItemBarcodeChange])";

                // Runs one query per change. A change whose variant has no stored item adds
                // nothing, and a variant with several stored rows adds one create/update pair per
                // row.
                foreach (var barChange in barChanges)
                {
                    using (SqlCommand itemCommand = new SqlCommand(readDddItemTable, connection))
                    {
                        itemCommand.Parameters.AddWithValue("@val1", barChange.variantId);
                        itemCommand.Parameters.AddWithValue("@val2", store);
                        using (var reader = itemCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {

                                // A create request here takes groupId, supplier and itemGroup from
                                // the stored item rather than fixed values, and sets matchOnEan to
                                // false. command stays unset. The article takes the style prices,
                                // while its variant takes the variant prices. Convert.ToInt32 and
                                // Convert.ToDecimal throw InvalidCastException when any of these
                                // columns is NULL.
                                var newArticle = new DdDCreateArticle
                                {
                                    datahubRowId = Convert.ToInt32(reader["Datahub_RowId"]),
                                    groupId = Convert.ToInt32(reader["groupId"]),
                                    supplierId = Convert.ToInt32(reader["supplierId"]),
                                    itemGroup = Convert.ToInt32(reader["itemGroupId"]),
                                    matchOnEan = false,
                                    styleParameter1 = Convert.ToString(reader["styleParameter1"]),
                                    styleParameter2 = Convert.ToString(reader["styleParameter2"]),
                                    styleParameter3 = Convert.ToString(reader["styleParameter3"]),
                                    styleParameter4 = Convert.ToString(reader["styleParameter4"]),
                                    styleParameter5 = Convert.ToString(reader["styleParameter5"]),
                                    salesPrice = Convert.ToDecimal(reader["styleSalesPrice"]),
                                    costPrice = Convert.ToDecimal(reader["styleCostPrice"]),
                                };
                                // The new barcode from the change row becomes the EAN of the
                                // article being created.
                                var newVariant = new DdDVariant
                                {
                                    eAN = barChange.BARSALES,
                                    variantParameter1 = Convert.ToString(reader["variantParameter1"]),
                                    variantParameter2 = Convert.ToString(reader["variantParameter2"]),
                                    variantParameter3 = Convert.ToString(reader["variantParameter3"]),
                                    variantParameter4 = Convert.ToString(reader["variantParameter4"]),
                                    variantParameter5 = Convert.ToString(reader["variantParameter5"]),
                                    salesPrice = Convert.ToDecimal(reader["variantSalesPrice"]),
                                    costPrice = Convert.ToDecimal(reader["variantCostPrice"]),
                                };
                                newArticle.variantInformation = new List<DdDVariant>();
                                newArticle.variantInformation.Add(newVariant);
                                articles.Add(newArticle);


                                // The update request targets the existing styleId with the stored
                                // item's old barcode and leaves command unset. Its datahubRowId is
                                // the change row's SourceRowID, not Datahub_RowId, so
                                // BarcodeChangeCleanup deletes the right TransactionTable entry.
                                // Group and price values are copied from the create request just
                                // built, so both halves of the pair agree.
                                var updateArticle = new DdDUpdateArticle();
                                updateArticle.styleId = Convert.ToInt32(reader["styleId"]);
                                updateArticle.datahubRowId = barChange.SourceRowID;
                                updateArticle.supplierId = newArticle.supplierId;
                                updateArticle.itemGroup = newArticle.itemGroup;
                                updateArticle.matchOnEan = true;
                                // Marks the old article by prefixing "I-", so a styleParameter1 of
                                // "Shirt" is sent as "I-Shirt". An empty value becomes just "I-".
                                updateArticle.styleParameter1 = "I-" +
                                    newArticle.styleParameter1;
                                updateArticle.styleParameter2 = newArticle.styleParameter2;
                                updateArticle.styleParameter3 = newArticle.styleParameter3;
                                updateArticle.styleParameter4 = newArticle.styleParameter4;
                                updateArticle.styleParameter5 = newArticle.styleParameter5;
                                updateArticle.salesPrice = newArticle.salesPrice;
                                updateArticle.costPrice = newArticle.costPrice;
                                var updateVariant = new DdDUpdateVariant();
                                // Parsed from the stored string. An empty or non-numeric variantId
                                // throws FormatException and stops the whole run, including pairs
                                // already built.
                                updateVariant.variantId = Convert.ToInt32(barChange.variantId);
                                updateVariant.eAN =  Convert.ToString(reader["barcode"]);
                                updateVariant.variantParameter1 =
                                    newArticle.variantInformation[0].variantParameter1;
                                updateVariant.variantParameter2 =
                                    newArticle.variantInformation[0].variantParameter2;
                                // Only variant parameters 3 and 5 get the "I-" prefix; parameters
                                // 1, 2 and 4 are copied unchanged.
                                updateVariant.variantParameter3 = "I-" +
                                    newArticle.variantInformation[0].variantParameter3;
                                updateVariant.variantParameter4 =
                                    newArticle.variantInformation[0].variantParameter4;
                                updateVariant.variantParameter5 = "I-" +
                                    newArticle.variantInformation[0].variantParameter5;
                                updateVariant.salesPrice = newArticle.variantInformation[0].salesPrice;
                                updateVariant.costPrice = newArticle.variantInformation[0].costPrice;
                                updateArticle.variantInformation = new List<DdDUpdateVariant>();
                                updateArticle.variantInformation.Add(updateVariant);
                                updateArticles.Add(updateArticle);
                            }
                        }
                    }
                }
            }
            // Empty lists result when there are no barcode changes or none has a stored item.
            return (articles, updateArticles);
        }

        /// <summary>
        /// Removes the TransactionTable entry of one barcode change, using the SourceTable
        /// "BarcodeChange" and the article's datahubRowId. This matches the update articles from
        /// ReplaceBarcode, whose datahubRowId holds the change row's SourceRowID. If
        /// ExecuteNonQuery throws, Close is skipped but the using block still disposes the
        /// connection, and the exception reaches the caller.
        /// </summary>
        public void BarcodeChangeCleanup(DdDUpdateArticle article)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                var sql = @"DELETE FROM [DatahubSubscriber_DdD].[dbo].[TransactionTable]
                               WHERE [SourceTable] = @SourceTable AND [SourceRowID] = @SourceRowID";
                using (SqlCommand deleteCommand = new SqlCommand(sql, connection))
                {
                    deleteCommand.Parameters.AddWithValue("@SourceTable", "BarcodeChange");
                    deleteCommand.Parameters.AddWithValue("@SourceRowID", article.datahubRowId);

                    connection.Open();
                    int result = deleteCommand.ExecuteNonQuery();

                    connection.Close();

                    // Any positive count, including more than one row, counts as success. Zero
                    // deleted rows is only logged and printed, and the method returns normally
                    // either way.
                    if (result > 0)
                    {
                        Logging.GetInstance().LogInformation("POS barcode change cleanup successful.", null);
                        Console.WriteLine("Rows deleted successfully.");
                    }
                    else
                    {
                        Logging.GetInstance().LogError("POS barcode change cleanup failed!", null);

                        Console.WriteLine("No rows were deleted.");
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entry of a processed update request. The SourceTable is built as
        /// "ItemMasterData" plus the store, the same value AllChangedArticles filters on, so once
        /// the row is deleted the inner join stops returning it. Passing a different store than the
        /// one used for reading deletes nothing, and that is only logged as an error.
        /// </summary>
        public void ArticleCangeCleanup(DdDUpdateArticle article, string store)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                var sql = @"DELETE FROM [DatahubSubscriber_DdD].[dbo].[TransactionTable]
                               WHERE [SourceTable] = @SourceTable AND [SourceRowID] = @SourceRowID";
                using (SqlCommand deleteCommand = new SqlCommand(sql, connection))
                {
                    deleteCommand.Parameters.AddWithValue("@SourceTable", $"ItemMasterData{store}");
                    deleteCommand.Parameters.AddWithValue("@SourceRowID", article.datahubRowId);

                    connection.Open();
                    int result = deleteCommand.ExecuteNonQuery();

                    connection.Close();

                    if (result > 0)
                    {
                        Logging.GetInstance().LogInformation("POS article change cleanup successful.", null);
                        Console.WriteLine("Rows deleted successfully.");
                    }
                    else
                    {
                        Logging.GetInstance().LogError("POS article change cleanup failed!", null);

                        Console.WriteLine("No rows were deleted.");
                    }
                }
            }
        }

        /// <summary>
        /// Same deletion as ArticleCangeCleanup, but for a create request from AllChangedArticles,
        /// whose datahubRowId is the row's SourceRowID. It writes the same log messages as the
        /// change cleanup, so the log alone does not show which request was cleaned up.
        /// </summary>
        public void ArticleCreateCleanup(DdDCreateArticle article, string store)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                var sql = @"DELETE FROM [DatahubSubscriber_DdD].[dbo].[TransactionTable]
                               WHERE [SourceTable] = @SourceTable AND [SourceRowID] = @SourceRowID";
                using (SqlCommand deleteCommand = new SqlCommand(sql, connection))
                {
                    deleteCommand.Parameters.AddWithValue("@SourceTable", $"ItemMasterData{store}");
                    deleteCommand.Parameters.AddWithValue("@SourceRowID", article.datahubRowId);

                    connection.Open();
                    int result = deleteCommand.ExecuteNonQuery();

                    connection.Close();

                    if (result > 0)
                    {
                        Logging.GetInstance().LogInformation("POS article change cleanup successful.", null);
                        Console.WriteLine("Rows deleted successfully.");
                    }
                    else
                    {
                        Logging.GetInstance().LogError("POS article change cleanup failed!", null);

                        Console.WriteLine("No rows were deleted.");
                    }
                }

            }
        }
    }
}
