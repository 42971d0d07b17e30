/*
 * Copies sales price data from BC into staging tables, then hands it to stored procedures that
 * clean, merge and price it. SyncronizePricelistsFromBC is the entry point for price lists: it
 * opens a row in sysAutomationSyncLog, works out the look-back window from the last completed
 * delta run, calls GetPriceLists, and closes the log row. GetPriceLists stages every price list
 * header, reloads the lines of either all active lists or only those with changed lines, and ends
 * by recalculating channel prices. GetCustomerPricelistLines separately stages per-customer lines
 * for customers with precalculated prices and merges them. Text values are spliced into SQL
 * strings through SqlText.
 */
using ValsaTor.BC;
using ValsaTor.BC.FactoryClasses;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ValsaTor.Masterdata.PriceLists
{
    public class PriceListsFromBC
    {
        /// <summary>
        /// Runs every staging insert, stored procedure call and sync-log read and write for this
        /// instance.
        /// </summary>
        private DBFacade dbFacade;
        private BcConnect conn;
        /// <summary>
        /// The client state given to the constructor; it is used for the BC factory, as the
        /// sync-log JobID and as the Source column of staged price lists and lines.
        /// </summary>
        private string currentClientState = "";
        /// <summary>
        /// AutomationID under which both full and delta runs are logged; the delta lookup filters
        /// on it together with Delta=1.
        /// </summary>
        private string automationId = "BcDeltaPricelists";

        public PriceListsFromBC(string clientState)
        {
            dbFacade = new DBFacade(false);
            conn = new BcConnect(clientState);
            currentClientState = clientState;
        }

        /// <summary>
        /// Private, so outside code can only build an instance through the client-state
        /// constructor, which sets dbFacade and the BC connection.
        /// </summary>
        private PriceListsFromBC()
        {
        }

        /// <summary>
        /// Turns any value into text with Convert.ToString, where a null object becomes an empty
        /// string, then passes it through HelperFunctions.SafeSqlString; callers wrap the result in
        /// single quotes inside the SQL text.
        /// </summary>
        private static string SqlText(object value)
        {
            return HelperFunctions.SafeSqlString(Convert.ToString(value));
        }

        /// <summary>
        /// Stages BC's per-customer price lines for every customer that the vCustomer view marks
        /// with PrecalculatedPrices='1', then merges the staging table in one step. Each customer
        /// is read with its own client state from the view, not the one this instance was built
        /// with.
        /// </summary>
        public void GetCustomerPricelistLines()
        {
            string customerSql = @"SELECT  [number]
                ,  [clientState]
              FROM [DatahubMaster].[bcprices].[vCustomer]
              WHERE PrecalculatedPrices='1'";

            foreach (DataRow row in dbFacade.GetDataTable(customerSql, null).Rows)
            {
                string clientState = row["clientState"].ToString();
                string customerNumber = row["number"].ToString();

                // A new factory per row, because consecutive customers can belong to different
                // client states.
                SalesPriceFactory factory = new SalesPriceFactory(clientState);
                BcCustomerPriceListlines lines = factory.GetListOfCustomerSalesPriceLines(customerNumber, "", "");
                // A second request adds the clause 'and minQuantityFilter eq 9999999', and its
                // lines are appended to the first result, so both sets go through the same insert
                // loop.
                BcCustomerPriceListlines extraLines = factory.GetListOfCustomerSalesPriceLines(customerNumber, "and minQuantityFilter eq 9999999", "");
                lines.value.AddRange(extraLines.value);

                foreach (BcCustomerPriceListline line in lines.value)
                {
                    // One insert per line. startDate takes postingDateFilter and endingDate is
                    // fixed at 2099-01-01. Decimals are printed with the current culture, and
                    // replacing ',' with '.' keeps them as SQL numbers: under a comma-decimal
                    // culture 12.50m prints as "12,50" and is written as 12.50.
                    string insertSql = $@"
                      insert into [DatahubStaging].[bc_stg].[CustomerPriceListLines]
                         ([customerPriceGroupFilter]
                          ,[customerDiscountGroupFilter]
                          ,[customerNo]
                          ,[postingDateFilter]
                          ,[no]
                          ,[priceCalculationMethod]
                          ,[priceListCode]
                          ,[priceSourceType]
                          ,[discountLineAllowed]
                          ,[discountListCode]
                          ,[startDate]
                          ,[endingDate]
                          ,[salesPrice]
                          ,[discount]
                          ,[calculatedSalesPrice]
                          ,[minQuantity]
                            ,clientState)
                          values 
                         (  '{SqlText(line.customerPriceGroupFilter)}',
                            '{SqlText(line.customerDiscountGroupFilter)}',
                            '{SqlText(line.customerNo)}',
                            '{SqlText(line.postingDateFilter)}',
                            '{SqlText(line.no)}',
                            '{SqlText(line.priceCalculationMethod)}',
                            '{SqlText(line.priceListCode)}',
                            '{SqlText(line.priceSourceType)}',
                            '{SqlText(line.discountLineAllowed)}',
                            '{SqlText(line.discountListCode)}',
                            '{SqlText(line.postingDateFilter)}',
                            '2099-01-01',
                            {Convert.ToDecimal(line.salesPrice).ToString().Replace(",", ".")},
                            {Convert.ToDecimal(line.discount).ToString().Replace(",", ".")},
                            {Convert.ToDecimal(line.calculatedSalesPrice).ToString().Replace(",", ".")},
                            {Convert.ToDecimal(line.minQuantity).ToString().Replace(",", ".")}
                            ,'{SqlText(clientState)}')
                    ";
                    dbFacade.ExecuteNonQuery(insertSql, null, true);
                }
            }

            // Runs once after all customers, including when none were found; the merge named
            // MergeBCCustomerPriceListLines is called with @iDoTruncateSource = 1.
            dbFacade.ExecuteNonQuery("EXEC DatahubConfig.TableMerge.pExecuteMerge @iMergeName = 'MergeBCCustomerPriceListLines', @iDoTruncateSource = 1;", null, true);
        }

        public void DeletePriceLists()
        {
        }

        /// <summary>
        /// A full load logs a Delta=0 row and reloads every active list. Otherwise the window comes
        /// from the latest completed delta run for this automation and client state. Rows whose
        /// EndTimestamp is still null, such as a run that failed midway, are ignored, so the next
        /// window reaches back to the last run that finished.
        /// </summary>
        public void SyncronizePricelistsFromBC(bool fullload)
        {
            if (fullload)
            {
                string insertLogSql = $"INSERT INTO  [DatahubConfig].[Datahub].[sysAutomationSyncLog] ([AutomationID] ,[JobID] ,[Delta] ,[DeltaTimestamp] ,[StartTimestamp]) VALUES ('{automationId}','{SqlText(currentClientState)}',0,'',GETDATE()) SELECT @@identity";
                // SELECT @@identity at the end of the insert returns the new log row's ID, which
                // the update below needs to set EndTimestamp.
                int fullLogId = dbFacade.ExecuteNonQueryReturnID(insertLogSql, null, true);
                GetPriceLists(true, 0);
                string updateLogSql = $"UPDATE [DatahubConfig].[Datahub].[sysAutomationSyncLog] SET EndTimestamp=getdate() WHERE ID= {fullLogId}";
                dbFacade.ExecuteNonQuery(updateLogSql, null, true);
                return;
            }

            // Default window of 24 hours back, used when no completed delta run is logged.
            int deltaHours = -24;
            string lastRunSql = $@"SELECT TOP (1) [ID] ,DATEDIFF(hour,StartTimestamp,GETDATE()) AS deltahours, StartTimestamp
                      FROM [DatahubConfig].[Datahub].[sysAutomationSyncLog]
                      WHERE AutomationID='{automationId}' AND JobID='{SqlText(currentClientState)}' AND Delta=1 AND EndTimestamp is not null
                      order BY Timestamp desc";
            DataTable lastRun = dbFacade.GetDataTable(lastRunSql, null);
            int logId = 0;
            // Taken before any BC call; the final update writes it back as StartTimestamp,
            // replacing the GETDATE() value from the insert.
            DateTime startTime = DateTime.Now;

            // Example: the last completed run started at 09:40 and it is now 14:10. DATEDIFF
            // counts hour boundaries and gives 5; adding 1 gives 6, which is later negated to -6.
            // The extra hour covers the part-hour that boundary counting can drop.
            if (lastRun.Rows.Count == 1)
            {
                deltaHours = Convert.ToInt32(lastRun.Rows[0]["deltahours"]) + 1;
                string insertSql = $"INSERT INTO  [DatahubConfig].[Datahub].[sysAutomationSyncLog] ([AutomationID] ,[JobID] ,[Delta] ,[DeltaTimestamp] ,[StartTimestamp]) VALUES ('{automationId}','{SqlText(currentClientState)}',1,'',GETDATE()) SELECT @@identity";
                logId = dbFacade.ExecuteNonQueryReturnID(insertSql, null, true);
            }
            else
            {
                // With no earlier completed run, the log row is still inserted, so that this run
                // can be closed and serve as the baseline next time.
                string insertSql = $"INSERT INTO  [DatahubConfig].[Datahub].[sysAutomationSyncLog] ([AutomationID] ,[JobID] ,[Delta] ,[DeltaTimestamp] ,[StartTimestamp]) VALUES ('{automationId}','{SqlText(currentClientState)}',1,'',GETDATE()) SELECT @@identity";
                logId = dbFacade.ExecuteNonQueryReturnID(insertSql, null, true);
            }

            // GetPriceLists expects a negative hour count, because the value is added to the
            // current UTC time.
            if (deltaHours > 0)
            {
                deltaHours *= -1;
            }

            GetPriceLists(false, deltaHours);

            // In the custom format, ':' is the culture's time separator, so a culture that uses
            // '.' would print 14.05.09; the Replace turns it back into 14:05:09. Setting
            // EndTimestamp marks the row as completed for the next delta lookup.
            string updateSql = $"UPDATE [DatahubConfig].[Datahub].[sysAutomationSyncLog] SET EndTimestamp=getdate(), StartTimestamp='{startTime.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":")}' WHERE ID= {logId}";
            dbFacade.ExecuteNonQuery(updateSql, null, true);
        }

        private void InsertDeltaHoursTimestamp(string clientState)
        {
            string insertSql = $"INSERT INTO  [DatahubConfig].[Datahub].[sysAutomationSyncLog] ([AutomationID] ,[JobID] ,[Delta] ,[DeltaTimestamp] ,[StartTimestamp]) VALUES ('{automationId}','{SqlText(clientState)}',1,'',GETDATE())";
            dbFacade.ExecuteNonQuery(insertSql, null, true);
        }

        /// <summary>
        /// Stages all price list headers, then reloads lines list by list. A full load takes every
        /// list whose status is exactly "Active"; a delta load takes only active lists with at
        /// least one line changed within deltaHours of now. Every line of a chosen list is
        /// reloaded, not just the changed ones. Price recalculation for the client state runs at
        /// the end in both modes.
        /// </summary>
        private void GetPriceLists(bool fullload, int deltaHours)
        {
            SalesPriceFactory factory = new SalesPriceFactory(currentClientState);
            BCSalesPriceLists priceLists = factory.GetListOfSalesPriceGroups();
            List<BCSalesPriceList> activeLists;
            List<BCSalesPriceList> changedLists;
            List<BCSalesPriceList> listsToLoad;

            foreach (BCSalesPriceList priceList in priceLists.value)
            {
                Logging.GetInstance().LogInformation("Working on: " + priceList.code + " " + currentClientState, null);

                // Every header is staged in both modes. Booleans go in unquoted as GetIntBoolValue
                // results, and Source records the client state.
                string insertSql = $@"  insert into [DatahubStaging].[bc_stg].[PriceLists]
                              (
                                    [BCID]
                                  ,[allowInvoiceDisc]
                                  ,[allowLineDisc]
                                  ,[allowUpdatingDefaults]
                                  ,[priceIncludesVAT]
                                  ,[amountType]
                                  ,[assignToNo]
                                  ,[assignToParentNo]
                                  ,[code]
                                  ,[currencyCode]
                                  ,[description]
                                  ,[endingDate]
                                  ,[filterSourceNo]
                                  ,[noSeries]
                                  ,[parentSourceNo]
                                  ,[priceType]
                                  ,[sourceGroup]
                                  ,[sourceNo]
                                  ,[sourceType]
                                  ,[startingDate]
                                  ,[status]
                                  ,[specialOffer]
                                  ,[systemModifiedAt]
                                  ,[vatBusPostingGrPrice]
                                  ,[Source]
                                    ,[fixedPrice]
                              )
                              VALUES
                              (
                                   '{SqlText(priceList.id)}'
                                  , {HelperFunctions.GetIntBoolValue(priceList.allowInvoiceDisc)}
                                  , {HelperFunctions.GetIntBoolValue(priceList.allowLineDisc)}
                                  , {HelperFunctions.GetIntBoolValue(priceList.allowUpdatingDefaults)}
                                  , {HelperFunctions.GetIntBoolValue(priceList.priceIncludesVAT)}
                                  , '{SqlText(priceList.amountType)}'
                                  , '{SqlText(priceList.assignToNo)}'
                                  , '{SqlText(priceList.assignToParentNo)}'
                                  , '{SqlText(priceList.code)}'
                                  , '{SqlText(priceList.currencyCode)}'
                                  , '{HelperFunctions.SafeSqlString(priceList.description)}'
                                  , '{SqlText(priceList.endingDate)}'
                                  , '{SqlText(priceList.filterSourceNo)}'
                                  , '{SqlText(priceList.noSeries)}'
                                  , '{SqlText(priceList.parentSourceNo)}'
                                  , '{SqlText(priceList.priceType)}'
                                  , '{SqlText(priceList.sourceGroup)}'
                                  , '{SqlText(priceList.sourceNo)}'
                                  , '{SqlText(priceList.sourceType)}'
                                  , '{SqlText(priceList.startingDate)}'
                                  , '{SqlText(priceList.status)}'
                                  , {HelperFunctions.GetIntBoolValue(priceList.specialOffer)}
                                  , '{SqlText(priceList.systemModifiedAt)}'
                                  , '{SqlText(priceList.vatBusPostingGrPrice)}'
                                  , '{SqlText(currentClientState)}'
                                  , {HelperFunctions.GetIntBoolValue(priceList.fixedPrice)}
                              )";
                dbFacade.ExecuteNonQuery(insertSql, null, true);
            }

            // Called once after all headers are staged, and again after each list's lines in a
            // full load.
            dbFacade.ExecuteNonQuery("EXEC\t[DatahubMaster].[dbo].[pCleanBcPricelistStaging]", null, true);

            activeLists = new List<BCSalesPriceList>();
            changedLists = new List<BCSalesPriceList>();
            listsToLoad = new List<BCSalesPriceList>();

            if (fullload)
            {
                // The comparison is case-sensitive, so a status of "active" would not match.
                activeLists = priceLists.value.Where(x => x.status == "Active").ToList();
                listsToLoad = activeLists;
            }
            else
            {
                activeLists = priceLists.value.Where(x => x.status == "Active").ToList();

                string modifiedSince;
                // Example: deltaHours -6 at 14:30 UTC gives "…T08:30:00.000Z"; the time is taken
                // in UTC.
                DateTime since = DateTime.UtcNow;
                since = since.AddHours((double)deltaHours);
                // The Replace undoes a '.' time separator, as in SyncronizePricelistsFromBC, and
                // '.000Z' adds zero milliseconds and the UTC marker.
                modifiedSince = since.ToString("yyyy-MM-ddTHH:mm:ss");
                modifiedSince = modifiedSince.Replace(".", ":");
                modifiedSince += ".000Z";

                // The delta lines only decide which lists to reload; their own values are not
                // staged.
                foreach (BCSalesPriceLine line in factory.GetListOfDeltaSalesPriceLines(modifiedSince, "").value)
                {
                    // Keeps a line's list only if it is active and not yet collected, so each list
                    // is reloaded once however many of its lines changed.
                    if (activeLists.Any(x => x.code == line.priceListCode) && !changedLists.Any(x => x.code == line.priceListCode))
                    {
                        // Holds only the code, and its other fields keep their defaults; the
                        // LastFullLoad update, which needs id, runs only in the full-load branch.
                        changedLists.Add(new BCSalesPriceList() { code = line.priceListCode });
                    }
                }

                listsToLoad = changedLists;
            }

            foreach (BCSalesPriceList priceList in listsToLoad)
            {
                // Example: client state "A" and list code "P1" give "A_P1", which is stored with
                // every line of the list.
                string groupCompositeKey = currentClientState + "_" + priceList.code;
                bool isDelta = false;
                if (!fullload)
                {
                    isDelta = true;
                }

                Logging.GetInstance().LogInformation("Passed delta gate: deltaHours:" + deltaHours.ToString() + " " + priceList.code + " " + currentClientState, null);

                BCSalesPriceLines priceLines = factory.GetListOfSalesPriceLines(priceList.code, "", "");
                List<string> insertStatements = new List<string>();

                foreach (BCSalesPriceLine line in priceLines.value)
                {
                    double minimumQuantity = line.minimumQuantity;
                    // A minimum quantity of 0 is stored as 1 and other values pass through, so the
                    // stored value is never 0.
                    if (minimumQuantity == 0d)
                    {
                        minimumQuantity = 1d;
                    }

                    // Numbers are written as quoted text after the same ',' to '.' swap, and
                    // description is always an empty string here.
                    string insertSql = $@"insert into [DatahubStaging].[bc_stg].[PriceListLines]
                                      (
                                            [BCID]
                                          ,[allowInvoiceDisc]
                                          ,[allowLineDisc]
                                          ,[priceIncludesVAT]
                                          ,[costFactor]
                                          ,[directUnitCost]
                                          ,[lineAmount]
                                          ,[lineNo]
                                          ,[lineDiscountPct]
                                          ,[minimumQuantity]
                                          ,[unitCost]
                                          ,[unitPrice]
                                          ,[amountType]
                                          ,[assetNo]
                                          ,[assetType]
                                          ,[assignToNo]
                                          ,[assignToParentNo]
                                          ,[currencyCode]
                                          ,[description]
                                          ,[endingDate]
                                          ,[parentSourceNo]
                                          ,[priceListCode]
                                          ,[priceType]
                                          ,[productNo]
                                          ,[sourceGroup]
                                          ,[sourceNo]
                                          ,[sourceType]
                                          ,[startingDate]
                                          ,[status]
                                          ,[systemModifiedAt]
                                          ,[unitOfMeasureCode]
                                          ,[unitOfMeasureCodeLookup]
                                          ,[vatBusPostingGrPrice]
                                          ,[vatProdPostingGroup]
                                          ,[variantCode]
                                          ,[variantCodeLookup]
                                          ,[workTypeCode]
                                          ,[Source]
                                          ,[catalogueCode]
                                          ,[moq]
                                          ,groupCompositeKey
                                          ,custAgrItemRef
                                      )
                                      values(
                                           '{SqlText(line.id)}'
                                          ,'{HelperFunctions.GetIntBoolValue(line.allowInvoiceDisc)}'
                                          ,'{HelperFunctions.GetIntBoolValue(line.allowLineDisc)}'
                                          ,'{HelperFunctions.GetIntBoolValue(line.priceIncludesVAT)}'
                                          ,'{Convert.ToDecimal(line.costFactor).ToString().Replace(",", ".")}'
                                          ,'{Convert.ToDecimal(line.directUnitCost).ToString().Replace(",", ".")}'
                                          ,'{Convert.ToDecimal(line.lineAmount).ToString().Replace(",", ".")}'
                                          ,'{Convert.ToDecimal(line.lineNo).ToString().Replace(",", ".")}'
                                          ,'{Convert.ToDecimal(line.lineDiscountPct).ToString().Replace(",", ".")}'
                                          ,'{Convert.ToDecimal(minimumQuantity).ToString().Replace(",", ".")}'
                                          ,'{Convert.ToDecimal(line.unitCost).ToString().Replace(",", ".")}'
                                          ,'{Convert.ToDecimal(line.unitPrice).ToString().Replace(",", ".")}'
                                          ,'{SqlText(line.amountType)}'
                                          ,'{SqlText(line.assetNo)}'
                                          ,'{SqlText(line.assetType)}'
                                          ,'{SqlText(line.assignToNo)}'
                                          ,'{SqlText(line.assignToParentNo)}'
                                          ,'{SqlText(line.currencyCode)}'
                                          ,''
                                          ,'{SqlText(line.endingDate)}'
                                          ,'{SqlText(line.parentSourceNo)}'
                                          ,'{SqlText(line.priceListCode)}'
                                          ,'{SqlText(line.priceType)}'
                                          ,'{SqlText(line.productNo)}'
                                          ,'{SqlText(line.sourceGroup)}'
                                          ,'{SqlText(line.sourceNo)}'
                                          ,'{SqlText(line.sourceType)}'
                                          ,'{SqlText(line.startingDate)}'
                                          ,'{SqlText(line.status)}'
                                          ,'{SqlText(line.systemModifiedAt)}'
                                          ,'{SqlText(line.unitOfMeasureCode)}'
                                          ,'{SqlText(line.unitOfMeasureCodeLookup)}'
                                          ,'{SqlText(line.vatBusPostingGrPrice)}'
                                          ,'{SqlText(line.vatProdPostingGroup)}'
                                          ,'{SqlText(line.variantCode)}'
                                          ,'{SqlText(line.variantCodeLookup)}'
                                          ,'{SqlText(line.workTypeCode)}'
                                          ,'{SqlText(currentClientState)}'
                                          ,'{SqlText(line.catalogueCode)}'
                                          ,'{SqlText(line.moq)}'
                                        ,'{SqlText(groupCompositeKey)}'
                                        ,'{SqlText(line.custAgrItemRef)}'
                                      )";
                    insertStatements.Add(insertSql);
                }

                // All of one list's inserts run as a single batch joined with '; '.
                dbFacade.ExecuteNonQuery(string.Join("; ", insertStatements.ToArray()), null, true);

                // Delta and full loads use different cleanup procedures, and the cleanup runs
                // after each list rather than once at the end.
                if (isDelta)
                {
                    dbFacade.ExecuteNonQuery("EXEC\t[DatahubMaster].[delta].[pCleanBcPricelistStaging]", null, true);
                }
                else
                {
                    dbFacade.ExecuteNonQuery("EXEC\t[DatahubMaster].[dbo].[pCleanBcPricelistStaging]", null, true);
                    // Stamps LastFullLoad on the list's BcPriceLists row, matched by the BC id.
                    dbFacade.ExecuteNonQuery("update [DatahubMaster].[masterdb].[BcPriceLists] set LastFullLoad = getdate() WHERE BCID = '" + SqlText(priceList.id) + "'", null, true);
                }
            }

            // For each price list, sets BCPriceListLinesModified to the newest
            // Datahub_ModifiedDate among its lines, matched on Source and code; lists with no
            // lines get NULL. This runs even when no list was reloaded.
            dbFacade.ExecuteNonQuery("update [DatahubMaster].[masterdb].[BcPriceLists] SET BCPriceListLinesModified= (SELECT top(1) max(bpll.Datahub_ModifiedDate) FROM datahubmaster.masterdb.BcPriceListLines bpll WHERE [BcPriceLists].Source=bpll.Source AND [BcPriceLists].code=bpll.priceListCode GROUP BY bpll.Source,bpll.priceListCode)", null, true);
            // Recalculates channel prices and then campaign prices for this client state only.
            dbFacade.ExecuteNonQuery("EXEC\t[DatahubMaster].[dbo].[pCalculateAllPricesForChannels2] @clientstate = N'" + SqlText(currentClientState) + "'", null, true);
            dbFacade.ExecuteNonQuery("EXEC\t[DatahubMaster].[dbo].[pCalculateAllCampaignPricesForChannels2] @clientstate = N'" + SqlText(currentClientState) + "'", null, true);
        }

        public void GenerateEduCatalogues()
        {
            // Only calls the catalogue staging procedure; nothing is fetched from BC here.
            dbFacade.ExecuteNonQuery("EXEC\t[DatahubMaster].[dbo].[pCleanBcCatalogueStaging]", null, true);
        }

        public void GetEduCatalogues()
        {
            // Builds a factory for this instance's client state and asks it for the edu sales
            // price lines.
            SalesPriceFactory factory = new SalesPriceFactory(currentClientState);
            factory.GetEduSalesPriceLines();
        }
    }
}
