/*
 * Moves inventory figures between the BC inventory and item factories, the Datahub SQL tables and
 * the warehouse side. Sync methods fetch lists from BC or a warehouse view, insert one staging row
 * per item through the shared DBFacade, then run a cleanup stored procedure on the staged rows.
 * Adjustment methods read difference views or logs and post item journal lines through
 * ItemFactory.UpdateItemJournal. DoAvailabilitySync also publishes BcItemAvailabilityChanged
 * events through a broker built by the injected factory. The currentClientState field is shared
 * state: SyncBCInventoryToDatahub(true) overwrites it, and every later call on the same instance
 * then uses the test state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using LorraBex.Events;
using ValsaTor;
using ValsaTor.Wms.Models.BC;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Connections;
using ValsaTor.Eventing;
using ValsaTor.Helpers;
using ValsaTor.Wms.ToApport.T9;

namespace ValsaTor.Inventory
{
    /// <summary>
    /// Each public Do/Sync/Generate method is a separate job that starts from scratch; a job's only
    /// shared state is the fields below.
    /// </summary>
    public class InventoryBroker
    {
        /// <summary>
        /// Shared by every method except SerializeFile and RevertInventoryAdjust, which each create
        /// their own DBFacade.
        /// </summary>
        DBFacade dbFacade;
        BC.BcConnect conn;
        /// <summary>
        /// Starts as the HQ state. DoAvailabilitySync's item list, the event payloads and
        /// SyncBCInventoryToDatahub read it; SyncBCInventoryToDatahub replaces it in test mode.
        /// </summary>
        private string currentClientState = StaticVariables.CurrentHqClientState;
        /// <summary>
        /// Called once per publish batch, so each batch gets a fresh broker that
        /// PublishAvailabilityChangedEventsAsync disposes when it is done.
        /// </summary>
        private readonly Func<WolverineRabbitMqEventingBroker> wolverineEventingBrokerFactory;

        /// <summary>
        /// Default wiring: every factory call constructs a new WolverineRabbitMqEventingBroker.
        /// </summary>
        public InventoryBroker()
            : this(() => new WolverineRabbitMqEventingBroker())
        {
        }

        /// <summary>
        /// Lets a caller in the same assembly supply a different broker factory; all other setup
        /// matches the public constructor.
        /// </summary>
        internal InventoryBroker(Func<WolverineRabbitMqEventingBroker> wolverineEventingBrokerFactory)
        {
            dbFacade = new DBFacade(false);
            // Field initializers run before this body, so conn is built with the HQ state that
            // currentClientState holds at this point.
            conn = new BC.BcConnect(currentClientState);
            this.wolverineEventingBrokerFactory = wolverineEventingBrokerFactory;
        }
        /// <summary>
        /// Stages one availability row per BC item, runs the cleanup procedure, then publishes one
        /// change event per item number that master data shows as modified during this run. If
        /// publishing fails, the exception is rethrown, but the staging and cleanup work has
        /// already been done.
        /// </summary>
        public void DoAvailabilitySync()
        {
            // One id per run ties the completion log line to every event published by this run.
            Guid syncRunId = Guid.NewGuid();
            // Serves as the events' detected time and, one minute earlier, as the lower bound of
            // the modified-rows query further down.
            DateTime syncStartedAtUtc = DateTime.UtcNow;
            // Case-insensitive set of trimmed item numbers whose insert affected rows. It only
            // feeds the count in the log line; the events come from the database query instead.
            HashSet<string> processedSkus = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            BC.FactoryClasses.InventoryFactory invFactory = new BC.FactoryClasses.InventoryFactory(currentClientState);
            // The item list and its order quantities come from the current client state.
            BCSalesItems items = invFactory.GetFullListOfInventory();

            BC.FactoryClasses.InventoryFactory invFactoryHq = new BC.FactoryClasses.InventoryFactory(StaticVariables.CurrentHqClientState);
            // Availability and the assembly BOM flag always come from the HQ state, whatever
            // currentClientState holds.
            BcItemAvailabilities itemAvailabilities = invFactoryHq.GetAllItemAvailabilities();

            foreach (var item in items.value) {
                // Stays 0 unless a matching availability row reports assemblyBom as true.
                int assemblyBomFlag = 0;

                double qtyOnPurchOrder = item.qtyOnPurchOrder;
                double qtyOnSalesOrder = item.qtyOnSalesOrder;
                double qtyInTransit = item.qtyInTransit;
                double qtyOnAsmComponent = item.qtyOnAsmComponent;
                double qtyOnAssemblyOrder = item.qtyOnAssemblyOrder;
                double qtyOnBlanketSalesOrder = item.qtyOnBlanketSalesOrder;

                double availability = 0.0;
                // Linear scan with case-sensitive equality for every item, so cost grows as items
                // × availabilities. An item with no match is staged with availability 0 and flag
                // 0.
                var matchedAvailability = itemAvailabilities.value.Where(x => x.itemNo == item.no).FirstOrDefault();

                if (matchedAvailability != null) {
                    availability = matchedAvailability.availability;
                    assemblyBomFlag = matchedAvailability.assemblyBom ? 1 : 0;
                }

                // Formater tal til kun at have punktum som decimaltegn
                string availStr = availability.ToString().Replace(",", ".");
                // With a comma decimal culture, 12.5 prints as "12,5" and becomes "12.5". Under a
                // dot culture the string is left unchanged.
                string purchStr = qtyOnPurchOrder.ToString().Replace(",", ".");
                string salesStr = qtyOnSalesOrder.ToString().Replace(",", ".");
                string transitStr = qtyInTransit.ToString().Replace(",", ".");
                string asmCompStr = qtyOnAsmComponent.ToString().Replace(",", ".");
                string asmOrdStr = qtyOnAssemblyOrder.ToString().Replace(",", ".");
                string blanketStr = qtyOnBlanketSalesOrder.ToString().Replace(",", ".");

                // Single quotes in the item number are doubled, so O'X is written as 'O''X'. A
                // null item number yields an empty quoted value, not NULL.
                string sqlChangeGate = $@"INSERT INTO [DatahubStaging].[bc_stg].[itemAvailability] ([Itemnumber]
                        , [itemAvailability]
                        , [assemblyBom]
                        ,[qtyOnPurchOrder]
                        ,[qtyOnSalesorder]
                        ,[qtyInTransit]
                        ,[qtyOnAsmComponent]
                        ,[qtyOnAssemblyOrder]
                        ,[qtyOnBlanketSalesOrder]
                        )
	                        VALUES ('{item.no?.Replace("'", "''")}', {availStr}, {assemblyBomFlag} ,{purchStr},{salesStr},{transitStr},{asmCompStr},{asmOrdStr},{blanketStr})";


                // ExecuteNonQuery runs first for every item; the number is counted only when rows
                // were affected and it is not blank.
                if (dbFacade.ExecuteNonQuery(sqlChangeGate) > 0 && !string.IsNullOrWhiteSpace(item.no))
                {
                    processedSkus.Add(item.no.Trim());
                }
            }
            // Clean transformed Bc availability staging table
            dbFacade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pCleanBcAvailabilityStaging]");

            // Written after the cleanup procedure, so the count covers inserts only and not what
            // the procedure kept.
            Logging.GetInstance().LogInformation($"Availability sync completed. Processed SKUs: {processedSkus.Count}. Sync Run ID: {syncRunId}. Started At (UTC): {syncStartedAtUtc}.");

            // The window opens one minute before the run started. For a start at 10:00:30 the
            // literal is '... 09:59:30' in 24-hour form. The table is loaded at once; only the
            // projection and blank filter are deferred until the events are built.
            var syncedSkus = dbFacade.GetDataTable(@"
                SELECT DISTINCT Itemnumber
                FROM [DatahubMaster].[masterdb].[BcInventory]
                WHERE [CompanyCode] = 'LaAutoFromCC'
                  AND Datahub_ModifiedDate >= '" + syncStartedAtUtc.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss") + @"'
            ").AsEnumerable()
                .Select(row => row.Field<string>("Itemnumber") ?? string.Empty)
                .Where(sku => !string.IsNullOrWhiteSpace(sku))
                ?? Enumerable.Empty<string>();

            // Events are built from rows the cleanup procedure touched, not from processedSkus.
            PublishAvailabilityChangedEvents(syncedSkus, syncRunId, syncStartedAtUtc);
        }

        /// <summary>
        /// Trims the SKUs, drops blanks, removes duplicates ignoring case and sorts them, then
        /// builds one event per SKU. For example, [" a1", "A1", "b2", ""] yields events for "a1"
        /// and "b2"; the first spelling seen is kept.
        /// </summary>
        private void PublishAvailabilityChangedEvents(IEnumerable<string> processedSkus, Guid syncRunId, DateTime detectedAtUtc)
        {
            List<BcItemAvailabilityChanged> messages = processedSkus
                .Where(sku => !string.IsNullOrWhiteSpace(sku))
                .Select(sku => sku.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(sku => sku, StringComparer.OrdinalIgnoreCase)
                .Select(sku => new BcItemAvailabilityChanged(sku, currentClientState, syncRunId, detectedAtUtc))
                .ToList();

            // No broker is created when there is nothing to send.
            if (messages.Count == 0)
            {
                return;
            }

            try
            {
                // Blocks the synchronous caller until every event is sent or one fails.
                PublishAvailabilityChangedEventsAsync(messages).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logging.GetInstance().LogError($"Failed to publish BC item availability events for sync run {syncRunId}: {ex.Message}", syncRunId.ToString());
                // Bare throw keeps the original stack trace after the failure is logged with the
                // run id.
                throw;
            }
        }

        /// <summary>
        /// Sends the events one at a time in list order, each awaited before the next. The await
        /// using disposes the broker even when a publish throws; events sent before the failure
        /// stay published.
        /// </summary>
        private async Task PublishAvailabilityChangedEventsAsync(IEnumerable<BcItemAvailabilityChanged> events)
        {
            WolverineRabbitMqEventingBroker eventingBroker = wolverineEventingBrokerFactory();

            await using (eventingBroker)
            {
                foreach (BcItemAvailabilityChanged message in events)
                {
                    await eventingBroker.PublishAsync(message);
                }
            }
        }
        /// <summary>
        /// Resets every AvailableToPromise, fetches a date from HQ for each qualifying item, and
        /// writes it only if it is not in the past. It then derives AvailableToPromiseFromBomLines
        /// from those dates, so the two stages must run in this order.
        /// </summary>
        public void DoAvialableToPromiseSync()
        {
             // Clearing every row first means items that no longer qualify, or that get a past
             // date, end up NULL rather than keeping a stale date.
             string updateSqlStatementBase = $"UPDATE [DatahubMaster].[masterdb].[BcInventory] set AvailableToPromise=null";
             dbFacade.ExecuteNonQuery(updateSqlStatementBase);

            // Candidates are active, unavailable, assemble-to-stock items that are not
            // buy-to-order.
            string sql = @"  SELECT *
                  FROM [DatahubMaster].[masterdb].[BcInventory]
                  WHERE itemAvailability=0
                  AND ItemLifeCycleCode='Active'
                  AND BuyToOrder=0
                    AND AssemblyPolicy='Assemble-to-Stock'
                ";
            DataTable dt = dbFacade.GetDataTable(sql);
            ;
            BC.FactoryClasses.InventoryFactory cfac = new(StaticVariables.CurrentHqClientState);
           
                foreach (DataRow rw in dt.Rows)
                {
                    // One BC request per candidate row, unlike the single bulk call in
                    // DoCapableToPromiseSync.
                    var response = cfac.GetAvailableToPromiseByItemnumber(rw["Itemnumber"].ToString());
                    // Compared with the local time of day, so a date of today at midnight is
                    // already earlier than, say, 10:00 and is skipped.
                    if (response.availableToPromise >= DateTime.Now)
                    {
                        // Stored as a date-only yyyy-MM-dd literal; the item number has its quotes
                        // doubled.
                        updateSqlStatementBase = $"UPDATE [DatahubMaster].[masterdb].[BcInventory] set AvailableToPromise='{response.availableToPromise.ToString("yyyy-MM-dd")}' where itemnumber = '{rw["Itemnumber"].ToString().Replace("'", "''")}'";
                        dbFacade.ExecuteNonQuery(updateSqlStatementBase);

                    }

                }

            // Clears the BOM-derived column everywhere, then sets it on each unavailable
            // assemble-to-order BOM item to the latest AvailableToPromise among its component rows
            // in BcBomItems. The >'' test skips NULL and empty dates. If components hold dates A
            // and a later B, the BOM item gets B; if none has a date, it stays NULL.
            string updateSqlStatementBase2 = @"
                      UPDATE  [DatahubMaster].masterdb.BcInventory SET AvailableToPromiseFromBomLines=NULL;
                      with cte as(
                        SELECT bbi.BomItemnumber, max(bi2.AvailableToPromise) AS AvailableToPromise
                      FROM [DatahubMaster].[masterdb].BcInventory bi
                      JOIN DatahubMaster.masterdb.BcBomItems bbi ON bi.Itemnumber=bbi.BomItemnumber
                      JOIN [DatahubMaster].[masterdb].BcInventory bi2 ON bbi.Itemnumber=bi2.Itemnumber
                      WHERE bi.AssemblyPolicy='Assemble-to-Order' and bi.itemAvailability=0
                      and bi2.AvailableToPromise>''
                      GROUP BY bbi.BomItemnumber
                      )
                      UPDATE  [DatahubMaster].masterdb.BcInventory
                    SET      AvailableToPromiseFromBomLines = cte.AvailableToPromise
                    FROM     [DatahubMaster].masterdb.BcInventory INNER JOIN
                                      cte ON masterdb.BcInventory.Itemnumber = cte.BomItemnumber
                ";
            dbFacade.ExecuteNonQuery(updateSqlStatementBase2);


        }
        /// <summary>
        /// Copies every current masterdb.BcInventory row into BcInventoryHistory as a snapshot,
        /// then deletes history rows whose LogTimestamp is older than 31 days.
        /// </summary>
        public void DoLogInventoryToHistory()
        {
            // LogTimestamp is not in the column list, so its value is left to the history table's
            // definition. The source table is named without a database, so it resolves against the
            // connection's current database.
            string updateSqlStatementBase = $@"
                        INSERT INTO [DatahubMaster].[masterdb].[BcInventoryHistory] ([Itemnumber]
                        , [BaseUom]
                        , [inventory]
                        , [qtyOnPruchorder]
                        , [qtyOnSalesorder]
                        , [CompositeKey]
                        , [Datahub_CreatedDate]
                        , [Datahub_ModifiedDate]
                        , [Datahub_ValidityDate]
                        , [Datahub_DeletedDate]
                        , [Datahub_HasChanged]
                        , [Datahub_Deleted]
                        , [SOURCETABLE]
                        , [CompanyCode]
                        , [itemAvailability]
                        , [webInventory]
                        , [Category1]
                        , [Category2]
                        , [Category3]
                        , [assemblyBom]
                        , [LocationMissing]
                        , [LocationBroken]
                        , [LocationQuarantine]
                        , [BuyToOrder]
                        , [MwBomItemInventory]
                        , [AssemblyPolicy]
                        , [ItemLifeCycleCode]
                        , [AvailableToPromise]
                        , [CapableToPromise]
                        , [AvailableToPromiseFromBomLines])
	                        SELECT
		                        [Itemnumber]
	                           ,[BaseUom]
	                           ,[inventory]
	                           ,[qtyOnPruchorder]
	                           ,[qtyOnSalesorder]
	                           ,[CompositeKey]
	                           ,[Datahub_CreatedDate]
	                           ,[Datahub_ModifiedDate]
	                           ,[Datahub_ValidityDate]
	                           ,[Datahub_DeletedDate]
	                           ,[Datahub_HasChanged]
	                           ,[Datahub_Deleted]
	                           ,[SOURCETABLE]
	                           ,[CompanyCode]
	                           ,[itemAvailability]
	                           ,[webInventory]
	                           ,[Category1]
	                           ,[Category2]
	                           ,[Category3]
	                           ,[assemblyBom]
	                           ,[LocationMissing]
	                           ,[LocationBroken]
	                           ,[LocationQuarantine]
	                           ,[BuyToOrder]
	                           ,[MwBomItemInventory]
	                           ,[AssemblyPolicy]
	                           ,[ItemLifeCycleCode]
	                           ,[AvailableToPromise]
	                           ,[CapableToPromise]
	                           ,[AvailableToPromiseFromBomLines]
	                        FROM masterdb.BcInventory bi";
            dbFacade.ExecuteNonQuery(updateSqlStatementBase);
            
            // getdate()-31 subtracts 31 days from the SQL server's current time, so retention
            // follows the server clock.
            string updateSqlStatementBase2 = $@"DELETE FROM [DatahubMaster].[masterdb].[BcInventoryHistory] where [LogTimestamp]<getdate()-31 ";
            dbFacade.ExecuteNonQuery(updateSqlStatementBase2);
           
        }
        /// <summary>
        /// Resets every CapableToPromise, selects active unavailable items that are buy-to-order or
        /// assemble-to-order, and writes the matching CTP date from one bulk BC collection.
        /// </summary>
        public void DoCapableToPromiseSync()
        {
            // Items without a match in the collection end up NULL because of this reset.
            string updateSqlStatementBase = $"UPDATE [DatahubMaster].[masterdb].[BcInventory] set CapableToPromise=null";
            dbFacade.ExecuteNonQuery(updateSqlStatementBase);
    
                        string sql = @" SELECT *
                  FROM [DatahubMaster].[masterdb].[BcInventory]
                  WHERE itemAvailability=0
                  AND ItemLifeCycleCode='Active'
                  AND (BuyToOrder=1 OR AssemblyPolicy='Assemble-to-Order')
                ";
            DataTable dt = dbFacade.GetDataTable(sql);
            ;
            BC.FactoryClasses.InventoryFactory cfac = new(StaticVariables.CurrentHqClientState);
            // A single request covers all items; each row is then matched in memory.
            BCItemCapableToPromise itemCtp = cfac.GetCapableToPromiseCollection();

            foreach (DataRow rw in dt.Rows)
                {
                string ItemNumber = rw["itemnumber"].ToString();
                // Case-sensitive exact match; the first entry wins if an item appears more than
                // once.
                var matchedCtp = itemCtp.value.Where(x => x.itemNo == ItemNumber).FirstOrDefault();

                if (matchedCtp != null)
                    {                        
                        // Only the date part is stored, as yyyy-MM-dd.
                        updateSqlStatementBase = $"UPDATE [DatahubMaster].[masterdb].[BcInventory] set CapableToPromise='{matchedCtp.ctpDate.ToString("yyyy-MM-dd")}' where itemnumber = '{ItemNumber.Replace("'", "''")}'";
                        dbFacade.ExecuteNonQuery(updateSqlStatementBase);
                    }

                }
        }
        /// <summary>
        /// Inventory differences are posted before quarantine differences.
        /// </summary>
        public void DoSyncFromWmsView()
        {
            DoInventorySyncFromWmsView();
            DoQuarantineSyncFromWmsView();
        }
        /// <summary>
        /// Copies every row of vApportToBcInventoryDifferences into BcInventoryAdjustmentLog, then
        /// posts a journal line for each row with a nonzero diff at that row's location.
        /// RevertInventoryAdjust later reads the log written here.
        /// </summary>
        private void DoInventorySyncFromWmsView()
        {
            dbFacade.ExecuteNonQuery(@"  
                    INSERT INTO [DatahubMaster].[masterdb].[BcInventoryAdjustmentLog] ([Itemnumber]
                    , [BaseUom]
                    , [BcInventory]
                    , [qtyOnPruchorder]
                    , [qtyOnSalesorder]
                    , [ApportInventory]
                    , [diff]
                    , [T5QtyConf]
                    , [ProblemItems]
                    , [Location])
	                    SELECT
		                    [Itemnumber]
	                       ,[BaseUom]
	                       ,[BcInventory]
	                       ,[qtyOnPruchorder]
	                       ,[qtyOnSalesorder]
	                       ,[ApportInventory]
	                       ,[diff]
	                       ,[T5QtyConf]
	                       ,[ProblemItems]
	                       ,[Location]
	                    FROM [DatahubMaster].[dbo].[vApportToBcInventoryDifferences]");
            BC.ItemFactory itemFac = new(StaticVariables.CurrentHqClientState);
            string sql = $@"SELECT  [Itemnumber]
                      ,[BaseUom]
                      ,[BcInventory]
                      ,[qtyOnPruchorder]
                      ,[qtyOnSalesorder]
                      ,[ApportInventory]
                      ,[diff]
                      ,[ProblemItems]
                    ,[AbsoluteAdjustment]
                    ,[Location]
                  FROM[DatahubMaster].[dbo].[vApportToBcInventoryDifferences] WHERE diff<>0 ";
            // The view is read a second time here; only rows with diff<>0 become journal lines.
            DataTable dt = dbFacade.GetDataTable(sql);

                    foreach (DataRow rw in dt.Rows)
                    {
                           
                     var itemnumber = rw["Itemnumber"].ToString();
                    var Location = rw["Location"].ToString();
                    double ApportInventory = Convert.ToDouble(rw["ApportInventory"]);
                    double BcInventory = Convert.ToDouble(rw["BcInventory"]);
                    double diff = Convert.ToDouble(rw["diff"]);
                    double AbsoluteAdjustment = Convert.ToDouble(rw["AbsoluteAdjustment"]);

                    // The signed diff is posted as the quantity, with the same location as source
                    // and destination; a diff of -3 posts -3.
                    BCItemJournal journalInput = new BCItemJournal
                    {
                        diffType = 1,
                        itemNo = itemnumber,
                        info = "BC-Apport adjustment",
                        locationCode = Location,
                        newLocationCode = Location,
                        postingDate = DateTime.Now.ToString("yyyy-MM-dd"),
                        quantity = diff
                    };
                    itemFac.UpdateItemJournal(journalInput);
                }

        }
        /// <summary>
        /// Posts every row of vApportToBcQuarantineDifferences at the Quarantine location, except
        /// rows whose diff is 10000 or more.
        /// </summary>
        private void DoQuarantineSyncFromWmsView()
        {
            BC.ItemFactory itemFac = new(StaticVariables.CurrentHqClientState);
            string sql = $"SELECT *  FROM [DatahubMaster].[dbo].[vApportToBcQuarantineDifferences]";
            DataTable dt = dbFacade.GetDataTable(sql);

            foreach (DataRow rw in dt.Rows)
            {

                var itemnumber = rw["Itemnumber"].ToString();
                double diff = Convert.ToDouble(rw["diff"]);
                // 9999.5 is posted and 10000 is skipped. Negative diffs are always posted, and a
                // diff of 0 is not filtered out here.
                if (diff < 10000)
                {
                    BCItemJournal journalInput = new BCItemJournal
                    {
                        diffType = 1,
                        itemNo = itemnumber,
                        info = "BC-Apport adjustment",
                        locationCode = "Quarantine",
                        newLocationCode = "Quarantine",
                        postingDate = DateTime.Now.ToString("yyyy-MM-dd"),
                        quantity = diff
                    };
                    itemFac.UpdateItemJournal(journalInput);
                }
            }

        }
        /// <summary>
        /// Posts confirmed quantities from unhandled fromapport_s2k shipped-order rows as negative
        /// journal lines at CWH, then marks each row in C5OrderNumber so the IS null filter leaves
        /// it out next time.
        /// </summary>
        public void DoInventoryAdjustmentsFromS2k()
        {
            BC.ItemFactory itemFac = new(StaticVariables.CurrentHqClientState);
            string sql = $@"SELECT [ID]
                          ,[Code]
                          ,[MsmqName]
                          ,[Telegram]
                          ,[ActivityNo]
                          ,[OrderNo]
                          ,[Client]
                          ,[IdItem]
                          ,[OrderItem]
                          ,[State]
                          ,od.[Itemnumber]
                          ,[Description]
                          ,[QtyReq]
                          ,[QtyConf]
                          ,[Warehouse]
                          ,[LineComplete]
                          ,[Timestamp]
                          ,[C5OrderNumber]
	                      ,ps.ITEMNUMBER as Itemnumber2
                      FROM [ValsaTor].[msgbroker].[OrderShippedDetails] od
                      JOIN DatahubMaster.masterdb.ProductStructure ps ON od.Itemnumber=ps.ITEMNUMBER AND ps.CompanyCode='synotec'
                      WHERE MsmqName='fromapport_s2k'
                      AND od.Timestamp>'2024-05-01'
                      AND od.C5OrderNumber IS null";
            // The join on ProductStructure keeps only item numbers that exist there for the given
            // company code.
            DataTable dt = dbFacade.GetDataTable(sql);

            foreach (DataRow rw in dt.Rows)
            {
                var id = rw["ID"].ToString();
                var itemnumber = rw["Itemnumber"].ToString();
                double qty = Convert.ToDouble(rw["QtyConf"]);
                // A confirmed quantity of 3 becomes -3, so shipped stock is taken out of CWH.
                qty = qty*-1;
                var ordernumber = rw["OrderNo"].ToString();
                var client = rw["Client"].ToString();
                // For order 1001 and client ABC this gives "S2K 1001 ABC".
                var info = "S2K "+ordernumber+" "+client;
                if (qty!=0)
                {
                    BCItemJournal journalInput = new BCItemJournal
                    {
                        diffType = 1,
                        itemNo = itemnumber,
                        info = info,
                        locationCode = "CWH",
                        newLocationCode = "CWH",
                        postingDate = DateTime.Now.ToString("yyyy-MM-dd"),
                        quantity = qty
                    };
                    var response = itemFac.UpdateItemJournal(journalInput);                
                    // Both branches write a non-null marker, so the row leaves the selection
                    // whether or not the post succeeded.
                    if (response.IsSuccessStatusCode)
                        {
                        // The id is embedded without quotes as a numeric literal.
                        string updateSqlStatementBase = $"update [ValsaTor].[msgbroker].[OrderShippedDetails] SET C5OrderNumber='Posted ({response.HttpStatusCode})' WHERE id= {id}";
                        dbFacade.ExecuteNonQuery(updateSqlStatementBase);
                    }
                    else
                    {
                        string updateSqlStatementBase2 = $"update [ValsaTor].[msgbroker].[OrderShippedDetails] SET C5OrderNumber='NOT Posted {response.HttpStatusCode}' WHERE id= {id}";
                        dbFacade.ExecuteNonQuery(updateSqlStatementBase2);
                    }
                }
                else
                {
                        // Rows with zero quantity get no marker, so they are selected and skipped
                        // again on every run.
                        Logging.GetInstance().LogInformation("Skipping item: " + itemnumber);
                }
            }

        }
        /// <summary>
        /// XML-serializes an object into a new T5_&lt;timestamp&gt;.xml file in the FromApport
        /// subfolder of StaticVariables.FromApportMessagesToBC and returns the bare file name.
        /// </summary>
        private void SerializeFile(object apporttelegram, string BcEnvironment, string inFilename, out string outfilename, string keyValue1 = "", string keyValue2 = "")
        {
            DBFacade dbFacade = new DBFacade(false);
            string outfileFullPath;
            // DateTime.Now.ToFileTimeUtc converts local time to UTC 100-nanosecond ticks since
            // 1601, so names stay unique as long as no two calls share a tick.
            outfileFullPath = Path.Combine(StaticVariables.FromApportMessagesToBC, "FromApport", "T5_" + (DateTime.Now).ToFileTimeUtc().ToString()) + ".xml";
            outfilename = Path.GetFileName(outfileFullPath);

            try
            {
                // CreateNew throws if the file already exists, and FileShare.None blocks other
                // readers while the file is written.
                using (FileStream requestStream = new FileStream(outfileFullPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                    using (StreamWriter sw = new StreamWriter(requestStream, Encoding.UTF8))
                {
                    var telegramType = apporttelegram.GetType();
                    // Serialize object to file
                    if (telegramType != null)
                    {
                        // The serializer is built for the runtime type, so the root element
                        // follows the concrete object's type, written as UTF-8.
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(telegramType);
                        serializer.Serialize(sw, apporttelegram);
                        sw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds stock-retrieval messages from BcInventory: one detail per item and location,
        /// split into headers of at most 2000 details. Each header is serialized and sent in
        /// sequence through ApportRequestWrapper.
        /// </summary>
        public async Task GenerateT9(bool test = false)
        {
            string clientRef = "[masterdb]";
            // Only the schema of the CTE's source switches to testdb; the joined table is always
            // masterdb.
            if (test)
            { clientRef = "[testdb]"; }
            // An item with inventory 5, LocationBroken 2 and LocationMissing 0 yields (CWH,5) and
            // (Broken,2). The CWH row is produced even for zero or negative stock; the other
            // locations only when above 0.
            string sql = $@"WITH cte
                    AS
                    (SELECT
		                    [Itemnumber]
	                       ,[inventory]
	                       ,'CWH' AS location
	
	                    FROM [DatahubMaster].{clientRef}.[BcInventory]
	                   -- WHERE inventory > 0
	                    UNION ALL
	                    SELECT
		                    [Itemnumber]
	                       ,LocationMissing
	                       ,'Missing' AS location
	                    FROM [DatahubMaster].{clientRef}.[BcInventory]
	                    WHERE LocationMissing > 0
	                    UNION ALL

	                    SELECT
		                    [Itemnumber]
	                       ,LocationBroken
	                       ,'Broken' AS location
	                    FROM [DatahubMaster].{clientRef}.[BcInventory]
	                    WHERE LocationBroken > 0
                        UNION ALL

	                    SELECT
		                    [Itemnumber]
	                       ,LocationQuarantine
	                       ,'Quarantine' AS location
	                    FROM [DatahubMaster].{clientRef}.[BcInventory]
	                    WHERE LocationQuarantine > 0
                        UNION ALL

                        SELECT
		                    [Itemnumber]
	                       ,LocationAssembly
	                       ,'Assembly' AS location
	                    FROM [DatahubMaster].{clientRef}.[BcInventory]
	                    WHERE LocationAssembly > 0

                    )
                    SELECT
	                    *
	
                    FROM cte
                    join [DatahubMaster].[masterdb].[BcInventory] bci on cte.itemnumber=bci.itemnumber where cte.inventory is not null  --and ItemLifeCycleCode in ('Active','PhasingOut')
                    ";
            DataTable dt = dbFacade.GetDataTable(sql);
            ApportRequestWrapper RequestWrapper = new ApportRequestWrapper(false);
            List<StockRetrievalHeader> headers = new List<StockRetrievalHeader>();
            List<StockRetrievalDetail> StockRetrievalDetails = new List<StockRetrievalDetail>();
            foreach (DataRow rw in dt.Rows)
            {

                string artnr = rw["itemnumber"].ToString();
                // Decimal keeps the stock figure exact in the serialized Qty.
                decimal inventory = Convert.ToDecimal(rw["inventory"]);
                string location = rw["location"].ToString();
                StockRetrievalDetail detail = new StockRetrievalDetail
                {                    
                    Material = artnr,
                    Warehouse = location,
                    Qty = inventory
                };
                StockRetrievalDetails.Add(detail);

            }
            // 4500 details give offsets 0, 2000 and 4000 with sizes 2000, 2000 and 500. With no
            // details, no header is built and nothing is sent.
            for (int offset = 0; offset < StockRetrievalDetails.Count; offset += 2000)
            {
                var header = new StockRetrievalHeader();
                header.Type = "9";
                header.Typename = " Stock retrieval";
                header.Detail.AddRange(StockRetrievalDetails.GetRange(offset, Math.Min(2000, StockRetrievalDetails.Count - offset)));
                headers.Add(header);
            }

            for (int i2 = 0; i2 < headers.Count; i2++)
            {
                // Qtyxml carries the total header count and XmlSequence a 1-based position, so
                // three headers read 1/3, 2/3 and 3/3. Both are set only after chunking, when the
                // total is known.
                headers[i2].Qtyxml = headers.Count.ToString();
                headers[i2].XmlSequence = (i2 + 1).ToString();
                var type = headers[i2].GetType();
                string outputString = "";
                // An XmlSerializer writing to a StringWriter declares utf-16 encoding in the XML
                // header.
                using (StringWriter stringWriter = new StringWriter())
                {
                    var serializer11 = new System.Xml.Serialization.XmlSerializer(type);
                    serializer11.Serialize(stringWriter, headers[i2]);
                    outputString = stringWriter.ToString();
                }

                // Each request is awaited before the next header is serialized, which keeps them
                // in sequence order.
                var response = await RequestWrapper.SendApportRequest(outputString);

            }
        }
        /// <summary>
        /// Reads the CWH list plus the missing, broken, quarantine and assembly lists from BC,
        /// stages one row per CWH item with the other locations' quantities, then runs the matching
        /// cleanup procedure.
        /// </summary>
        public void SyncBCInventoryToDatahub(bool test = false)
        {
            if (test)
            { currentClientState = StaticVariables.CurrentHqClientState_test; }
            BC.FactoryClasses.InventoryFactory invFactory = new(currentClientState);
            
            BCAgrSimpleItemsInventoryList inventory = invFactory.GetFullListOfInventoryFromAgrEndpoint("cwh");
            BCAgrSimpleItemsInventoryList missing = invFactory.GetFullListOfInventoryFromAgrEndpoint("TO_MISSING");
            BCAgrSimpleItemsInventoryList broken = invFactory.GetFullListOfInventoryFromAgrEndpoint("TO_BROKEN");
            BCAgrSimpleItemsInventoryList quarantine = invFactory.GetFullListOfInventoryFromAgrEndpoint("Quarantine");
            BCAgrSimpleItemsInventoryList assembly = invFactory.GetFullListOfInventoryFromAgrEndpoint("assembly");

            // Only items in the CWH list produce rows; an item present only in another location
            // list is not staged.
            foreach (var item in inventory.value)
            {
                double inventoryCwh = item.inventory;
                double inventoryMissing = 0.0;
                double inventoryBroken = 0.0;
                double inventoryQuarantine = 0.0;
                double inventoryAssembly = 0.0;

                // Case-sensitive match; an item missing from a location list keeps 0 for that
                // location.
                var matchedBroken = broken.value.Where(x => x.itemNo == item.itemNo).FirstOrDefault();

                if (matchedBroken != null)
                {
                    inventoryBroken = matchedBroken.inventory;
                }

                var matchedMissing = missing.value.Where(x => x.itemNo == item.itemNo).FirstOrDefault();

                if (matchedMissing != null)
                {
                    inventoryMissing = matchedMissing.inventory;
                }

                var matchedQuarantine = quarantine.value.Where(x => x.itemNo == item.itemNo).FirstOrDefault();

                if (matchedQuarantine != null)
                {
                    inventoryQuarantine = matchedQuarantine.inventory;
                }

                var matchedAssembly = assembly.value.Where(x => x.itemNo == item.itemNo).FirstOrDefault();

                if (matchedAssembly != null)
                {
                    inventoryAssembly = matchedAssembly.inventory;
                }

                string clientRef = "[bc_stg]";
                if (test)
                { clientRef = "[bc_test_stg]"; }
                // The purchase and sales order quantities are always staged as 0. The location
                // figures use the same comma-to-dot conversion, so 2,5 becomes 2.5.
                string sql = $@"INSERT INTO [DatahubStaging].{clientRef}.[itemInventory] ([Itemnumber]
                        , [BaseUom]
                        , [inventory]
                        , [qtyOnPruchorder]
                        , [qtyOnSalesorder]
                        ,LocationMissing
                        ,LocationBroken
                        ,LocationQuarantine
                        ,LocationAssembly
)
	                        VALUES ('{item.itemNo?.Replace("'", "''")}', '{item.baseUnitOfMeasure?.Replace("'", "''")}', {Convert.ToString(inventoryCwh).Replace(",",".")}
                        , 0, 0, {Convert.ToString(inventoryMissing).Replace(",", ".")}
                            , {Convert.ToString(inventoryBroken).Replace(",", ".")} 
                            , {Convert.ToString(inventoryQuarantine).Replace(",", ".")} 
                            , {Convert.ToString(inventoryAssembly).Replace(",", ".")} 
)";
                dbFacade.ExecuteNonQuery(sql);

            }
            // Clean transformed Bc inventory staging table
            if (test)
            {
                // Test runs clean the bc_test_stg rows with the _test procedure; the choice
                // mirrors the clientRef switch above.
                dbFacade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pCleanBcInventoryStaging_test]");
            }
            else
            { dbFacade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pCleanBcInventoryStaging]"); }
        }

        /// <summary>
        /// Reads the warehouse stock view over the Apport connection, stages every row into
        /// apport_stg.Inventory, then runs pCleanApportInventoryStaging.
        /// </summary>
        public void SyncApportInventoryToDatahub()
        {


            string sql = @"SELECT * FROM [ApportSynoTecSql].[Customer].[v_warehouse_stock_total_v2]";

            ConnectionManager _con = new();

            // 600 is passed through as HelperFunctions.GetDataTable's third argument.
            DataTable dt = HelperFunctions.GetDataTable(sql, _con.GetApportConnection(), 600, null);

            foreach (DataRow rw in dt.Rows)
            {

                // c_log_ref must convert to Int32, and the quantity columns to double; a DBNull in
                // either throws and stops the loop. Text columns go through Convert.ToString,
                // which turns DBNull into an empty string, so they are staged as ''.
                string query = $@"INSERT INTO [DatahubStaging].[apport_stg].[Inventory] ([c_log_ref]
                        , [c_material]
                        , [c_stockqty_total]
                        , [c_stockqty_pallets]
                        , [c_stockqty_boxes]
                        , [c_stockqty_locations]
                        , [c_stockqty_production]
                        , [c_stockqty_not_picked_but_reserved]
                        , [c_stockqty_not_picked_not_reserved]
                        , [CustomField7]
                       ,[c_stockqty_missing]
                          ,[c_stockqty_broken]
                          ,[c_stockqty_quarantine])
	                        VALUES ({Convert.ToInt32(rw["c_log_ref"])}
                        ,'{Convert.ToString(rw["c_material"]).Replace("'", "''")}'
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_total"])).Replace(",", ".").Replace("'", "''")}
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_pallets"])).Replace(",", ".").Replace("'", "''")}
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_boxes"])).Replace(",", ".").Replace("'", "''")}
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_locations"])).Replace(",", ".").Replace("'", "''")}
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_production"])).Replace(",", ".").Replace("'", "''")}
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_not_picked_but_reserved"])).Replace(",", ".").Replace("'", "''")}
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_not_picked_not_reserved"])).Replace(",", ".").Replace("'", "''")}
                        , '{Convert.ToString(rw["CustomField7"]).Replace("'", "''")}'
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_missing"])).Replace(",", ".").Replace("'", "''")}
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_broken"])).Replace(",", ".").Replace("'", "''")}
                        , {Convert.ToString(Convert.ToDouble(rw["c_stockqty_quarantine"])).Replace(",", ".").Replace("'", "''")}
)";

                dbFacade.ExecuteNonQuery(query);

            }

            // Clean transformed apport stock staging table
            dbFacade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pCleanApportInventoryStaging]");
        }
        /// <summary>
        /// Reverses every adjustment logged in the last 24 hours, newest first, by posting the
        /// negated diff at the logged location.
        /// </summary>
        public void RevertInventoryAdjust()
        {
            // getdate()-1 gives a rolling 24-hour window. Nothing marks a row as reverted, so a
            // second run inside the window posts the same reversals again.
            string sql = @"SELECT [Datahub_RowId]
                      ,[Itemnumber]
                      ,[BaseUom]
                      ,[BcInventory]
                      ,[qtyOnPruchorder]
                      ,[qtyOnSalesorder]
                      ,[ApportInventory]
                      ,[diff]
                      ,[T5QtyConf]
                      ,[ProblemItems]
                      ,[Location]
                      ,[Timestamp]
                  FROM [DatahubMaster].[masterdb].[BcInventoryAdjustmentLog]
                  WHERE Timestamp>getdate()-1
                  ORDER BY Timestamp DESC
";

            // A local DBFacade shadows the field for this method.
            DBFacade dbFacade = new DBFacade(false);
            DataTable dt = dbFacade.GetDataTable(sql);
            BC.ItemFactory itemFac = new(StaticVariables.CurrentHqClientState);

            foreach (DataRow rw in dt.Rows)
            {
                var itemnumber = rw["itemnumber"].ToString();
                // The sign of the logged diff is flipped to undo it. For example, diff 5 posts -5
                // at the logged location.
                var location = rw["Location"].ToString();
                double diff = Convert.ToDouble(rw["diff"])*-1;
                // Console output is the only trace of each reversal; the journal response is not
                // recorded anywhere.
                Console.WriteLine(itemnumber + " adjust:" + diff.ToString());
                BCItemJournal journalInput = new BCItemJournal
                {
                    diffType = 1,
                    itemNo = itemnumber,
                    info = "Revert apport adjust",
                    locationCode = location,
                    newLocationCode = location,
                    postingDate = DateTime.Now.ToString("yyyy-MM-dd"),
                    quantity = diff
                };
                Console.WriteLine(itemnumber + " adjusting:" + diff.ToString());
                itemFac.UpdateItemJournal(journalInput);
            }

        }
    }
}
