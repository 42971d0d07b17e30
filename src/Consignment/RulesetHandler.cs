/*
 * Applies stored, client-specific rulesets to a WMS CSV record, using the matching BC warehouse
 * shipment as a second data source. The constructor loads the active rulesets for one client state
 * in sequence order and caches reflection metadata. Each processing call then looks up the
 * shipment from the order number and walks the rulesets in order. For each ruleset it checks all
 * conditions against properties read by name and, when they all hold, writes each action's result
 * into a CSV property by name. The record being processed is kept in WorkingDocument so the named
 * rule functions can read and change its other fields, and several of those functions query SQL
 * tables while they run.
 */
using Azure;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Consignment.Models;
using ValsaTor.Consignment.Models.LabelBroker;
using ValsaTor.Consignment.Models.LabelBroker.Enums;
using ValsaTor.Helpers;
using Marten;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ValsaTor.Consignment
{
    public class RulesetHandler
    {
        private IDocumentSession Session { get; set; }
        /// <summary>
        /// This is the client state whose rulesets were loaded; a null value makes every processing
        /// call return false.
        /// </summary>
        private string Clientstate { get; set; }
        /// <summary>
        /// The rulesets are loaded once in the constructor, so rulesets changed in the store later
        /// are not seen by this instance.
        /// </summary>
        private List<ConsignmentRuleset> Rulesets { get; set; }
        /// <summary>
        /// Cached public properties of CsvData, looked up by name for WMS conditions, action
        /// targets and the inputs of Action-type actions.
        /// </summary>
        private List<PropertyInfo> csvDataProperties { get; set; }
        /// <summary>
        /// Cached public properties of the BC shipment, looked up by name for BC conditions and
        /// Remap actions.
        /// </summary>
        private List<PropertyInfo> warehouseShipmentProperties { get; set; }
        /// <summary>
        /// Named rule functions, selected by an action's ActionValue when its type is Action. Each
        /// receives the current string value of the action's SourceField and returns the value
        /// written back to that field.
        /// </summary>
        private Dictionary<string, Func<string, string>> ComplicatedActions { get; set; }

        private BCWarehouseShipmentHelper WarehouseShipmentHelper { get; set; }

        /// <summary>
        /// The record being processed. It is set at the start of each call and is read and changed
        /// directly by the rule functions, so one instance must handle one record at a time.
        /// </summary>
        private CsvData WorkingDocument { get; set; }

        public RulesetHandler(string clientstate, IDocumentSession session)
        {
            Session = session;
            Clientstate = clientstate;
            // Blocks on the async query. Only active rulesets of this client state are kept, and
            // they are sorted by SequenceNumber, which fixes the order they run in.
            Rulesets = Session.Query<ConsignmentRuleset>().Where(x => x.ClientState == Clientstate && x.Active == true).OrderBy(x => x.SequenceNumber).ToListAsync().GetAwaiter().GetResult().ToList();
            csvDataProperties = typeof(CsvData).GetProperties().ToList();
            warehouseShipmentProperties = typeof(BCWarehouseShipment).GetProperties().ToList();
            // Keys must match ActionValue exactly, case included; Add throws on a duplicate key.
            ComplicatedActions = new Dictionary<string, Func<string, string>>();
            ComplicatedActions.Add("RemoveTrailingCommas", RemoveTrailingCommaAction);
            ComplicatedActions.Add("CalculateDeliverySortingCode", CalculateDeliverySortingCode);
            ComplicatedActions.Add("GetPostNordBookingNumber", GetPostNordBookingNumber);
            ComplicatedActions.Add("CutName1PastMaxLength", CutName1PastMaxLength);
            WarehouseShipmentHelper = new BCWarehouseShipmentHelper();
        }

        /// <summary>
        /// Returns true when ruleset processing ran to the end, and false otherwise. In both cases
        /// the output is the same object as the input, because actions set properties on it in
        /// place.
        /// </summary>
        public bool TryProcessCsvData(CsvData csvData, out CsvData replacedCsvData)
        {
            replacedCsvData = csvData;

            if (TryProcessRulesets(csvData, out var returnedCsv))
            {
                replacedCsvData = returnedCsv;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns the ClientState of the first OrderTracker row for the order number, or null when
        /// no row matches. The number is passed as a SQL parameter.
        /// </summary>
        private string GetClientStateFromOrdernumber(string ordernumber)
        {
            DBFacade _dbFacade = new DBFacade();

            string OrderTrackerQuery = @"SELECT TOP(1) [ClientState] FROM [ValsaTor].[orderBroker].[OrderTracker] WHERE Ordernumber = @ordernumber";

            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                new SqlParameter("@ordernumber", ordernumber)
            };

            DataTable orderTrackerData = _dbFacade.GetDataTable(OrderTrackerQuery, parameters);
            if (orderTrackerData.Rows.Count > 0)
            {
                return orderTrackerData.Rows[0].Field<string>("ClientState");
            }
            return null;
        }

        private bool TryProcessRulesets(CsvData csvData, out CsvData replacedCsvData)
        {
            // Set before anything else so that the rule functions invoked from actions work on
            // this record.
            WorkingDocument = csvData;
            replacedCsvData = csvData;

            try
            {
                // The base order number is the text before the first hyphen, e.g. "12345-2" gives
                // "12345". A null OrderNumber throws here, and the exception is caught below as a
                // false result.
                string ordernumber = csvData.OrderNumber.Split('-')[0];

                if (Clientstate == null)
                {
                    return false;
                }
                // Without a warehouse shipment for the order, no BC condition or Remap action
                // could be evaluated, so processing stops with false.
                BCWarehouseShipment warehouseShipment = WarehouseShipmentHelper.GetWhsDocument(ordernumber);
                if (warehouseShipment == null)
                {
                    return false;
                }

                Log.Information("Processing rulesets.");
                Logging.GetInstance().LogInformation("===========================================================");

                Stopwatch watch = new Stopwatch();
                watch.Start();
                // Rulesets run in sequence order against the same record, so a later ruleset's
                // conditions see values written by earlier ones.
                foreach (ConsignmentRuleset ruleset in Rulesets)
                {
                    replacedCsvData = ProcessRuleset(ruleset, csvDataProperties, warehouseShipment, warehouseShipmentProperties);
                    // This is checked whether or not the ruleset's conditions held, so a
                    // StopWhenRun ruleset ends processing even when its actions were skipped.
                    if (ruleset.StopWhenRun)
                    {
                        Logging.GetInstance().LogInformation("StopWhenRun was marked, stopping ruleset processing.");
                        Logging.GetInstance().LogInformation("===========================================================");
                        break;
                    }
                }
                watch.Stop();

                Log.Information($"Processing completed. This was the time: {watch.Elapsed}");
                // WorkingDocument is the input object with all applied actions, so this is the
                // same reference as csvData.
                replacedCsvData = WorkingDocument;
                return true;
            }
            catch (Exception ex)
            {
                // Any failure aborts the remaining rulesets and returns false: a missing property
                // name, an unparsable number or an empty query result, for example. Properties
                // already set by earlier actions stay changed on the record.
                Logging.GetInstance().LogInformation("Unknown error occured. " + ex.Message);
                replacedCsvData = csvData;
                return false;
            }
        }

        /// <summary>
        /// Conditions are combined with AND, and the first one that fails returns the record
        /// untouched by this ruleset. Conditions and actions run in the order their lists hold
        /// them; SequenceNumber is only logged here.
        /// </summary>
        private CsvData ProcessRuleset(ConsignmentRuleset ruleset, List<PropertyInfo> csvDataProperties, BCWarehouseShipment warehouseShipment, List<PropertyInfo> warehouseShipmentProperties)
        {
            Logging.GetInstance().LogInformation("Processing " + ruleset.Name + ", ClientState: " + ruleset.ClientState);

            CsvData returnedCsvData = WorkingDocument;
            foreach (ConsignmentRulesetCondition condition in ruleset.Conditions)
            {
                Logging.GetInstance().LogInformation("-----------------------------------------------------------");
                Logging.GetInstance().LogInformation($"Processing Condition, sequence number {condition.SequenceNumber}");
                Logging.GetInstance().LogInformation($"Condition Source: {condition.Source}, {condition.SourceField}.");
                Logging.GetInstance().LogInformation($"Condition Comparator: {condition.Comparator}");

                // A source other than BC or WMS matches no case, so such a condition does not
                // block the ruleset.
                switch (condition.Source)
                {
                    case ConsignmentRulesetConditionSource.BC:
                        // First throws when SourceField names no shipment property, and that
                        // exception ends all processing.
                        if (!ProcessCondition(condition, warehouseShipmentProperties.First(x => x.Name == condition.SourceField).GetValue(warehouseShipment)))
                        {
                            Logging.GetInstance().LogInformation("Condition invalid, skipping ruleset.");
                            Logging.GetInstance().LogInformation("-----------------------------------------------------------");
                            return WorkingDocument;
                        }
                        Logging.GetInstance().LogInformation("Condition ok, continuing.");
                        break;
                    case ConsignmentRulesetConditionSource.WMS:
                        if (!ProcessCondition(condition, csvDataProperties.First(x => x.Name == condition.SourceField).GetValue(WorkingDocument)))
                        {
                            Logging.GetInstance().LogInformation("Condition invalid, skipping ruleset.");
                            Logging.GetInstance().LogInformation("-----------------------------------------------------------");
                            return WorkingDocument;
                        }
                        Logging.GetInstance().LogInformation("Condition ok, continuing.");
                        break;
                }
            }

            Logging.GetInstance().LogInformation("Conditions ok, processing actions.");
            Logging.GetInstance().LogInformation("===========================================================");

            foreach (ConsignmentRulesetAction action in ruleset.Actions)
            {
                // Each result is written into the CSV property named by the action's SourceField,
                // so later actions in the same ruleset read the updated value. The result is a
                // string or null, so the target property must accept that.
                csvDataProperties.First(x => x.Name == action.SourceField).SetValue(returnedCsvData, ProcessAction(action, warehouseShipment, WorkingDocument));
            }

            return returnedCsvData;
        }

        /// <summary>
        /// Evaluates one comparator against the string form of the field value. A null field value
        /// throws NullReferenceException, which reaches the caller, and text comparisons are
        /// case-sensitive.
        /// </summary>
        private bool ProcessCondition(ConsignmentRulesetCondition condition, object sourceFieldValue)
        {
            try
            {
                switch (condition.Comparator)
                {
                    case ConsignmentRulesetConditionComparator.Equals:
                        return sourceFieldValue.ToString() == condition.ComparatorValue;
                    case ConsignmentRulesetConditionComparator.NotEquals:
                        return sourceFieldValue.ToString() != condition.ComparatorValue;
                    // Both sides are parsed as decimals with the invariant culture, so "12.5"
                    // LargerThan "10" is true; a non-numeric value on either side throws.
                    case ConsignmentRulesetConditionComparator.LargerThan:
                        return decimal.Parse(sourceFieldValue.ToString(), CultureInfo.InvariantCulture) > decimal.Parse(condition.ComparatorValue, CultureInfo.InvariantCulture);
                    case ConsignmentRulesetConditionComparator.LargerEquals:
                        return decimal.Parse(sourceFieldValue.ToString(), CultureInfo.InvariantCulture) >= decimal.Parse(condition.ComparatorValue, CultureInfo.InvariantCulture);
                    case ConsignmentRulesetConditionComparator.LessThan:
                        return decimal.Parse(sourceFieldValue.ToString(), CultureInfo.InvariantCulture) < decimal.Parse(condition.ComparatorValue, CultureInfo.InvariantCulture);
                    case ConsignmentRulesetConditionComparator.LessEquals:
                        return decimal.Parse(sourceFieldValue.ToString(), CultureInfo.InvariantCulture) <= decimal.Parse(condition.ComparatorValue, CultureInfo.InvariantCulture);
                    case ConsignmentRulesetConditionComparator.Contains:
                        return sourceFieldValue.ToString().Contains(condition.ComparatorValue);
                    case ConsignmentRulesetConditionComparator.DoesNotContain:
                        return !sourceFieldValue.ToString().Contains(condition.ComparatorValue);
                    // StartsWith with a string argument compares using the current culture, while
                    // Contains compares ordinally.
                    case ConsignmentRulesetConditionComparator.StartsWith:
                        return sourceFieldValue.ToString().StartsWith(condition.ComparatorValue);
                    case ConsignmentRulesetConditionComparator.DoesNotStartWith:
                        return !sourceFieldValue.ToString().StartsWith(condition.ComparatorValue);
                    // An unknown comparator counts as failed, which skips the ruleset.
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Computes the string an action produces; the caller stores it in the property named by
        /// the action's SourceField.
        /// </summary>
        private string ProcessAction(ConsignmentRulesetAction action, BCWarehouseShipment warehouseShipment, CsvData data)
        {
            Logging.GetInstance().LogInformation("-----------------------------------------------------------");
            Logging.GetInstance().LogInformation($"Processing Action, sequence number {action.SequenceNumber}");
            Logging.GetInstance().LogInformation("Action Source: " + action.SourceField);
            Logging.GetInstance().LogInformation($"Action Type: {action.ActionType}");

            switch (action.ActionType)
            {
                case ConsignmentRulesetActionType.Remap:
                    
                    // Copies the shipment property named by ActionValue; an unknown name or a null
                    // value throws.
                    return warehouseShipmentProperties.First(x => x.Name == action.ActionValue).GetValue(warehouseShipment).ToString();
                

                case ConsignmentRulesetActionType.Set:
                    return action.ActionValue;

                case ConsignmentRulesetActionType.Action:
                    // An unregistered ActionValue throws KeyNotFoundException. The function
                    // receives the current value of the same CSV field it will overwrite, and a
                    // null field throws before the call.
                    return ComplicatedActions[action.ActionValue.ToString()].Invoke(
                        csvDataProperties.First(x => x.Name == action.SourceField).GetValue(data).ToString()
                    );

                default:
                    // An unknown action type yields null, which clears the target property.
                    return null;
            }
        }

        #region Rule functions

        /// <summary>
        /// Trims whitespace, then strips trailing commas, e.g. " Main St 4,, " becomes "Main St 4".
        /// A space between commas stops the strip, so "A, ," becomes "A, ".
        /// </summary>
        private string RemoveTrailingCommaAction(string propertyValue)
        {
            return propertyValue.Trim().TrimEnd(',');
        }

        /// <summary>
        /// Ignores its argument and derives a zone code from the working record's country, postal
        /// code and carrier. Countries not listed keep "1".
        /// </summary>
        private string CalculateDeliverySortingCode(string propertyValue)
        {
            string sortingCode = "1";

            string[] ZONE_2_EU_ISO_CODES = { "AT", "BG", "CZ", "DE", "ES", "GR", "HR", "IE", "IT", "LU", "RO", "SE", "SI", "SK" };
            string[] ZONE_4_EU_ISO_CODES = { "BE", "EE", "FI", "FR", "LT", "LV", "NL", "PL", "PT" };
            switch (WorkingDocument.CountryCode)
            {
                case "DK":
                    // Danish postal codes below 4999 get "3", e.g. "2100" gives "3" while "8000"
                    // keeps "1". A non-numeric postal code throws.
                    if (Convert.ToInt32(WorkingDocument.PostalCode) < 4999)
                    {
                        sortingCode = "3";
                        break;
                    }
                    break;
                case "GB":
                    if (WorkingDocument.PostalCode.StartsWith("BT"))
                    {
                        sortingCode = "2";
                    }
                    else
                    {
                        sortingCode = "GB";
                    }
                    break;
                case "NO":
                    sortingCode = "NO";
                    break;
                case "GG":
                    sortingCode = "X";
                    break;
                case "JE":
                    sortingCode = "X";
                    break;
                case "CH":
                    sortingCode = "CH";
                    break;
                default:
                    if (ZONE_2_EU_ISO_CODES.Contains(WorkingDocument.CountryCode))
                    {
                        sortingCode = "2";
                    }
                    // The two zone lists share no code, so at most one of them applies. In zone 4,
                    // carrier codes starting with "Bring" or "LA_FI" give "FI"; any other carrier
                    // gives "4".
                    if (ZONE_4_EU_ISO_CODES.Contains(WorkingDocument.CountryCode))
                    {
                        if (WorkingDocument.CarrierCode.StartsWith("Bring")
                            || WorkingDocument.CarrierCode.StartsWith("LA_FI"))
                        {
                            sortingCode = "FI";
                        }
                        else
                        {
                            sortingCode = "4";
                        }
                    }
                    break;
            }

            // Stores the sorter code looked up for the zone, while the zone code itself is
            // returned. The caller then writes it into the action's SourceField, which replaces
            // the sorter code if that field is SortingCode.
            WorkingDocument.SortingCode = GetSorterSortingCode(sortingCode);
            return sortingCode;
        }

        /// <summary>
        /// Ignores its argument, and outside GB and NO it returns an empty string without querying.
        /// Otherwise it uses company code "LA" for order numbers starting with "L" and "CC" for all
        /// others. It then reads an open booking for that country and company, stores it on the
        /// working record and returns it.
        /// </summary>
        private string GetPostNordBookingNumber(string propetyValue)
        {
            if (WorkingDocument.CountryCode != "GB" && WorkingDocument.CountryCode != "NO")
            {
                return "";
            }

            string companyCode = "CC";
            if (WorkingDocument.OrderNumber.StartsWith("L"))
            {
                companyCode = "LA";
            }

            string bookingNumberQuery = @"SELECT TOP (1) [CompositeBookingNumber]
                           FROM [ValsaTor].[shippingbroker].[Bookings]
                           WHERE [BookingClosed] = 0
                           AND [DeliveryCountry] = @countryCode
                           AND [CompanyCode] = @companyCode";

            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                new SqlParameter("@countryCode", WorkingDocument.CountryCode),
                new SqlParameter("@companyCode", companyCode)
            };

            // Rows[0] throws when no open booking exists, which ends all ruleset processing with
            // false.
            DataRow row = LanriNia.Helpers.SqlHelper.GetDataTableMsSql(bookingNumberQuery, LanriNia.Helpers.ConnectionManager.GetDatahubConnection(), parameters).Rows[0];
            string returnValue = row.Field<string>("CompositeBookingNumber");

            WorkingDocument.PostNordBookingNumber = returnValue;
            return returnValue;
        }

        /// <summary>
        /// Finds the sorter control code for the record's carrier and zone. Among rows whose weight
        /// threshold exceeds the parsed weight, the lowest threshold wins: with thresholds 5 and
        /// 20, a weight of "3.2" selects the row with 5. AND binds before OR, so when no such row
        /// exists the IsDefault row is used; with neither, Rows[0] throws.
        /// </summary>
        private string GetSorterSortingCode(string calculatedSortingCode)
        {
            DBFacade dBFacade = new DBFacade();

            string query = @"SELECT TOP (1) [SorterControlCode] FROM [AlleVik].[dbo].[SorterSortingCodeFilters]
                          WHERE ([DeliveryType] = @deliveryType AND [CalculatedSortingCode] = @calculatedSortingCode AND @weight < [WeightThreshold]) 
                          OR IsDefault = 1 AND NOT EXISTS (SELECT [ID] FROM [AlleVik].[dbo].[SorterSortingCodeFilters] WHERE [DeliveryType] = @deliveryType AND [CalculatedSortingCode] = @calculatedSortingCode AND @weight < [WeightThreshold])
                          ORDER BY [WeightThreshold] ASC";

            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                new SqlParameter("@deliveryType", WorkingDocument.CarrierCode),
                new SqlParameter("@calculatedSortingCode", calculatedSortingCode),
                new SqlParameter("@weight", decimal.Parse(WorkingDocument.Weight, CultureInfo.InvariantCulture)),
            };

            return dBFacade.GetDataTable(query, parameters).Rows[0]["SorterControlCode"].ToString();
        }

        /// <summary>
        /// Splits a value longer than 40 characters at the last space at or before index 40, or
        /// cuts it at index 40 when there is no such space. Both halves are trimmed into Name1 and
        /// Name2 of the working record, and Name1 is returned for the caller to write. For example,
        /// a 50-character name whose last such space is at index 35 gives a 35-character Name1 and
        /// the 14 characters after that space as Name2. Shorter values are returned unchanged and
        /// leave Name2 alone.
        /// </summary>
        private string CutName1PastMaxLength(string propertyValue)
        {
            int MAX_VALUE_ADRESSE1 = 40;

            string fullString = propertyValue;
            if (fullString.Length > MAX_VALUE_ADRESSE1)
            {
                int lastWhiteSpaceIndex = (fullString.LastIndexOf(' ', MAX_VALUE_ADRESSE1));
                if (lastWhiteSpaceIndex == -1)
                {
                    lastWhiteSpaceIndex = MAX_VALUE_ADRESSE1;
                }

                string Name1 = fullString.Substring(0, lastWhiteSpaceIndex).Trim();
                string Name2 = fullString.Substring(lastWhiteSpaceIndex).Trim();

                WorkingDocument.Name1 = Name1;
                WorkingDocument.Name2 = Name2;

                return Name1;
            }
            else
            {
                return propertyValue;
            }


        }

        #endregion
    }
}
