/*
 * Moves item master data between the BC API, SQL Server staging and master databases, a web API
 * database written to with PostgreSQL syntax, the inRiver PIM and an integration URL held in the
 * secrets vault. Most sync methods follow one pattern. They read a full collection from an
 * ItemFactory or a master view, write one staging row per item or per attribute, then run a stored
 * procedure that cleans or merges that staging table. The Initiate handlers work the other way:
 * they read pending rows from subscriber views, push each value to BC, and then either delete the
 * matching TransactionTable row on success or store the error on it. ClientState picks the BC
 * company for ItemFactory calls and is stamped into some staging rows, while several methods
 * always use the HQ client state instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using ValsaTor.BC;
using ValsaTor.BC.FactoryClasses;
using ValsaTor.BC.Models.Requests.Customer;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Connections;
using ValsaTor.Helpers;
using ValsaTor.Masterdata.Apport;
using ValsaTor.Masterdata.FactoryClasses;
using ValsaTor.Masterdata.InRiver;
using ValsaTor.Masterdata.Models.Magento;
using ValsaTor.Wms.Models.BC;
using Newtonsoft.Json;
using inRiver.Remoting.Objects;

namespace ValsaTor.Masterdata
{
    /// <summary>
    /// Instances are tied to one client state. GetAllBCItemData creates a second broker for HQ so
    /// that rows written through it carry the HQ state.
    /// </summary>
    public class MasterdataBroker
    {
        /// <summary>
        /// Set only by the public constructor, so it stays null for an instance built with the
        /// private constructor. Several methods create their own DBFacade locally instead of using
        /// this one.
        /// </summary>
        DBFacade dbFacade;
        private BcConnect conn;

        /// <summary>
        /// Passed to ItemFactory constructors and written verbatim into the Source column of
        /// pimItems and the Clientstate column of retailitems.
        /// </summary>
        public string ClientState { get; set; }

        /// <summary>
        /// Being private, it leaves no public way to build a broker without a client state.
        /// </summary>
        private MasterdataBroker()
        {

        }


        public MasterdataBroker(string clientState)
        {
            dbFacade = new DBFacade();
            ClientState = clientState;
        }
        /// <summary>
        /// item level
        /// </summary>
        /// <param name="fullload"></param>
        /// <param name="test"></param>
        public void StartApportMasterdataFullSync(bool fullload, bool test)
        {

            // Both flags are passed straight through to UpdateAllItemFromDatahub; all the work
            // happens inside the controller.
            ApportMasterdataController apcon = new ApportMasterdataController();

            apcon.UpdateAllItemFromDatahub(fullload, test);
        }
        /// <summary>
        /// Rebuilds stg_inspirations from every released inspiration and upserts it into
        /// inspirations. It then calls the idea route of the integration URL and discards the
        /// response body.
        /// </summary>
        public void GetInspiration()
        {
            InspirationFactory ins = new InspirationFactory();
            List<string> itemnumbers = GetReleasedInspirations();
            // On a new inspirationnumber the row is inserted. On a conflict the row is updated
            // only when its JSON differs, which sets updateflag to true and refreshes both
            // timestamps; unchanged rows keep their old timestamps. ON CONFLICT relies on a unique
            // constraint or index on inspirationnumber.
            string gsqlInsert = $"INSERT INTO inspirations ( inspirationnumber, JSON, updatetimestamp, onpremtimestamp, updateflag ) SELECT\r\n" +
                                     $"                    inspirationnumber, JSON, now( ) :: TIMESTAMP, now( ) :: TIMESTAMP , updateflag\r\n" +
                                     $"                    FROM\r\n\t                    stg_inspirations ON conflict ( inspirationnumber ) DO\r\n" +
                                     $"                    UPDATE \r\n\t                    SET JSON = excluded.JSON,\r\n\t                    updatetimestamp = now( ) :: TIMESTAMP,\r\n\t                    onpremtimestamp = now( ) :: TIMESTAMP \r\n" +
                                     $"                        ,updateflag=true\r\n                    WHERE\r\n\t                    inspirations.JSON <> excluded.JSON";

            using (WebapiConnection conn = new WebapiConnection())
            {
                // Staging is emptied first because the upsert reads the whole table, so rows left
                // from an earlier run would be merged again.
                conn.DoExecuteNonQuery("delete from stg_inspirations");

                foreach (var inspirationnumber in itemnumbers)
                {
                    string attrsJson = ins.GetInspirationAsJson(inspirationnumber);

                    // Each inspiration is written with its own statement on the same connection,
                    // so round trips grow with the number of released inspirations.
                    string insertline = $"insert into stg_inspirations (inspirationnumber,json,updateflag, onpremtimestamp) values('{inspirationnumber}','{HelperFunctions.SafeSqlString(attrsJson)}',true,now()::timestamp)";
                    conn.DoExecuteNonQuery(insertline);
                }

                // Runs once, after every staging row is in, on the same connection.
                conn.DoExecuteNonQuery(gsqlInsert);
            }
            WebClient ws = new WebClient();
            // Runs after the connection is disposed, so the endpoint is called only once the
            // upsert has finished. The returned string is not used, and a failing request throws a
            // WebException out of the method.
            ws.DownloadString(VaultConnector.SecretsConnector.GetSecretValue("Magento-IntegrationUrl") + "idea?token=TOKEN_PLACEHOLDER");
        }

        /// <summary>
        /// Returns the Itemnumber column of every vInspirations row marked ready for release, which
        /// GetInspiration uses as inspiration numbers. An empty view gives an empty list, and
        /// GetInspiration then only clears staging and runs an upsert with nothing to merge.
        /// </summary>
        private List<string> GetReleasedInspirations()
        {
            List<string> result = new List<string>();
            string sqlGetInspirations = "SELECT *  FROM [DatahubMaster].[pim].[vInspirations]   WHERE InspirationReadyforRelease='true' ";
            foreach (DataRow row in dbFacade.GetDataTable(sqlGetInspirations).Rows)
            {
                result.Add(row["Itemnumber"].ToString());
            }
            return result;
        }

        /// <summary>
        /// With an item number only that item is loaded, otherwise all items are; both ItemFactory
        /// calls get true as their first argument. An item is patched when it has no picture (width
        /// 0) and is not in category CONSUMPTION, or when its number is returned by
        /// GetChangedItemPictures. Its BC id is passed as the image file argument.
        /// </summary>
        public void PatchItemsWithImage(string itemNumber = null)
        {
            ItemFactory itemFactory = new ItemFactory(ClientState);
            ItemMasterdataList allbcitems = new ItemMasterdataList();
            if (itemNumber != null)
            {

                allbcitems = itemFactory.GetOneItem(itemNumber, true);
            }
            else
            {

                allbcitems = itemFactory.GetAllItems(true, "");
            }
            int counter = 0;

            var itemswithPicture = allbcitems.value.Where(x => x.picture.width > 0).ToList();
            // CONSUMPTION items are left out here, but one can still be added back by the
            // changed-pictures list below.
            var itemswithnopicture = allbcitems.value.Where(x => x.picture.width == 0 && x.itemCategoryCode != "CONSUMPTION").ToList();

            List<string> itemsWithChanged = GetChangedItemPictures();
            // An item already in the no-picture list is appended a second time when its images
            // also changed, for example item 1000 with width 0 and a recent standard image.
            allbcitems.value.Where(x => itemsWithChanged.Contains(x.number)).ToList().ForEach(p => itemswithnopicture.Add(p));
            // GroupBy on number keeps the first occurrence of each item, so in the example item
            // 1000 appears once in res and is patched once.
            var res = itemswithnopicture.GroupBy(x => x.number).Select(x => x.First()).ToList();
            foreach (ItemMasterdata item in res)
            {

                string imagefile = item.id;
                string itemnumber = item.number;
                itemFactory.PatchItemWithImage(itemnumber, imagefile);


                // counter is raised after logging, so the messages run from 0 of N up to N-1 of N.
                Logging.GetInstance().LogInformation($"Uploaded image to {itemnumber}, {counter} of {res.Count}");
                counter++;
            }
        }


        /// <summary>
        /// Returns the item numbers in BcPimItems that have a standard image of ImageType 1 with a
        /// Timestamp in the last 300 days. In SQL Server, GETDATE()-300 subtracts days. DISTINCT
        /// gives one entry per item even when it has several files.
        /// </summary>
        private List<string> GetChangedItemPictures()
        {
            string sqlgetImages = $@"SELECT DISTINCT bc.Itemnumber
                  FROM [DatahubMaster].[masterdb].[BcPimItems] bc
                  JOIN DatahubMaster.masterdb.ProductImageFiles pif ON bc.Itemnumber=pif.Itemnumber AND pif.ImageType=1
                  AND pif.Timestamp>GETDATE()-300
                  AND pif.Category='standard'
                  ";
            DataTable itemnumbers = dbFacade.GetDataTable(sqlgetImages);
            List<string> result = new List<string>();
            foreach (DataRow item in itemnumbers.Rows)
            {
                result.Add(item["Itemnumber"].ToString());

            }
            return result;
        }

        /// <summary>
        /// Downloads from BC and inserts all BC item masterdata into staging tables
        /// Runs  CleanStaging SP
        /// </summary>
        public void GetAllBCItems()
        {
            try
            {

                ItemFactory bcItemFac = new ItemFactory(ClientState);

                // Each PIM item becomes one pimItems staging row. InsertPimItemMasterdata throws
                // when the item is null or no row is inserted.
                var bcpimItemCollection = bcItemFac.GetAllPimItems();

                foreach (var bcitem in bcpimItemCollection.value)
                {
                    InsertPimItemMasterdata(bcitem);
                }
                // The clean procedure runs only when the BC read and every insert have succeeded;
                // any failure skips it.
                dbFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[dbo].[pCleanBcPimItemsStaging]");
            }
            catch (Exception ex)
            {
                // The caught exception is not passed on as an inner exception, so callers see only
                // this fixed message.
                throw new Exception("Not all items were inserted...");
            }
        }

        /// <summary>
        /// Builds the full item staging set. PIM items and Apport items come from this broker's
        /// client state, while item references, PIM units of measure and base items come from HQ.
        /// For each PIM item it picks the matching entries by item number and hands them to an HQ
        /// broker, then runs the full-load clean procedure once at the end.
        /// </summary>
        public void GetAllBCItemData()
        {
            ItemFactory itemFactoryhq = new ItemFactory(StaticVariables.CurrentHqClientState);

            // Using an HQ broker means the pimItems rows written inside InsertItemMasterdata carry
            // the HQ client state as Source, not this instance's state.
            MasterdataBroker mdhqbroker = new MasterdataBroker(StaticVariables.CurrentHqClientState);

            ItemFactory ifbc = new ItemFactory(ClientState);

            var bcpimItemCollection = ifbc.GetAllPimItems();
            var bcapportItemCollection = ifbc.LookupApportItemCollection();
            var bcItemReferenceCollection = itemFactoryhq.LookupPimItemReferenceCollection();
            var bcPimItemUomCollection = itemFactoryhq.LookupPimItemUomCollection();


            var allBcitemCollection = itemFactoryhq.LookupItemCollection();

            foreach (var pimitem in bcpimItemCollection.value)
            {
                // One log line per PIM item, written before any of its rows are staged.
                Logging.GetInstance().LogInformation("Itemnumber:" + pimitem.itemNo);

                // apportitem is null when no Apport item has this material, and
                // InsertItemMasterdata then skips its Apport section.
                var apportitem = bcapportItemCollection.value.Where(x => x.material == pimitem.itemNo).FirstOrDefault();
                // Each lookup scans a whole collection for every PIM item, so the loop's cost
                // grows with the product of the collection sizes.
                var refitems = bcItemReferenceCollection.value.Where(x => x.itemNo == pimitem.itemNo).ToList();




                var pimitemuom = bcPimItemUomCollection.value.Where(x => x.itemNo == pimitem.itemNo).ToList();

                // A null base item means no BcItem rows for this item and no BaseUOM mark on its
                // unit-of-measure rows.
                var allbcitem = allBcitemCollection.value.Where(x => x.number == pimitem.itemNo).FirstOrDefault();

                // Passing lists selects the List overload of InsertItemMasterdata directly. An
                // exception from that call, for example a failed pimItems insert, ends the loop
                // before the clean procedure runs.
                mdhqbroker.InsertItemMasterdata(apportitem, allbcitem, refitems, pimitem, pimitemuom);


            }
            dbFacade.ExecuteNonQuery("EXEC	[DatahubMaster].fullload.p_BC_CleanStaging_ItemMasterdata");
        }
        /// <summary>
        /// TOP(1) limits the count to 0 or 1, so the result is true exactly when a staging item row
        /// with this item number exists.
        /// </summary>
        private bool CheckStaging(string itemnumber)
        {
            string sql = $@"SELECT TOP(1) [ID]
              FROM [DatahubStaging].[bc_stg].[items]
              WHERE Itemnumber='{itemnumber}'";
            if (dbFacade.GetDataTable(sql).Rows.Count == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stages one retailitems row per BC item of this client state, paired with its SHOP
        /// reference if it has one, then runs the retail clean procedure.
        /// </summary>
        public void GetAllRetailItems()
        {


            ItemFactory ifbc = new ItemFactory(ClientState);

            var bcitemCollection = ifbc.GetAllItems(false, "");
            // The OData filter limits the references to those whose unitOfMeasure is SHOP.
            var bcItemReferenceCollection = ifbc.GetDeltaItems("?$filter=unitOfMeasure eq 'SHOP'");


            foreach (var items in bcitemCollection.value)
            {
                // With several SHOP references only the first is used; with none, ShopUnitBarcode
                // is stored as an empty string.
                var itemref = bcItemReferenceCollection.value.Where(x => x.itemNo == items.number).FirstOrDefault();

                InsertRetailItemMasterdata(items, itemref);


            }
            dbFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[dbo].[pCleanBcRetailItemsStaging]");
        }

        /// <summary>
        /// Pushes pending attribute values from the product and item master views to BC through the
        /// HQ item factory. After a successful update the row's TransactionTable entry is deleted.
        /// Otherwise the entry stays and is picked up again by the next run.
        /// </summary>
        public void InitiateAttributeHandler()
        {
            string getAttributesToUpdate = $@"SELECT * FROM [DatahubSubscriber_BusinessCentral].[dbo].[vProductMasterMata] where BcSourceField = 'attribute'
                            UNION ALL
                            SELECT * FROM [DatahubSubscriber_BusinessCentral].[dbo].[vItemMasterMata] where BcSourceField = 'attribute' ";
            DataTable attributes = dbFacade.GetDataTable(getAttributesToUpdate);
            ItemFactory ifbc = new ItemFactory(StaticVariables.CurrentHqClientState);
            foreach (DataRow attribute in attributes.Rows)
            {
                string itemnumber = attribute["ITEMNUMBER"].ToString();
                string value = attribute["ATTRIBUTEVALUE"].ToString();
                string destField = attribute["DestinationFieldName"].ToString();
                string SourceTable = attribute["SourceTable"].ToString();
                string SourceRowId = attribute["SourceRowID"].ToString();
                string CompanyGUID = attribute["CompanyGuid"].ToString();
                // This conversion runs outside the try block, so a value that is not an integer
                // ends the whole loop instead of being recorded on its row.
                int bcAttributeId = Convert.ToInt32(attribute["BcAttributeID"].ToString());

                try
                {

                    var r = ifbc.UpdateAttributes(itemnumber, destField, value, CompanyGUID, bcAttributeId);

                    if (r.IsSuccessStatusCode)
                    {


                        // The row is found by SourceTable and SourceRowID. SourceRowID is inserted
                        // without quotes, so it has to be numeric for the statement to parse.
                        string deleteEntry = $"delete from  [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId}";
                        int rows = dbFacade.ExecuteNonQuery(deleteEntry);
                        // Deleting zero rows is logged as an error; a positive count is logged as
                        // information.
                        if (rows == 0)
                        {
                            Logging.GetInstance().LogError($"Deleting {rows} record ");
                        }
                        else
                        {
                            Logging.GetInstance().LogInformation($"Deleting {rows} record ");
                        }

                    }
                    else
                    {
                        // A non-success response leaves the transaction row as it was and writes
                        // no ErrorMessage, unlike the exception path.
                        Logging.GetInstance().LogInformation("Error in update...");
                    }
                }
                catch (Exception c)
                {

                    // The message goes in as a SQL parameter, so quotes inside it do not change
                    // the statement.
                    string updateTransaction = $"update [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] set ErrorMessage = @errorMessage where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId}";
                    dbFacade.ExecuteNonQuery(updateTransaction, [new SqlParameter("@errorMessage", c.Message)]);
                    Logging.GetInstance().LogError("Error: " + c.Message);
                }

            }
        }


        /// <summary>
        /// Same flow as InitiateAttributeHandler for rows whose BcSourceField is field. Here each
        /// value is first cut to BcMaxLength, and a non-success response is turned into an
        /// exception so its content reaches ErrorMessage.
        /// </summary>
        public void InitiateMessageHandler()
        {
            string getValuesToUpdate = $@"SELECT * FROM [DatahubSubscriber_BusinessCentral].[dbo].[vProductMasterMata] where BcSourceField = 'field'
                            UNION ALL
                            SELECT * FROM [DatahubSubscriber_BusinessCentral].[dbo].[vItemMasterMata] where BcSourceField = 'field' ";
            DataTable messages = dbFacade.GetDataTable(getValuesToUpdate);
            ItemFactory ifbc = new ItemFactory(StaticVariables.CurrentHqClientState);
            foreach (DataRow message in messages.Rows)
            {
                string itemnumber = message["ITEMNUMBER"].ToString();
                string value = message["ATTRIBUTEVALUE"].ToString();
                string destField = message["DestinationFieldName"].ToString();
                string SourceTable = message["SourceTable"].ToString();
                string SourceRowId = message["SourceRowID"].ToString();
                var datatype = message["BcSourceField"].ToString();
                var CompanyGUID = message["CompanyGuid"].ToString();

                // Convert.ToInt32 throws on DBNull, and because this runs outside the try, a
                // missing BcMaxLength ends the run.
                var maxlength = Convert.ToInt32(message["BcMaxLength"]);

                value = HelperFunctions.CutToLength(value, maxlength);

                try
                {

                    // datatype holds the BcSourceField value, which the query filter makes field
                    // for every row here.
                    var r = ifbc.UpdateHqDynamic(itemnumber, destField, value, datatype);

                    if (r.IsSuccessStatusCode)
                    {


                        string deleteEntry = $"delete from  [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId}";
                        dbFacade.ExecuteNonQuery(deleteEntry);
                        Logging.GetInstance().LogInformation("Deleting 1 record ");
                    }
                    else
                    {
                        // Throwing sends the response content to the catch block, which stores it
                        // as ErrorMessage and keeps the row for a later retry.
                        throw new Exception(r.Content);
                    }
                }
                catch (Exception c)
                {

                    string updateTransaction = $"update [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] set ErrorMessage = @errorMessage where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId}";
                    dbFacade.ExecuteNonQuery(updateTransaction, [new SqlParameter("@errorMessage", c.Message)]);
                    Logging.GetInstance().LogError("Error: " + c.Message);
                }

            }
        }

        /// <summary>
        /// Handles item master rows for pimItemUnitOfMeasures, updating BC units of measure instead
        /// of item fields. Success deletes the transaction row. A failure stores the response
        /// content or exception message as ErrorMessage.
        /// </summary>
        public void InitiateMessageHandlerPimUnits()
        {
            string getValuesToUpdate = $@"  SELECT * FROM [DatahubSubscriber_BusinessCentral].[dbo].[vItemMasterMata] where BcSourceField = 'pimItemUnitOfMeasures' ";
            DataTable messages = dbFacade.GetDataTable(getValuesToUpdate);
            ItemFactory ifbc = new ItemFactory(StaticVariables.CurrentHqClientState);
            foreach (DataRow message in messages.Rows)
            {
                string itemnumber = message["ITEMNUMBER"].ToString();
                string value = message["ATTRIBUTEVALUE"].ToString();
                string destField = message["DestinationFieldName"].ToString();
                string SourceTable = message["SourceTable"].ToString();
                string SourceRowId = message["SourceRowID"].ToString();
                var datatype = message["BcSourceField"].ToString();
                var CompanyGUID = message["CompanyGuid"].ToString();
                var type = message["Datatype"].ToString();
                var maxlength = Convert.ToInt32(message["BcMaxLength"]);

                value = HelperFunctions.CutToLength(value, maxlength);
                // The destination field picks the unit: ItemMasterDescription maps to MASTER,
                // ItemInnerDescription to INNER, and any other field is sent with an empty unit.
                string unitOfMeasure = "";
                if (destField == "ItemMasterDescription")
                {
                    unitOfMeasure = "MASTER";
                }
                if (destField == "ItemInnerDescription")
                {
                    unitOfMeasure = "INNER";
                }
                try
                {
                    RestfulResponse r;
                    // Only the exact Datatype Double goes to the dimensions call, which also
                    // receives destField. Every other Datatype uses the text call, which gets only
                    // the item, unit and value.
                    if (type == "Double")
                    {
                        r = ifbc.UpdatePimItemUnitOfMeasuresDimensions(itemnumber, unitOfMeasure, value, destField);
                    }
                    else
                    {
                        r = ifbc.UpdatePimItemUnitOfMeasuresText(itemnumber, unitOfMeasure, value);


                    }
                    if (r.IsSuccessStatusCode)
                    {


                        string deleteEntry = $"delete from  [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId}";
                        dbFacade.ExecuteNonQuery(deleteEntry);
                        Logging.GetInstance().LogInformation("Deleting 1 record ");
                    }
                    else
                    {
                        throw new Exception(r.Content);
                    }
                }
                catch (Exception c)
                {

                    string updateTransaction = $"update [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] set ErrorMessage = @errorMessage where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId}";
                    dbFacade.ExecuteNonQuery(updateTransaction, [new SqlParameter("@errorMessage", c.Message)]);
                    Logging.GetInstance().LogError("Error: " + c.Message);
                }

            }
        }


        /// <summary>
        /// Pushes store-specific translations from both translation views to BC. Unlike the other
        /// handlers, its delete and update statements also match Itemnumber. An empty value is
        /// never sent, and a non-success response stores its content as ErrorMessage without
        /// throwing.
        /// </summary>
        public void InitiateMessageTranslationHandler()
        {
            string getValuesToUpdate = $@"select * from [DatahubSubscriber_BusinessCentral].dbo.vProductMasterMataTranslation
                            union all
                            select * from [DatahubSubscriber_BusinessCentral].dbo.vItemMasterMataTranslation";
            DataTable messages = dbFacade.GetDataTable(getValuesToUpdate);
            ItemFactory ifbc = new ItemFactory(StaticVariables.CurrentHqClientState);
            foreach (DataRow message in messages.Rows)
            {
                
                string itemnumber = message["ITEMNUMBER"].ToString();
                string value = message["ATTRIBUTEVALUE"].ToString();
                string destField = message["DestinationFieldName"].ToString();
                string SourceTable = message["SourceTable"].ToString();
                string SourceRowId = message["SourceRowID"].ToString();
                string store = message["Store"].ToString();
                var maxlength = Convert.ToInt32(message["BcMaxLength"]);

                // Trim runs after the cut, so the result can be shorter than BcMaxLength, and a
                // value of only whitespace becomes empty.
                value = HelperFunctions.CutToLength(value, maxlength).Trim();
                Logging.GetInstance().LogInformation("Item: " + itemnumber);
                try
                {


                    // An empty translation is dropped: its transaction row is deleted without
                    // calling BC, and the loop moves to the next row.
                    if (String.IsNullOrEmpty(value))
                    {
                        string deleteEntry2 = $"delete from  [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId} and Itemnumber= '{itemnumber}'";
                        dbFacade.ExecuteNonQuery(deleteEntry2);
                        Logging.GetInstance().LogInformation("Deleting 1 record (empty record)");
                        continue;
                    }
                    var r = ifbc.UpdatePimTranslationDynamic(itemnumber, destField, value, store);

                    if (r.IsSuccessStatusCode)
                    {


                        string deleteEntry = $"delete from  [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId} and Itemnumber= '{itemnumber}'";
                        dbFacade.ExecuteNonQuery(deleteEntry);
                        Logging.GetInstance().LogInformation("Deleting 1 record ");
                    }
                    else
                    {
                        Logging.GetInstance().LogInformation("Error in update...");

                        string updateTransaction = $"update [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] set ErrorMessage=@errorMessage where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId} and Itemnumber= '{itemnumber}'";
                        // r.Content can be null, so an empty string is stored in that case.
                        dbFacade.ExecuteNonQuery(updateTransaction, [new SqlParameter("@errorMessage", r.Content ?? "")]);
                    }
                }
                catch (Exception c)
                {

                    string updateTransaction = $"update [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] set ErrorMessage = @errorMessage where SourceTable='{SourceTable}' and SourceRowID = {SourceRowId} and Itemnumber= '{itemnumber}'";
                    dbFacade.ExecuteNonQuery(updateTransaction, [new SqlParameter("@errorMessage", c.Message)]);
                    Logging.GetInstance().LogError("Error: " + c.Message);
                }

            }
        }



        /// <summary>
        /// Writes one row into the Customer staging table from a BC customer. Company, Contact,
        /// Group, PriceGroup and Kommunenr always get empty strings.
        /// </summary>
        private void InsertBcCustomerToStaging(BcCustomerValue customer)
        {
            // SQL Server style 105 reads the date text as dd-mm-yyyy, so lastModifiedDateTime has
            // to arrive in that form for the convert to succeed.
            string cmdText =
                $@"
                    INSERT [DatahubStaging].[businesscentral].[Customer]
                    (
		                    [Company]
                          ,[BcGuid]
                          ,[LastModifiedDateTime]
                          ,[AccountNumber]
                          ,[Name]
                          ,[Address1]
                          ,[Address2]
                          ,[Postcode]
                          ,[City]
                          ,[Country]
                          ,[Contact]
                          ,[Phone]
                          ,[Group]
                          ,[PriceGroup]
                          ,[Kommunenr])
                      VALUES
                      (
  	                       ''
                          ,'{SqlText(customer.id)}'
                          , convert (datetime, '{SqlText(customer.lastModifiedDateTime)}' ,105)
                          ,'{SqlText(customer.number)}'
                          ,'{SqlText(customer.displayName)}'
                          ,'{SqlText(customer.addressLine1)}'
                          ,'{SqlText(customer.addressLine2)}'
                          ,'{SqlText(customer.postalCode)}'
                          ,'{SqlText(customer.city)}'
                          ,'{SqlText(customer.country)}'
                          ,''
                          ,'{SqlText(customer.phoneNumber)}'
                          ,''
                          ,''
                          ,''
	                      
                      )";

            DBFacade dBFacade = new DBFacade();
            dBFacade.ExecuteNonQuery(cmdText);
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string, and the ?? keeps the argument non-null
        /// before it reaches SafeSqlString.
        /// </summary>
        private static string SqlText(object value)
        {
            return HelperFunctions.SafeSqlString(Convert.ToString(value) ?? string.Empty);
        }


        public void CleanBcStaging()
        {
            DBFacade dBFacade = new DBFacade();
            dBFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[dbo].[pCleanBcStaging] ");
        }

        /// <summary>
        /// Lists the distinct item numbers that have pending inRiver transactions.
        /// </summary>
        public DataTable GetListOfInriverCandidates()
        {
            // itemnumber > '' drops empty strings as well as NULLs.
            string sql = $"SELECT distinct [Itemnumber]  FROM [DatahubSubscriber_InRiver].[dbo].[TransactionTable] where itemnumber is not null and itemnumber >'' ";
            DBFacade dBFacade = new DBFacade();
            return dBFacade.GetDataTable(sql);
        }

        /// <summary>
        /// Writes one pimItems staging row, storing blocked as 1 or 0 and ClientState as Source. It
        /// throws when the item is null or the insert affects no row, and GetAllBCItems turns that
        /// into its own exception.
        /// </summary>
        public void InsertPimItemMasterdata(BcPimItem item)
        {

            DBFacade dBFacade = new DBFacade();
            if (item != null)
            {
                int blocked = item.blocked ? 1 : 0;


                var sql = $"insert into [DatahubStaging].[bc_stg].[pimItems] ([Itemnumber] ,[bcPimId]  ,[bcId],[Source], MdmsBlocked, MdmsPLC) values ('{item.itemNo}','{item.pimId}','{item.id}','{ClientState}',{blocked},'{item.productLifeCycleCode}')";
                if (dBFacade.ExecuteNonQuery(sql) == 0)
                {
                    throw new Exception("No row is inserted");
                }
            }
            else
            {
                throw new Exception("Item is null");
            }
        }

        /// <summary>
        /// A null item is ignored without error. The item number fills both CCItemnumber and
        /// retailItemNumber, and the display name goes through SafeSqlString before being quoted.
        /// </summary>
        public void InsertRetailItemMasterdata(ItemMasterdata item, BCItemReference bCItemReference)
        {


            if (item != null)
            {
                string shopRef = "";
                if(bCItemReference != null)
                {
                    shopRef = bCItemReference.referenceNo;
                }
                var itemnameShort = HelperFunctions.SafeSqlString(item.displayName);

                var sql = $"insert into [DatahubStaging].[bc_stg].[retailitems] ([Clientstate]      ,[CCItemnumber]      ,[retailItemNumber]      ,[Barcode],[itemCategoryCode], ShopUnitBarcode,ItemName) values ('{ClientState}','{item.number}','{item.number}','{item.gtin}','{item.itemCategoryCode}','{shopRef}','{itemnameShort}' )";
                dbFacade.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Looks the item up, then always tries CreateEntity. The lookup result is not used, and a
        /// failed create is logged rather than thrown.
        /// </summary>
        public void CheckAndCreateItemInPIM(string itemnumber)
        {
            InRiverRepository repository = new InRiverRepository();
            repository.GetEntity(itemnumber, InRiverEntity.Item, LoadLevel.DataOnly);
            try
            {
                repository.CreateEntity(itemnumber);
            }
            catch (Exception ex)
            {
                Logging.GetInstance().LogError("Error creating item in Inriver: " + itemnumber + " " + ex.Message);

            }
        }

        /// <summary>
        /// Unwraps the value lists of the reference and unit-of-measure collections, so a null
        /// collection throws here before anything is written.
        /// </summary>
        public void InsertItemMasterdata(BCApportItem item, ItemMasterdata itemMasterdata, BCItemReferences bCItemReferences, BcPimItem bcPimItem, BCItemUOMcollection pimItemUom)
        {
            InsertItemMasterdata(item, itemMasterdata, bCItemReferences.value, bcPimItem, pimItemUom.value);
        }
        /// <summary>
        /// Insterts Master item data into staging tables
        /// </summary>
        /// <param name="item">Apport item</param>
        /// <param name="itemMasterdata">Base item</param>
        /// <param name="bCItemReferences">item reference</param>
        /// <param name="bcPimItem">pim item</param>
        /// <param name="pimItemUom">pim item uom</param>
        public void InsertItemMasterdata(BCApportItem item, ItemMasterdata itemMasterdata, List<BCItemReference> bCItemReferences, BcPimItem bcPimItem, List<BCItemUOM> pimItemUom)
        {
            // Flattens each source into attribute rows in bc_stg.items, one per property, tagged
            // with Source BcApportItem, BcItem, BcPimItem or BcItemReference_BarCode. It also
            // writes rows to itemAttributes, itemReferencesBarcodes, pimItems and itemReferences.
            // Each section resets itemnumber from its own object, so a row's item number comes
            // from the data it describes.
            DBFacade dBFacade = new DBFacade();
            string itemnumber = "";

            //Apport item
            if (item != null)
            {
                itemnumber = item.material;
                if (itemnumber == null)
                {
                    // A null material returns at once, so none of the later sections write
                    // anything for this call either.
                    return;
                }

                // Reflection writes every public property, so a new property on the Apport model
                // adds a staging row with no change here. Null properties still get a row, with an
                // empty value and an empty DataType.
                PropertyInfo[] properties = item.GetType().GetProperties();

                foreach (PropertyInfo p in properties)
                {
                    string attributename = p.Name;
                    string value = "";
                    if (p.GetValue(item) != null)
                    {
                        value = p.GetValue(item).ToString();
                    }
                    string datatype = "";
                    if (p.GetValue(item) != null)
                    {
                        // DataType is the runtime CLR type name, such as System.String.
                        datatype = p.GetValue(item).GetType().ToString();
                    }
                    string cmdText =
                        $@"  Insert into [DatahubStaging].[bc_stg].[items]
                              ([Itemnumber]
                                  ,[Attribute]
                                  ,[AttributeValue]
                                  ,[Source]
                                  ,[DataType])
	                              values (
                                     '{itemnumber.Replace("'", "''")}' 
                                    ,'{attributename.Replace("'", "''")}'      
                                    ,'{value.Replace("'", "''")}'      
                                    ,'BcApportItem'      
                                    ,'{datatype.Replace("'", "''")}')";
                    dBFacade.ExecuteNonQuery(cmdText);
                }



                // The reflection loop above stores only the attributes property's ToString. The
                // individual attributes are written here with their id and unit of measure.
                if (item.attributes != null && item.attributes.Count > 0)
                {
                    foreach (Wms.Models.BC.Attribute att in item.attributes)
                    {
                        string attSql = $@"insert into [DatahubStaging].[bc_stg].[itemAttributes]
                                              ([Itemnumber]
                                              ,[Attribute]
                                              ,[AttributeId]
                                              ,[AttributeValue]
                                              ,[Uom]
                                              ,[Source]
                                              ,[DataType])
	                                          values
	                                          (
	                                           '{itemnumber.Replace("'", "''")}'
                                              ,'{att.attribute.Replace("'", "''")}'
                                              ,'{att.attributeId}'
                                              ,'{att.value.Replace("'", "''")}'
                                              ,'{att.unitOfMeasure.Replace("'", "''")}'
                                              ,'BcApportItemAttribute'
                                              ,'{att.GetType().ToString().Replace("'", "''")}')";
                        dBFacade.ExecuteNonQuery(attSql);

                    }
                }






            }




            // BaseItems
            string masterdbbasedunit = "";
            // Unlike the Apport section, null properties are skipped here. baseUnitOfMeasureCode
            // is kept so the base unit can be marked among the unit-of-measure rows later.
            if (itemMasterdata != null)
            {
                PropertyInfo[] properties = itemMasterdata.GetType().GetProperties();
                itemnumber = itemMasterdata.number;
                masterdbbasedunit = itemMasterdata.baseUnitOfMeasureCode;


                foreach (PropertyInfo p in properties)
                {
                    var attributename = p.Name;
                    if (p.GetValue(itemMasterdata) != null)
                    {
                        string value = Convert.ToString(p.GetValue(itemMasterdata));
                        var datatype = p.GetValue(itemMasterdata).GetType().ToString();

                        string cmdText =
                            $@"  Insert into [DatahubStaging].[bc_stg].[items]
                              ([Itemnumber]
                                  ,[Attribute]
                                  ,[AttributeValue]
                                  ,[Source]
                                  ,[DataType])
	                              values (
                                     '{itemnumber}' 
                                    ,'{attributename.Replace("'", "''")}'      
                                    ,'{value.Replace("'", "''")}'      
                                    ,'BcItem'      
                                    ,'{datatype.Replace("'", "''")}'
                                    )";
                        dBFacade.ExecuteNonQuery(cmdText);
                    }

                }


            }



            // Item References
            if (bCItemReferences != null)
            {
                foreach (var itemref in bCItemReferences)
                {
                    itemnumber = itemref.itemNo;
                    string attributename = "";

                    // A reference with an empty referenceNo produces no rows at all.
                    if (!String.IsNullOrEmpty(itemref.referenceNo))
                    {
                        // The attribute name is referenceType plus the unit for MASTER, INNER and
                        // SHOP, compared case-insensitively, and referenceType plus _SALES for any
                        // other unit; spaces and _x0020_ are then removed. Example: type 'Bar
                        // Code' with unit 'inner' gives 'Bar Code_inner' and then 'BarCode_inner';
                        // with unit 'PCS' it gives 'BarCode_SALES'.
                        if (itemref.unitOfMeasure.ToUpper() == "MASTER" || itemref.unitOfMeasure.ToUpper() == "INNER" || itemref.unitOfMeasure.ToUpper() == "SHOP")
                        {
                            attributename = itemref.referenceType + "_" + itemref.unitOfMeasure;
                        }
                        else
                        {
                            attributename = itemref.referenceType + "_SALES";
                        }
                        attributename = attributename.Replace(" ", "");
                        attributename = attributename.Replace("_x0020_", "");
                        DateTime startdate = Convert.ToDateTime(itemref.startingDate);
                        DateTime enddate = Convert.ToDateTime(itemref.endingDate);


                        // An ending date of 0001-01-01 is treated as no end, so the window is
                        // stretched to DateTime.MaxValue.
                        if (itemref.endingDate == "0001-01-01")
                        {
                            enddate = DateTime.MaxValue;
                        }

                        // Only references valid now, strictly after the start and before the end,
                        // go into bc_stg.items. Example: start 2020-01-01 with end 0001-01-01 is
                        // included; any end date already past is not.
                        if (DateTime.Now > startdate && DateTime.Now < enddate)
                        {
                            string cmdText2 =
                           $@"  Insert into [DatahubStaging].[bc_stg].[items]
                              ([Itemnumber]
                                  ,[Attribute]
                                  ,[AttributeValue]
                                  ,[Source]
                                  ,[DataType]
                                    ,[Uom]
                                    ,startingDate
                                    ,endingDate
                                     )
	                              values (
                                     '{itemnumber}' 
                                    ,'{attributename}'      
                                    ,'{itemref.referenceNo}'      
                                    ,'BcItemReference_BarCode'      
                                    ,'System.String'
                                    ,'{itemref.unitOfMeasure}'
                                    ,'{itemref.startingDate}'
                                    ,'{itemref.endingDate}'
                                    )";

                            dBFacade.ExecuteNonQuery(cmdText2);
                        }

                        // Every reference with a referenceNo also goes into
                        // itemReferencesBarcodes, whatever its date window, with primaryBarcode
                        // stored as 1 or 0.
                        string primaryBarcodeFlag = "0";
                        if (itemref.primaryBarcode)
                        {
                            primaryBarcodeFlag = "1";
                        }

                        string cmdbc = $@"

                        INSERT INTO [DatahubStaging].[bc_stg].[itemReferencesBarcodes] ([guid]
                        , [Itemnumber]
                        , [unitOfMeasure]
                        , [referenceType]
                        , [referenceTypeNo]
                        , [referenceNo]
                        , [description]
                        , [startingDate]
                        , [endingDate]
                        , [primaryBarcode])
	                        VALUES (  '{HelperFunctions.SafeSqlString(itemref.id)}'
                                    , '{HelperFunctions.SafeSqlString(itemref.itemNo)}'
                                    , '{HelperFunctions.SafeSqlString(itemref.unitOfMeasure)}'
                                    , '{HelperFunctions.SafeSqlString(itemref.referenceType)}'
                                    , '{HelperFunctions.SafeSqlString(itemref.referenceTypeNo)}'
                                    , '{HelperFunctions.SafeSqlString(itemref.referenceNo)}'
                                    , '{HelperFunctions.SafeSqlString(itemref.description)}'
                                    , '{HelperFunctions.SafeSqlString(itemref.startingDate)}'
                                    , '{HelperFunctions.SafeSqlString(itemref.endingDate)}'
                                    , {HelperFunctions.SafeSqlString(primaryBarcodeFlag)});
                    ";
                        dBFacade.ExecuteNonQuery(cmdbc);

                    }



                }

            }



            // PimItem

            if (bcPimItem != null && !String.IsNullOrEmpty(bcPimItem.itemNo))
            {
                PropertyInfo[] properties = bcPimItem.GetType().GetProperties();
                itemnumber = bcPimItem.itemNo;

                foreach (PropertyInfo p in properties)
                {

                    string value = "";
                    var attributename = p.Name;
                    var datatype = "";
                    if (attributename == "pimItemComments")
                    {
                        if (bcPimItem.pimItemComments != null)
                        {
                            datatype = "List";
                            attributename = "pimItemComments_itemDetail";
                            foreach (var txt in bcPimItem.pimItemComments.Where(x => x.colgCommentCode == "ITEMDETAIL").OrderBy(x => x.lineNo).ToList())
                            {
                                value = value + txt.comment.Trim() + " ";
                            }

                            value = value.Trim();
                        }



                    }
                    else if (attributename != "pimItemTranslations")
                    {

                        if (p.GetValue(bcPimItem) != null)
                        {
                            value = Convert.ToString(p.GetValue(bcPimItem));
                            datatype = p.GetValue(bcPimItem).GetType().ToString();
                        }


                    }




                    // This insert runs for every property, including pimItemTranslations and null
                    // properties, which get an empty value and DataType.
                    string cmdText =
                            $@"  Insert into [DatahubStaging].[bc_stg].[items]
                              ([Itemnumber]
                                  ,[Attribute]
                                  ,[AttributeValue]
                                  ,[Source]
                                  ,[DataType])
	                              values (
                                     '{itemnumber}' 
                                    ,'{attributename.Replace("'", "''")}'      
                                    ,'{value.Replace("'", "''")}'      
                                    ,'BcPimItem'      
                                    ,'{datatype.Replace("'", "''")}'
                                    )";
                    dBFacade.ExecuteNonQuery(cmdText);

                }


            }

            // The pimItems row is written even when itemNo is empty. If that insert affects no row
            // the exception stops the method, and the unit-of-measure rows are not written.
            if (bcPimItem != null)
            {

                InsertPimItemMasterdata(bcPimItem);

            }



            // PIM Item Uom
            if (pimItemUom != null)
            {
                foreach (BCItemUOM itemUom in pimItemUom)
                {
                    PropertyInfo[] properties = itemUom.GetType().GetProperties();

                    itemnumber = itemUom.itemNo;

                    string baseunit = "";

                    // BaseUOM is filled only on the unit whose code equals the base item's base
                    // unit, ignoring case. Without a base item masterdbbasedunit is empty, so only
                    // an empty code could match.
                    if (itemUom.code.ToUpper() == masterdbbasedunit.ToUpper())
                    {
                        baseunit = masterdbbasedunit;
                    }


                    // Decimals are formatted with the current culture and commas are replaced by
                    // dots so they parse as SQL numbers, for example 1,25 becomes 1.25.
                    // packagingInformation goes in as a parameter, with null stored as an empty
                    // string.
                    string cmdText =
                        $@"    insert into [DatahubStaging].[bc_stg].[itemReferences]
                                  ([Itemnumber]
                                      ,[Code]
                                      ,[cubage]
                                      ,[height]
                                      ,[length]
                                      ,[qtyPerUnitOfMeasure]
                                      ,[weight]
                                      ,[width]
                                      ,[Source]
                                      ,[BaseUOM]
                                      ,packagingInformation
                                      ,salespackLength
                                      ,salespackWidth
                                      ,salespackHeight
                                    )
	                                  values 
	                                  (
	                                  '{itemnumber}'
                                      ,'{itemUom.code}'
                                      ,{itemUom.cubage.ToString().Replace(",", ".")}
                                      ,{itemUom.height.ToString().Replace(",", ".")}
                                      ,{itemUom.length.ToString().Replace(",", ".")}
                                      ,{itemUom.qtyPerUnitOfMeasure.ToString().Replace(",", ".")}
                                      ,{itemUom.weight.ToString().Replace(",", ".")}
                                      ,{itemUom.width.ToString().Replace(",", ".")}
                                      ,'itemReferences'
                                        ,'{baseunit}'
                                        ,@packagingInformation
                                        ,{itemUom.salespackLength.ToString().Replace(",", ".")}
                                        ,{itemUom.salespackWidth.ToString().Replace(",", ".")}
                                        ,{itemUom.salespackHeight.ToString().Replace(",", ".")}
	                                  )";

                    dBFacade.ExecuteNonQuery(cmdText, [new SqlParameter("@packagingInformation", itemUom.packagingInformation ?? "")]);

                }


            }





        }



        /// <summary>
        /// Copies each clear_filename listed by vMagentoImageCheck from the standard subfolder of
        /// ProductImageFolder to ImageSftpStagingFolder. Missing source files are skipped and
        /// existing targets are never overwritten, so a rerun copies only files not yet staged.
        /// </summary>
        public void ForceProductImageFilesToWebapi()
        {

            string sql2 = "SELECT * FROM [DatahubSubscriber_Webapi].[dbo].[vMagentoImageCheck]";
            DataTable result = dbFacade.GetDataTable(sql2);

            var stagingFolder = System.Configuration.ConfigurationManager.AppSettings["ImageSftpStagingFolder"];

            var sourceFolder = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["ProductImageFolder"], "standard");

            foreach (var item in result.Rows)
            {

                string filename = ((DataRow)item)["clear_filename"].ToString();
                var sourceFile = Path.Combine(sourceFolder, filename);
                var targetFile = Path.Combine(stagingFolder, filename);
                if (File.Exists(sourceFile) && !File.Exists(targetFile))
                {
                    File.Copy(sourceFile, targetFile);
                }
            }
        }

        /// <summary>
        /// Queues item numbers into magentofullloaditems from four sources. They are the
        /// vMagentoImageCheck items, the items in vWebReleaseStatus_MissingOnWeb, recent PIM items
        /// with a given release status, and M2 channel items with images from the last two days.
        /// Each source inserts its own rows, so an item found by several sources is queued once per
        /// source unless the table rejects duplicates.
        /// </summary>
        public void ForceProductToMagento()
        {

            string sql2 = "SELECT distinct [ITEMNUMBER] FROM [DatahubSubscriber_Webapi].[dbo].[vMagentoImageCheck]";
            DataTable result = dbFacade.GetDataTable(sql2);
            using (var conn = new WebapiConnection())
            {

                foreach (var item in result.Rows)
                {

                    string itemnumber = ((DataRow)item)["ITEMNUMBER"].ToString();
                    var sql = $"insert into magentofullloaditems (itemnumber,timestamp) values('{itemnumber}', now()::timestamp)";
                    conn.DoExecuteNonQuery(sql);
                }
            }

            sql2 = "SELECT distinct [ITEMNUMBER] FROM [DatahubSubscriber_Webapi].[dbo].[vWebReleaseStatus_MissingOnWeb]";
            result = dbFacade.GetDataTable(sql2);
            using (var conn = new WebapiConnection())
            {

                foreach (var item in result.Rows)
                {

                    string itemnumber = ((DataRow)item)["ITEMNUMBER"].ToString();
                    var sql = $"insert into magentofullloaditems (itemnumber,timestamp) values('{itemnumber}', now()::timestamp)";
                    conn.DoExecuteNonQuery(sql);
                }
            }



            // Selects items with a non-empty bcPimId and ItemReleaseStatus '11111' whose PIM item
            // or channel row was created in the last 20 days. The filter on imd.Attributevalue
            // makes that LEFT JOIN act as an inner join.
            sql2 =
            $@"SELECT 
                          b.[Itemnumber]
                          ,[bcPimId]
                          ,b.[Datahub_CreatedDate]
                          ,b.[Datahub_ModifiedDate]
	                      ,c.Datahub_CreatedDate
	                      ,imd.Attributevalue
                      FROM [DatahubMaster].[masterdb].[BcPimItems] b
                      LEFT JOIN DatahubMaster.masterdb.Channels c ON b.Itemnumber=c.EntityName
                      LEFT JOIN DatahubMaster.masterdb.ItemMasterData imd ON b.Itemnumber=imd.Itemnumber AND imd.Attribute='ItemReleaseStatus'
                      WHERE bcPimId>''
                      AND imd.Attributevalue='11111'
                      AND 
                      (
                      b.Datahub_CreatedDate>GETDATE()-20
                      OR
                      c.Datahub_CreatedDate>getdate()-20
                      )
                      ORDER BY b.Datahub_CreatedDate DESC";

            result = dbFacade.GetDataTable(sql2);
            using (var conn = new WebapiConnection())
            {

                foreach (var item in result.Rows)
                {

                    string itemnumber = ((DataRow)item)["ITEMNUMBER"].ToString();
                    var sql = $"insert into magentofullloaditems (itemnumber,timestamp) values('{itemnumber}', now()::timestamp)";
                    conn.DoExecuteNonQuery(sql);
                }
            }
            using (var conn = new WebapiConnection())
            {
                // Runs entirely inside the web API database, and LIMIT 1000 caps one call at 1000
                // queued items.
                var sql = @"insert into magentofullloaditems (itemnumber,timestamp)
                 SELECT distinct itemnumber, now()::timestamp  FROM public.productimages WHERE timestamp > now() -interval '2 DAY'  
                 and itemnumber in (select itemnumber from magentochannel where channelname='M2')
                 LIMIT 1000 OFFSET 0";

                conn.DoExecuteNonQuery(sql);
            }


        }

        public void GetAllImages()
        {
            string sql2 = "SELECT [ITEMNUMBER] FROM [DatahubSubscriber_Webapi].[dbo].[vWebapiAssortment]";
            DataTable result = dbFacade.GetDataTable(sql2);
            int count = 0;
            foreach (DataRow item in result.Rows)
            {

                GetMagentoImage(item["itemnumber"].ToString());
                // count is logged before it is raised, so the first item shows as 0 of N.
                Logging.GetInstance().LogInformation($"{count} of {result.Rows.Count} " + item["itemnumber"]?.ToString());
                count++;
            }

            dbFacade.ExecuteNonQuery("EXEC DatahubConfig.TableMerge.pExecuteMerge @iMergeName = 'MergeMagentoImages', @iDoTruncateSource = 1;");
        }

        /// <summary>
        /// Reads the image list for one SKU from the integration URL and writes one ProductImages
        /// staging row per image. Any failure in the request, the JSON or an insert is caught and
        /// dropped, so GetAllImages goes on to the next item. Rows inserted before the failure stay
        /// in staging.
        /// </summary>
        public void GetMagentoImage(string itemnumber)
        {

            try
            {
                WebClient ws = new WebClient();
                var result = ws.DownloadString(VaultConnector.SecretsConnector.GetSecretValue("Magento-IntegrationUrl") + "getproductimages?token=TOKEN_PLACEHOLDER&sku=" + itemnumber);

                // A JSON null gives a null array, and the foreach below then throws into the empty
                // catch.
                ProductImage[] images = JsonConvert.DeserializeObject<ProductImage[]>(result);

                foreach (var img in images)
                {

                    string insertProductImageSql = $@"  INSERT into [DatahubStaging].[web_stg].[ProductImages]
                          ([Itemnumber]
                              ,[filename]
                              ,[url]
                              ,[size]
                              ,[last_updated]
                              ,[clear_filename]
                              ,[position]
                              ,[disabled]
                              ,[types]
                              ,[media_type])
	                          VALUES(
		                        '{SqlText(itemnumber)}'
                              ,'{SqlText(img.filename)}'
                              ,'{SqlText(img.url)}'
                              ,{img.size}
                              ,'{SqlText(img.last_updated)}'
                              ,'{SqlText(img.clear_filename)}'
                              ,'{SqlText(img.position)}'
                              ,'{SqlText(img.disabled)}'
                              ,''
                              ,'{SqlText(img.media_type)}'
	                          )";

                    dbFacade.ExecuteNonQuery(insertProductImageSql);
                }

            }
            catch (Exception e)
            {


            }






        }


        /// <summary>
        /// Stages every HQ BOM line, then runs the BOM clean procedure once. A line is marked
        /// Assemble-to-Order when its parent is among GetAllAutoItems, and its AssemblyPolicy is
        /// left empty otherwise.
        /// </summary>
        public void SyncBomItems()
        {
            DBFacade dBFacade = new DBFacade();
            ItemFactory ifbc = new ItemFactory(StaticVariables.CurrentHqClientState);
            var allBcitemCollection = ifbc.GetAllAutoItems();
            BomItemFactory bomItemFactory = new BomItemFactory(StaticVariables.CurrentHqClientState);
            var bcBomitems = bomItemFactory.GetAllBomItems();
            foreach (var item in bcBomitems.value)
            {
                string componenttype = "";
                // Searches the auto items linearly for every BOM line.
                if (allBcitemCollection.value.Where(x => x.itemNo == item.parentItemNo).Any())
                {
                    componenttype = "Assemble-to-Order";
                }


                string cmdText = $@"INSERT INTO [DatahubStaging].[bc_stg].[BomItems]
                        ([parentItemNo]
                              ,[lineNo]
                              ,[type]
                              ,[no]
                              ,[description]
                              ,[unitOfMeasureCode]
                              ,[quantityPer]
                              ,[resourceUsageType]
                              ,AssemblyPolicy )
	                          VALUES(
	                          '{item.parentItemNo}'
	                          ,{item.lineNo}
	                          ,'{item.type}'
	                          ,'{item.no}'
	                          ,'{HelperFunctions.SafeSqlString(item.description)}'
	                          ,'{item.unitOfMeasureCode}'
	                          ,{item.quantityPer.ToString().Replace(",", ".")}
	                          ,'{item.resourceUsageType}'
                                ,'{componenttype}'
	                          )";

                dBFacade.ExecuteNonQuery(cmdText);


            }










            dbFacade.ExecuteNonQuery("EXEC Datahubmaster.dbo.[pCleanBcBomStaging]");
        }



        /// <summary>
        /// Makes the BOM links in PIM follow the master BOM data. For each BOM parent found in PIM
        /// it adds a link to every current component that exists in PIM. It then removes each
        /// outgoing BOM link whose target is not a current component.
        /// </summary>
        public void AddBomitemsToPIM()

        {
            InRiverRepository repository = new InRiverRepository();

            LinkType bomlink = repository.GetLinkTypeByName("ItemBoMBC");

            // The text after -- is a SQL comment, so the query returns every distinct
            // BomItemnumber.
            string masterBomItemnumbers = $@"SELECT DISTINCT [BomItemnumber]
                FROM [DatahubMaster].[masterdb].[BcBomItems] --where bomitemnumber like '21441'";

            DataTable bomItemnumbers = dbFacade.GetDataTable(masterBomItemnumbers);
            Logging.GetInstance().LogInformation($"Found {bomItemnumbers.Rows.Count} BOM items");

            foreach (DataRow bomItemnumberRow in bomItemnumbers.Rows)
            {
                string bcItemNumber = bomItemnumberRow["BomItemnumber"].ToString();


                Entity pimItem = repository.GetEntity(bcItemNumber, InRiverEntity.Item, LoadLevel.ShallowWithLinks);

                if (pimItem != null)
                {

                    // Only links of the ItemBoMBC type that start at this item are considered.
                    List<Link> bomLinks = pimItem.Links.Where(x => x.LinkType.Id == bomlink.Id && x.Source.Id == pimItem.Id).ToList();

                    // A component counts only when it and its PIM entity are not deleted, it is a
                    // PIM Item entity, and it has a non-empty bcPimId; rows come in lineNo order.
                    string consSql = $@"
                SELECT bc.*,e.*
                FROM [DatahubMaster].[masterdb].[BcBomItems] bc
                JOIN DatahubMaster.pim.Entity e ON bc.Itemnumber=e.Itemnumber AND e.EntityType='Item'
				JOIN DatahubMaster.masterdb.BcPimItems bpi on bc.Itemnumber=bpi.Itemnumber AND bpi.bcPimId>''
                WHERE BomItemnumber='{bcItemNumber}' and bc.Datahub_Deleted=0 and e.Datahub_Deleted=0
                ORDER BY [lineNo]
                ";

                    List<int> foundconsumptions = new List<int>();


                    DataTable consumptions = dbFacade.GetDataTable(consSql);
                    Logging.GetInstance().LogInformation($"Working on {bcItemNumber} BC subitems:{consumptions.Rows.Count} PIM subitems: {bomLinks.Count}");


                    foreach (DataRow itemrow in consumptions.Rows)
                    {
                        int inriverid = Convert.ToInt32(itemrow["InriverId"]);
                        string itemnumber = itemrow["Itemnumber"].ToString();

                        // Every current component is recorded, even one already linked, so its
                        // link is not removed below.
                        foundconsumptions.Add(inriverid);


                        if (!bomLinks.Where(x => x.Target.Id == inriverid).Any())
                        {
                            // When PIM returns no entity for the component, no link is added,
                            // though its id stays in foundconsumptions.
                            Entity consSubItem = repository.GetEntity(itemnumber, InRiverEntity.Item, LoadLevel.Shallow);

                            if (consSubItem != null)
                            {

                                var link = new Link();
                                link.LinkType = bomlink;
                                link.Source = pimItem;
                                link.Target = consSubItem;
                                repository.AddLinkToItem(pimItem, link);
                            }

                        }

                    }

                    // Example: links to ids 5 and 7 with current components 5 and 9 lead to a link
                    // being added for 9 and the link to 7 being removed.
                    if (bomLinks.Any(x => !foundconsumptions.Contains(x.Target.Id)))
                    {
                        foreach (Link link in bomLinks)
                        {
                            if (!foundconsumptions.Contains(link.Target.Id))
                            {
                                repository.RemoveLinkFromItem(pimItem, link);
                            }
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Makes the HQ BC item substitutions follow the ItemSubstitute links in PIM master data.
        /// It works in three passes over the BC list read once at the start.
        /// </summary>
        public void DoItemSubstitutionSync()
        {
            ItemFactory itemFactory = new ItemFactory(StaticVariables.CurrentHqClientState);
            var bcitemsubstitutions = itemFactory.LookupBcItemSubstitutionCollection();
            var pimitemsubstitutions = new BCItemSubstitutions();
            pimitemsubstitutions.value = new List<BCItemSubstitution>();
            string getSubItemsSql = $@"SELECT e.Itemnumber AS fromItemnumber  ,e2.Itemnumber AS toItemnumber  ,L.Datahub_Deleted  FROM [DatahubMaster].[pim].[Link] l JOIN DatahubMaster.pim.Entity e ON l.SourceID=e.InRiverId   JOIN DatahubMaster.pim.Entity e2 ON l.DestinationID=e2.InRiverId   WHERE LinkType = 'ItemSubstitute' order by e.itemnumber";
            DataTable pimitemlist = dbFacade.GetDataTable(getSubItemsSql);
            foreach (DataRow item in pimitemlist.Rows)
            {
                // Datahub_Deleted marks links removed in PIM. Live and deleted pairs are both kept
                // so the last pass can tell which BC pairs PIM still knows about.
                pimitemsubstitutions.value.Add(new BCItemSubstitution() { no = item["fromItemnumber"].ToString(), substituteNo = item["toItemnumber"].ToString(), deleted = Convert.ToBoolean(item["Datahub_Deleted"]) });
            }
            //Compare
            var missingItemSubstituteRelations = pimitemsubstitutions.value.Where(x => x.deleted == false).ToList();
            Logging.GetInstance().LogDebug("number of relations to add: " + missingItemSubstituteRelations.Count);
            // Each live PIM pair that BC lacks is added; pairs BC already has are skipped.
            if (missingItemSubstituteRelations.Count > 0)
            {
                foreach (var item in missingItemSubstituteRelations)
                {
                    if (!bcitemsubstitutions.value.Where(x => x.no == item.no && x.substituteNo == item.substituteNo).Any())
                    {
                        itemFactory.AddItemSubstitution(item.no, item.substituteNo);
                        Logging.GetInstance().LogInformation("Adding..." + item.no + " -> " + item.substituteNo);
                    }
                    else
                        Logging.GetInstance().LogInformation("Skipping..." + item.no + " -> " + item.substituteNo);


                }
            }
            var missingItemSubstituteRelationsToDelete = pimitemsubstitutions.value.Where(x => x.deleted == true).ToList();
            Logging.GetInstance().LogDebug("number of relations to delete: " + missingItemSubstituteRelationsToDelete.Count);
            // Each deleted PIM pair that BC still has is removed by its BC id.
            if (missingItemSubstituteRelationsToDelete.Count > 0)
            {
                foreach (var item in missingItemSubstituteRelationsToDelete)
                {
                    var bcitem = bcitemsubstitutions.value.Where(x => x.no == item.no && x.substituteNo == item.substituteNo).FirstOrDefault();
                    if (bcitem != null)
                    {
                        itemFactory.DeleteItemSubstitution(bcitem.id);
                        Logging.GetInstance().LogInformation("Deleting..." + item.no + " -> " + item.substituteNo);
                    }
                    else
                        Logging.GetInstance().LogInformation("Skipping..." + item.no + " -> " + item.substituteNo);


                }
            }


            //Delete items that are in connection with item, but not in the collection
            foreach (var substitute in bcitemsubstitutions.value)
            {
                // Any BC pair absent from the PIM list, live or deleted, is removed. Pairs removed
                // in the previous pass are in that list as deleted, so they are not removed twice.
                // Pairs added in the first pass are not in the BC list read at the start, so this
                // loop does not see them.
                if (!pimitemsubstitutions.value.Where(x => x.no == substitute.no && x.substituteNo == substitute.substituteNo).Any())
                {

                    itemFactory.DeleteItemSubstitution(substitute.id);
                }

            }

        }


    }
}
