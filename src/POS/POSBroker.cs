/*
 * Moves product, item group and transaction data between a point-of-sale service reached through
 * DdDConnection, a SQL database reached through DBFacade, and order posting through
 * TransactionFactory. The public methods are separate entry points. Some pull data from the
 * service. Some push article and variant changes worked out by POSProductHandeler. Others read
 * item rows from SQL and create or update an article for each row. One DdDConnection, one
 * POSProductHandeler and one DBFacade are built per broker and shared by its methods, while
 * UpdateDDDItem and LogBeforeUpdate each open a fresh DdDConnection per call.
 */
using ValsaTor.BC.FactoryClasses;
using ValsaTor.Helpers;
using ValsaTor.POS.Mappers;
using ValsaTor.POS.Models;
using Newtonsoft.Json;
using System.Data;
using System.Text.RegularExpressions;

namespace ValsaTor.POS
{
    public class POSBroker
    {
        // db connection
        DBFacade dbFacade;
        /// <summary>
        /// Shared service connection used by the fetch, article and barcode methods; the
        /// variant-update helpers below create their own instead.
        /// </summary>
        DdDConnection dddCon = new DdDConnection();
        /// <summary>
        /// Supplies the change sets and the cleanup calls used by UpdateArticlesDdD and
        /// UpdateBarcode.
        /// </summary>
        POSProductHandeler productHandler = new POSProductHandeler();
        public POSBroker()
        {
            this.dbFacade = new DBFacade(false);

        }
        /// <summary>
        /// Only triggers the fetch on the connection; this method returns nothing, so whatever is
        /// done with the articles happens inside DdDConnection.
        /// </summary>
        public void GetProducts(string store)
        {
            dddCon.GetArticlesByStore(store);
        }
        public void GetItemGroups(string store)
        {
            dddCon.GetItemGroupsByStore(store);
        }
        /// <summary>
        /// Runs three fetches in a fixed order for the same shop and date range: store
        /// transactions, then issued gift certificates, then redeemed ones. The dates are passed on
        /// as unparsed strings. If one fetch throws, the later ones do not run and "Complete!" is
        /// not printed.
        /// </summary>
        public void Gettransactions(string shopId, string fromDate, string toDate)
        {
            Console.WriteLine("Running...");
            dddCon.GetStoreTransactions(shopId, fromDate, toDate);
            dddCon.GetIssuedGiftCertificateTransactions(shopId, fromDate, toDate);
            dddCon.GetRedeemedGiftCertificateTransactions(shopId, fromDate, toDate);
            Console.WriteLine("Complete!");
        }

        /// <summary>
        /// The mapper builds the whole order list from the client state and shop id, and the
        /// factory then posts that list in one call.
        /// </summary>
        public void SendTransactionsToBC(string clientState, string shopid)
        {
            TransactionFactory transactionFactory = new(clientState);
            TransactionMapperToBC mapper = new();

            List<BcOrderFromDdDv2> transList = new();
            transList = mapper.MapDdDTransactionV3(clientState, shopid);
            transactionFactory.PostTransaction(transList);
        }
        /// <summary>
        /// AllChangedArticles returns a pair: Item2 holds existing articles whose first variant is
        /// updated, and Item1 holds articles sent whole for create or update. Item2 is handled
        /// first. Each item's cleanup runs only after its send returns, so an exception leaves that
        /// item and all later ones uncleaned. Only the first variant of each changed article is
        /// logged and sent, so each article needs at least one variant.
        /// </summary>
        public void UpdateArticlesDdD(string store)
        {
            var prod = productHandler.AllChangedArticles(store);

            foreach (var item in prod.Item2)
            {
                Logging.GetInstance().LogInformation(item.variantInformation[0].eAN);
                Logging.GetInstance().LogInformation(item.variantInformation[0].variantParameter3);
                Logging.GetInstance().LogInformation(item.styleId.ToString());
                dddCon.UpdateVariant(store.ToString(), item.variantInformation[0]);
                productHandler.ArticleCangeCleanup(item, store.ToString());
            }
            foreach (var item in prod.Item1)
            {
                dddCon.CreateUpdateArticle(store.ToString(), item);
                productHandler.ArticleCreateCleanup(item, store.ToString());
            }

        }

        /// <summary>
        /// ReplaceBarcode returns a pair. Item1 articles are sent whole with no cleanup call. Item2
        /// articles get their first variant and then their style updated, and only after both calls
        /// does BarcodeChangeCleanup run for that item.
        /// </summary>
        public void UpdateBarcode(string store)
        {
            var prod = productHandler.ReplaceBarcode(store);

            foreach (var item in prod.Item1)
            {
                dddCon.CreateUpdateArticle(store.ToString(), item);
            }

            foreach (var item in prod.Item2)
            {
                dddCon.UpdateVariant(store.ToString(), item.variantInformation[0]);
                dddCon.UpdateStyle(store.ToString(), item);
                productHandler.BarcodeChangeCleanup(item);
            }
        }

        public void GenerateCustomerFile(string clientState, string companyCode)
        {
            POSCustomerHandler posCustomerHandler = new(clientState, companyCode);
            posCustomerHandler.GenerateCustomerFile();
        }

        /// <summary>
        /// Builds one article carrying a single variant from the row values and sends it through
        /// the shared connection, with the company code used as the store. groupId, supplierId and
        /// itemGroup are fixed constants, and the unused text parameters are sent as a single
        /// space.
        /// </summary>
        public void CreateItem(string itemnumber, string company, string barcode, string dddBarcode, string itemname, string itembrand, string itemcolor, string salesprice, string costprice)
        {
            var value = new DdDCreateArticle()
            {
                groupId = 640,
                supplierId = 2,
                itemGroup = 90,
                matchOnEan = true,
                styleParameter1 = itemnumber,
                styleParameter2 = itemname,
                styleParameter3 = " ",
                styleParameter4 = itembrand,
                styleParameter5 = " ",
                salesPrice = Math.Round(Convert.ToDecimal(salesprice), 2),
                costPrice = Math.Round(Convert.ToDecimal(costprice), 2)
            };

            // Prices are parsed with Convert.ToDecimal under the current culture and rounded to
            // two places with Math.Round's default to-even midpoint rule, so "12.345" becomes
            // 12.34. An empty price string, as a database NULL gives via ToString, throws
            // FormatException.
            var variant = new DdDVariant()
            {
                eAN = barcode,
                variantParameter1 = itemcolor,
                variantParameter2 = " ",
                variantParameter3 = barcode,
                variantParameter4 = " ",
                variantParameter5 = itemnumber,
                salesPrice = Math.Round(Convert.ToDecimal(salesprice), 2),
                costPrice = Math.Round(Convert.ToDecimal(costprice), 2)

            };
            // Only a 13-character barcode is kept as the EAN. An 8-character barcode, for example,
            // leaves eAN null but is still sent in variantParameter3.
            if (variant.eAN.Length != 13)
            {
                variant.eAN = null;
            }
            List<DdDVariant> lv = new List<DdDVariant>();
            lv.Add(variant);
            value.variantInformation = lv;

            dddCon.CreateUpdateArticle(company, value);

        }

        /// <summary>
        /// Appends the number to the receipt number and to the third dash-separated segment of the
        /// transaction number, on the order and on each of its lines. With number 7, "12-5-300"
        /// becomes "12-5-3007". A transaction number with fewer than three segments throws
        /// IndexOutOfRangeException. The orders are changed in place, and the returned list holds
        /// those same objects.
        /// </summary>
        private List<BcOrderFromDdDv2> FixReceiptNumbers(List<BcOrderFromDdDv2> orders, int number)
        {
            List<BcOrderFromDdDv2> bcOrders = new List<BcOrderFromDdDv2>();

            foreach (var order in orders)
            {
                order.RecieptNo += number.ToString();
                string[] trans = order.transactionNo.Split('-');
                trans[2] += number.ToString();
                order.transactionNo = string.Join('-', trans);
                foreach (var line in order.posSalesTransLinesBuffer)
                {
                    string[] transline = line.transactionNo.Split('-');
                    transline[2] += number.ToString();
                    line.transactionNo = string.Join('-', transline);

                }
                bcOrders.Add(order);
            }

            return bcOrders;
        }

        /// <summary>
        /// Reads items of one company whose item number ends in "-R" and sends each one as a
        /// variant update with "-R" removed from the item number. Action and Note come back as
        /// empty constants, so every row is updated and none is skipped by action.
        /// </summary>
        public void RepairOldRnumberIssue(string companyCode)
        {
            string sql = $@"SELECT TOP (1000) [ClientState]
                      ,[CCItemnumber]
                      ,[barcode]
                      ,[ItemCategoryCode]
                      ,[ShopUnitBarcode]
                      ,[ActualBarcode]
                      ,[CompanyCode]
                      ,[ItemName]
                      ,[Brand]
                      ,[Color]
                      ,[CostPrice]
                      ,[rn]
                      ,[variantId]
                      ,[BCprice]
                      ,[DDDprice]
                      ,[PriceOK]
                      ,[DDDbarcode]
                      ,[DDDItemnumber]
                      ,[BarcodeOK]
                      ,[Action]
                      ,[Note]
                  FROM [DatahubSubscriber_DdD].[dbo].[vItemStatus_{companyCode}]
                  WHERE CCItemnumber LIKE '%-R'";

            // This second query replaces the first one, so only the master item table is read, for
            // the given company, for variants whose item number ends in "-R"; the aliases give the same
            // column names the row loop expects.
            sql = @"SELECT [groupId]
                      ,[styleId]
                      ,[supplierId]
                      ,[itemGroupId]
                      ,[variantId]
                      ,[barcode] AS ActualBarcode
	                  ,[barcode] AS DDDbarcode
                      ,[styleSalesPrice]
                      ,[styleCostPrice]
                      ,[variantSalesPrice] AS BCprice
                      ,[variantCostPrice] AS CostPrice
                      ,[styleParameter1]
                      ,[styleParameter2] AS ItemName
                      ,[styleParameter3]
                      ,[styleParameter4] AS Brand
                      ,[styleParameter5]
                      ,[variantParameter1] AS Color
                      ,[variantParameter2]
                      ,[variantParameter3]
                      ,[variantParameter4]
                      ,[variantParameter5] AS ccitemnumber
                      ,[CompanyCode]
                      ,[CompositeKey]
                      ,[Datahub_CreatedDate]
                      ,[Datahub_ModifiedDate]
                      ,[Datahub_ValidityDate]
                      ,[Datahub_DeletedDate]
                      ,[Datahub_HasChanged]
                      ,[Datahub_Deleted]
                      ,[ItemnumberFromEan]
                      ,[CCItemnumber]
                      ,[DddProblemItem]
                      ,[MWactive]
                      ,[MWcomment]
	                  ,'' AS Action
	                  ,'' AS Note
                  FROM [DatahubMaster].[masterdb].[DddItems]
                  WHERE CompanyCode=@companyCode AND variantParameter5 LIKE '%-R'";

            // A null company code is sent as an empty string.
            var dt = dbFacade.GetDataTable(sql, new List<System.Data.SqlClient.SqlParameter> { new System.Data.SqlClient.SqlParameter("@companyCode", companyCode ?? "") });

            foreach (DataRow row in dt.Rows)
            {
                string action = row["Action"].ToString();
                // Replace removes every "-R", not only the trailing one, so "AB-R1-R" becomes
                // "AB1".
                string itemnumber = row["CCItemnumber"].ToString().Replace("-R", "");
                string company = row["CompanyCode"].ToString();
                string barcode = row["ActualBarcode"].ToString();
                string dddBarcode = row["DDDbarcode"].ToString();
                string itemname = row["ItemName"].ToString();
                string itembrand = row["Brand"].ToString();
                string itemcolor = row["Color"].ToString();
                string salesprice = row["BCprice"].ToString();
                string costprice = row["CostPrice"].ToString();
                string note = row["Note"].ToString();

                Console.WriteLine("Updating item: " + itemnumber);
                UpdateItem(itemnumber, company, barcode, dddBarcode, itemname, itembrand, itemcolor, salesprice, costprice);
            }

        }
        /// <summary>
        /// A table name cannot be a SQL parameter, so the company code is cut down to letters,
        /// digits and underscores before it goes into the view name. For example, "dk-01" gives
        /// vItemStatus_dk01. Only rows with a non-empty action, a non-empty actual barcode and no
        /// note are read.
        /// </summary>
        public void CreateUpdateItems(string companyCode)
        {
            string tableSuffix = Regex.Replace(companyCode ?? "", "[^A-Za-z0-9_]", "");
            string sql = $@"SELECT  [ClientState]
                          ,[CCItemnumber]
                          ,[Barcode]
                          ,[ItemCategoryCode]
                          ,[ShopUnitBarcode]
                          ,[ActualBarcode]
                          ,[CompanyCode]
                          ,[ItemName]
                          ,[Brand]
                          ,[Color]
                          ,[CostPrice]
                          ,[rn]
                          ,[variantId]
                          ,[BCprice]
                          ,[DDDprice]
                          ,[PriceOK]
                          ,[DDDbarcode]
                          ,[BarcodeOK]
                          ,[Action]
                          ,[Note]
                      FROM [DatahubSubscriber_DdD].[dbo].[vItemStatus_{tableSuffix}]
                      WHERE Action>'' AND ActualBarcode>'' and note is null --and CCItemnumber IN('4153') ";

            var dt = dbFacade.GetDataTable(sql);

            foreach (DataRow row in dt.Rows)
            {
                string action = row["Action"].ToString();
                string itemnumber = row["CCItemnumber"].ToString();
                string company = row["CompanyCode"].ToString();
                string barcode = row["ActualBarcode"].ToString();
                string dddBarcode = row["DDDbarcode"].ToString();
                string itemname = row["ItemName"].ToString();
                string itembrand = row["Brand"].ToString();
                string itemcolor = row["Color"].ToString();
                string salesprice = row["BCprice"].ToString();
                string costprice = row["CostPrice"].ToString();
                string note = row["Note"].ToString();

                // The action values are matched exactly and case-sensitively. A row with any other
                // action is read but does nothing.
                if (action == "UPDATE")
                {
                    Console.WriteLine("Updating item: " + itemnumber);
                    UpdateItem(itemnumber, company, barcode, dddBarcode, itemname, itembrand, itemcolor, salesprice, costprice);
                }
                if (action == "CREATE")
                {
                    CreateItem(itemnumber, company, barcode, dddBarcode, itemname, itembrand, itemcolor, salesprice, costprice);
                }
                // Passes the actual barcode as both the EAN and parameter 3, so the service's
                // stored barcode is replaced by the actual one.
                if (action == "UPDATE ITEMNUMBER")
                {
                    UpdateItem(itemnumber, company, barcode, barcode, itemname, itembrand, itemcolor, salesprice, costprice);
                }
            }

        }

        /// <summary>
        /// Serialises the variant fields into JSON. The EAN comes from dddBarcode while
        /// variantParameter3 gets the actual barcode. Prices are parsed and rounded the same way as
        /// in CreateItem.
        /// </summary>
        private void UpdateItem(string itemnumber, string company, string barcode, string dddBarcode, string itemname, string itembrand, string itemcolor, string salesprice, string costprice)
        {
            string value = "";
            value = JsonConvert.SerializeObject(new
            {
                eAN = dddBarcode,
                costPrice = Math.Round(Convert.ToDecimal(costprice), 2),
                salesPrice = Math.Round(Convert.ToDecimal(salesprice), 2),
                variantParameter5 = itemnumber,
                variantParameter2 = " ",
                variantParameter3 = barcode,
                variantParameter4 = " ",
                variantParameter1 = itemcolor,

            });

            UpdateDDDItem(value, company);
        }

        /// <summary>
        /// Opens a new connection for each call instead of using the shared dddCon, and sends the
        /// JSON for the given company.
        /// </summary>
        private void UpdateDDDItem(string json, string company)
        {
            var dDDConnection = new DdDConnection();
            dDDConnection.PutVariantData(company, json);
        }

        /// <summary>
        /// Fetches the current entity JSON for the key from the service, prints it, and stores it
        /// in the update log table as a backup row with empty status fields. Null arguments are
        /// saved as empty strings.
        /// </summary>
        private void LogBeforeUpdate(string dddkey, string company, string ccitemnumber)
        {
            var dDDConnection = new DdDConnection();

            var jsondata = dDDConnection.GetDddEntity(company, dddkey);

            Console.WriteLine("LogBeforeUpdate" + jsondata);
            string sql = @"
                      INSERT INTO [DatahubSubscriber_DdD].[dbo].[dddItemUpdateLog]
                      ([dddKey]
                          ,[CCItemnumber]
                          ,[Json]
                          ,[Action]
                          ,[StatusCode]
                          ,[StatusMassage]
                            ,[CompanyCode])
	                      values(@dddKey,@ccItemnumber,@json,'Backup before update','','',@companyCode)";
            List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>();
            parameters.Add(new System.Data.SqlClient.SqlParameter("@dddKey", dddkey ?? ""));
            parameters.Add(new System.Data.SqlClient.SqlParameter("@ccItemnumber", ccitemnumber ?? ""));
            parameters.Add(new System.Data.SqlClient.SqlParameter("@json", jsondata ?? ""));
            parameters.Add(new System.Data.SqlClient.SqlParameter("@companyCode", company ?? ""));
            dbFacade.ExecuteNonQuery(sql, parameters);
        }
    }
}
