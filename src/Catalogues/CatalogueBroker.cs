/*
 * Drives two batch jobs over database rows, sharing one DBFacade. CreateInventoryCatalogue walks
 * every EDICustomers row in order, generates an inventory catalogue for it through
 * PricatInventoryMapper and writes an update log row. SendPriCatalogues takes the newest auto-send
 * generator log row per customer number and drops customers already mailed today or not due under
 * their timing. For each remaining row it builds a GeneralCatalogue and a Customer and starts a
 * CatalogueTask. The task generates the file with PricatMapper, copies it out through the injected
 * delivery service and records the send in PriCatAutoLog, which the next run reads to skip
 * same-day repeats.
 */
using System.Data;
using System.Reflection.Metadata;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ValsaTor.Catalogues.Mappers;
using ValsaTor.Catalogues.Models;
using ValsaTor.Common;
using ValsaTor.Common.Models;
using ValsaTor.Helpers;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using Serilog.Events;
using static System.Formats.Asn1.AsnWriter;
using Environment = System.Environment;

namespace ValsaTor.Catalogues
{
    public class CatalogueBroker
    {
        /// <summary>
        /// Created in the constructor and shared by both jobs and by every CatalogueTask, including
        /// the log insert that runs after a task's await.
        /// </summary>
        private readonly DBFacade dbFacade;
        private readonly ICatalogueDeliveryService catalogueDeliveryService;

        /// <summary>
        /// Uses a CatalogueDeliveryService built from app settings; that constructor throws on a
        /// blank folder setting, so this overload fails at once when a setting is missing.
        /// </summary>
        public CatalogueBroker()
            : this(new CatalogueDeliveryService())
        {
        }

        /// <summary>
        /// Lets a caller supply another delivery service; a null one is rejected here rather than
        /// failing later inside a task.
        /// </summary>
        public CatalogueBroker(ICatalogueDeliveryService catalogueDeliveryService)
        {
            this.catalogueDeliveryService = catalogueDeliveryService ?? throw new ArgumentNullException(nameof(catalogueDeliveryService));
            dbFacade = new DBFacade(false);
        }
        
        
        public void CreateInventoryCatalogue()
        {
            var sql = @"SELECT [customerNum],[clientState] FROM [CCTools].[dbo].[EDICustomers]";
            var dt = dbFacade.GetDataTable(sql, null);

            // Reads all customers with no filter. An exception from generation or from the insert
            // stops the loop, so later customers are not processed and the failing customer gets
            // no log row.
            foreach (DataRow dr in dt.Rows)
            {
                
                var customerNumber = dr["customerNum"].ToString();
                var clientState = dr["clientState"].ToString();

                PricatInventoryMapper catalogue = new PricatInventoryMapper("1");

                // Runs synchronously, so customers are handled one after another and the log row
                // below is written only after generation returns.
                catalogue.GeneratePricatCatalogue(clientState, customerNumber);

                // Log the entry in 'UpdateLog' -table.
                dbFacade.ExecuteNonQuery($"INSERT INTO  [CCTools].[dbo].[EDIUpdateLog] ([CustomerNum],[Clientstate]) VALUES ('{customerNumber?.Replace("'", "''")}','{clientState?.Replace("'", "''")}')", null, true);

            }
        }

        public void SendPriCatalogues()
        {
            
            // Keeps, for each CustomerNumber, only the newest row by LogTimestamp among auto-send,
            // non-test rows whose format is not PunchoutWebAssortment; ISNULL lets rows with a
            // null format through. The partition ignores ClientState, so a customer number logged
            // under two client states yields just one row.
            var sql = @"WITH LatestPerCustomer AS (
                                                        SELECT
                                                            *,
                                                            ROW_NUMBER() OVER (
                                                                PARTITION BY CustomerNumber
                                                                ORDER BY LogTimestamp DESC
                                                            ) AS rn
                                                        FROM DatahubMaster.masterdb.BcCatalogGeneratorLog
                                                        WHERE AutoSendToMail = 1
                                                          AND TestMode = 0
                                                          AND ISNULL(CatalogFormat, N'') <> N'PunchoutWebAssortment'
                                                    )
                                                    SELECT
                                                        *
                                                    FROM LatestPerCustomer
                                                    WHERE rn = 1";
            var dt = dbFacade.GetDataTable(sql, null);
            
            // Builds a lookup of the latest send per customer number and client state pair, keyed
            // as number_clientstate. The insert at the end of CatalogueTask is what fills this
            // table for later runs.
            sql = @"SELECT CustomerNumber, ClientState, MAX(LastSentMail) as LastSentMail FROM DatahubMaster.masterdb.PriCatAutoLog GROUP BY CustomerNumber, ClientState";
            var lastsentMailDict = dbFacade.GetDataTable(sql, null)
                .AsEnumerable()
                .ToDictionary(r => r.Field<string>("CustomerNumber") + "_" + r.Field<string>("ClientState"), r => r.Field<DateTime>("LastSentMail"));

            // Collect per-customer tasks. Delivery errors are logged per task (see CatalogueTask).
            var cataloguejob = new List<Task>();

            foreach (DataRow dr in dt.AsEnumerable())
            {
                var customerNumber = dr.Field<string>("CustomerNumber");
                var clientState = dr.Field<string>("ClientState");

                // A missing key leaves lastSentMail at DateTime.MinValue, whose date never equals
                // today, so customers that were never mailed go on.
                lastsentMailDict.TryGetValue(customerNumber + "_" + clientState, out var lastSentMail);

                if (lastSentMail.Date == DateTime.Now.Date)
                {
                    Log.Logger.Information("Skipping customer {CustomerNumber} as the last sent mail is today ({LastSentMail})", customerNumber, lastSentMail);
                    continue;
                }               

                // An AutoSendTiming that does not parse falls back to None, and the check below
                // skips the row with a warning.
                var autoGenTiming = Enum.TryParse<PriCatAutoGenTiming>(
                    dr.Field<string>("AutoSendTiming"), out var timing)
                    ? (int)timing
                    : (int)PriCatAutoGenTiming.None;

                //timing = none should not exist here, so we log a warning and skip the customer
                if ((PriCatAutoGenTiming)autoGenTiming == PriCatAutoGenTiming.None)
                {
                    var timestamp = dr.Field<DateTime>("LogTimestamp");
                    var autoSend = dr.Field<bool>("AutoSendToMail");
                    Log.Logger.Warning("Current row catalogue has a timing that is not valid for CustomerNumber {CustomerNumber} generated at {Timestamp} saying that AutoSend is {AutoSend} and this should never happen", customerNumber, timestamp, autoSend);
                    continue;
                }
                
                // Schedule gates: Monthly runs only on the month's first weekday, Weekly only on
                // Mondays, HalfYearly only on the first weekday of January or July, and Yearly
                // only on the first weekday of January. Any other parsed timing passes every day.
                // Example: if the 1st is a Saturday, FirstWeekdayOfMonth gives the 3rd, so Monthly
                // customers go out on that Monday.
                var today = DateTime.Now.Date;
                var firstWeekdayOfMonth = FirstWeekdayOfMonth(today.Year, today.Month);
                if (timing == PriCatAutoGenTiming.Monthly && today != firstWeekdayOfMonth)
                {
                    continue;
                }

                if (timing == PriCatAutoGenTiming.Weekly && today.DayOfWeek != DayOfWeek.Monday)
                {
                    continue;
                }

                if (timing == PriCatAutoGenTiming.HalfYearly)
                {
                    if ((today.Month != 1 && today.Month != 7) || today != firstWeekdayOfMonth)
                    {
                        continue;
                    }
                }

                if (timing == PriCatAutoGenTiming.Yearly && (today.Month != 1 || today != firstWeekdayOfMonth))
                {
                    continue;
                }

                // Row values go into a Customer, used for mapping and logging, and into a
                // GeneralCatalogue; PriceListCode fills both the customer's price group and the
                // catalogue's price list.
                var cat = new GeneralCatalogue();
                var customer = new Customer();
                customer.Name = dr.Field<string>("ReceiverName");
                customer.Number = customerNumber;
                customer.ClientState = dr.Field<string>("ClientState");
                customer.CalculatedPriceGroup = dr.Field<string>("PriceListCode");

                // SenderFormat, and CatalogFormat below, must each parse to their enum; otherwise
                // the customer is skipped with a warning and gets no task.
                if (Enum.TryParse<PriCatSenderFormat>(dr.Field<string>("SenderFormat"), out var senderFormat))
                {
                    cat.SenderFormat = senderFormat;
                }
                else
                {
                    Log.Logger.Warning("Invalid SenderFormat {SenderFormat} for CustomerNumber {CustomerNumber}", dr.Field<string>("SenderFormat"), customerNumber);
                    continue;
                }
                
                if (Enum.TryParse<PriCatCatalogFormat>(dr.Field<string>("CatalogFormat"), out var catalogFormat))
                {
                    cat.CatalogFormat = catalogFormat;
                }
                else
                {
                    Log.Logger.Warning("Invalid CatalogueFormat {CatalogueFormat} for CustomerNumber {CustomerNumber}", dr.Field<string>("CatalogFormat"), customerNumber);
                    continue;
                }

                cat.DocID = dr.Field<string>("DocID");
                cat.TestMode = dr.Field<bool>("TestMode");
                cat.AutoGen = dr.Field<bool>("AutoSendToMail");
                cat.AutoGenTiming = (PriCatAutoGenTiming)autoGenTiming;
                cat.PriceListCode = dr.Field<string>("PriceListCode");
                cat.ReceiverGLN = dr.Field<string>("ReceiverGLN");
                cat.ReceiverName =  dr.Field<string>("ReceiverName");
                cat.ReceiverVAT = dr.Field<string>("ReceiverVAT");
                cat.CatalogueName = dr.Field<string>("CatalogueName");

                // CatalogueTask runs synchronously up to its first await, so PricatMapper
                // generation happens here inside the loop, one customer at a time; only the
                // delivery copies can overlap.
                cataloguejob.Add(CatalogueTask(cat, customer));                
            }

            // Blocks until every task has finished. Delivery failures are caught inside each task,
            // but an exception from generation is stored in its task and rethrown here, so the
            // summary line below is then not logged.
            Task.WhenAll(cataloguejob).GetAwaiter().GetResult();
            Log.Logger.Information("All catalogue tasks completed.");
            
        }

        /// <summary>
        /// Generates and delivers one customer's catalogue. Item1 of the mapper result marks
        /// success; Item2 is then the archive file name passed to the delivery service, and
        /// otherwise the error text that is logged.
        /// </summary>
        private async Task CatalogueTask(GeneralCatalogue catalogue, Customer customer)
        {
            Log.Logger.Information("Processing catalogue for CustomerNumber {CustomerNumber}", customer.Number);
            var mapper = new PricatMapper(catalogue.DocID, customer.ClientState, catalogue.TestMode, customer.Number, customer.CalculatedPriceGroup, catalogue);

            var result = mapper.GeneratePricatCatalogue();
            if (result.Item1)
            {
                try
                {
                    // A client state missing from StaticVariables.Clientstates throws
                    // KeyNotFoundException here, and the catch below logs it as a delivery
                    // failure. The short name selects the archive subfolder.
                    var clientstateShortName = StaticVariables.Clientstates[customer.ClientState].ShortName;
                // TestMode is false for every row here because the query keeps only TestMode = 0,
                // so the service's rejection of test catalogues is not reached from this path.
                await catalogueDeliveryService.SendToNShiftAsync(CatalogueArchive.Catalogue, clientstateShortName, catalogue.TestMode, result.Item2);
                    Log.Logger.Information("Catalogue delivery to nShift succeeded for Customer {CustomerNumber}: FileName = {FileName}", customer.Number, result.Item2);

                    // log the sent catalogue to the pricat autolog
                    dbFacade.ExecuteScalar($"INSERT INTO DatahubMaster.masterdb.PriCatAutoLog (CustomerNumber, ClientState, LastSentMail) VALUES ('{customer.Number?.Replace("'", "''")}', '{customer.ClientState?.Replace("'", "''")}', GETDATE()) ", null, true);

                }
                catch (Exception ex)
                {
                    // Lookup, copy and log-insert failures all end here. When the copy fails, no
                    // PriCatAutoLog row is written, so the next run that finds the customer due
                    // tries again.
                    Log.Logger.Error(ex, "Catalogue delivery to nShift failed for Customer {CustomerNumber}: FileName = {FileName}", customer.Number, result.Item2);
                    
                }
            }
            else
            {
                Log.Logger.Error("Catalogue generation failed for Customer {CustomerNumber}: ErrorMessage = {Error}", customer.Number, result.Item2);
            }
        }

        /// <summary>
        /// Starts at the 1st and steps forward past Saturday and Sunday, so the result is the 1st,
        /// 2nd or 3rd; public holidays are not considered.
        /// </summary>
        internal static DateTime FirstWeekdayOfMonth(int year, int month)
        {
            var date = new DateTime(year, month, 1);
            while (date.DayOfWeek == DayOfWeek.Saturday ||
                   date.DayOfWeek == DayOfWeek.Sunday)
            {
                date = date.AddDays(1);
            }
            return date;
        }
    }

    /// <summary>
    /// Carries the customer fields that SendPriCatalogues reads from one log row and passes to
    /// CatalogueTask.
    /// </summary>
    internal class Customer
    {
        public string Number { get; set; }
        public string ClientState { get; set; }
        public string CalculatedPriceGroup { get; set; }
        public string Name { get; internal set; }
    }
}
