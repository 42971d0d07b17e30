/*
 * Picks campaign items to add to a warehouse shipment. It reads active rules for running campaigns
 * from the CCTools boxmarketing tables and checks each rule against the shipment, the customer,
 * stock and Autostore placement. Rules that pass come back as BoxMarketingItem objects, and each
 * rejected rule gets one row with its reason in CampaignRuleDebug through LogToCampaignDebug.
 * AddToLog writes usage rows to CampaignRuleLoguse, and HasBeenAddedOnce reads them back, so the
 * one-per-customer check only sees items that callers have already logged. The class keeps no
 * state besides constants; every query goes through the Datahub connection except the Autostore
 * lookup, which uses the Apport connection.
 */
using ValsaTor.BC.Models;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Wms.Models.MW;
using CCUtilities.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static ValsaTor.Common.StaticVariables;

namespace ValsaTor.Wms;

public static class BoxmarketingHandler
{
    /// <summary>
    /// Codes inside the semicolon-separated Selection of a CustomerSegment/B2C rule. Codes 0, 1 and
    /// 2 must equal a whole segment, while 3 starts an order-value segment of the form "3-100-EUR".
    /// </summary>
    private const string B2cRuleClubCcMember = "0";
    private const string B2cRuleNewsletterSubscriber = "1";
    private const string B2cRuleFreeShipping = "2";
    private const string B2cRuleOrderValue = "3";

    /// <summary>
    /// Returns every distinct item number in CampaignRule, ignoring the rule and campaign Active
    /// flags and the campaign dates. The lowercase "itemnumber" still finds the Itemnumber column
    /// because DataRow column lookup falls back to a case-insensitive match.
    /// </summary>
    public static List<string> GetListOfBoxmarketingItems()
    {
        string query = @"SELECT DISTINCT [Itemnumber]
                FROM [CCTools].[boxmarketing].[CampaignRule]";

        return SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection())
            .Rows.Cast<DataRow>().Select(r => r["itemnumber"].ToString()).ToList();
    }

    /// <summary>
    /// Evaluates only rules whose SelectionType is 'OrderType' and returns one item per passing
    /// rule, with Qty taken from the rule's Quantity column. The checks run in this order: delivery
    /// type, Autostore, stock, once per customer. The first failing check logs and skips the rule.
    /// Unlike the customer overload, this one does not remove duplicate item numbers and does not
    /// set ClientState on the items.
    /// </summary>
    public static List<BoxMarketingItem> GetBoxmarketingItems(BCWarehouseShipment indoc, List<string> itemnumbers)
    {
        var boxMarketingItemList = new List<BoxMarketingItem>();

        // A campaign counts as running when StartDate is strictly before now and EndDate is after
        // now; the COALESCE turns a NULL EndDate into a far-future date, so such campaigns never
        // expire. Rows come back in ascending rule id.
        var campaignRules = SqlHelper.GetDataTableMsSql(
            @"SELECT cr.*
                    FROM CCTools.boxmarketing.Campaign c
                    JOIN CCTools.boxmarketing.CampaignRule cr ON c.id = cr.Campaign_ID
                    WHERE cr.Active = 1
                    AND c.Active = 1
                    AND cr.SelectionType = 'OrderType'
                    AND c.StartDate < GETDATE()
                    AND COALESCE(c.EndDate, CAST('9999-01-01' AS DATETIME)) > GETDATE()
                    ORDER BY cr.id ASC",
            ConnectionManager.GetDatahubConnection());
        foreach (DataRow campaignRule in campaignRules.Rows)
        {
            var debugMessage = "";
            int campaignId = campaignRule.Field<int>("Campaign_ID");
            int ruleId = campaignRule.Field<int>("ID");
            string? clientState = Convert.ToString(campaignRule["ClientState"]);
            string? itemnumber = Convert.ToString(campaignRule["Itemnumber"]);
            string? itemTxt = Convert.ToString(campaignRule["Itemtext"]);
            string? selection = Convert.ToString(campaignRule["Selection"]);
            string? selectionType = Convert.ToString(campaignRule["SelectionType"]);
            double quantity = Convert.ToDouble(campaignRule["Quantity"]);
            bool minimumOneAutostoreItem = Convert.ToBoolean(campaignRule["MinimumOneAutostoreItem"]);
            bool onlyAddItemIfInStock = Convert.ToBoolean(campaignRule["OnlyAddItemIfInStock"]);
            bool oneItemPerCustomerNumber = Convert.ToBoolean(campaignRule["OneItemPerCustomernumber"]);
            var ordernumber = indoc.orderNo;
            var customernumber = indoc.customer;

            // The rule's Selection must equal the shipment's deliveryType, ignoring case; any
            // other value rejects the rule.
            if (!selection.Equals(indoc.deliveryType, StringComparison.OrdinalIgnoreCase))
            {
                debugMessage += $" Order did not match delivery type. Order: {indoc.deliveryType} Rule: {selection}";
                LogToCampaignDebug(
                    campaignId,
                    ruleId,
                    selectionType,
                    selection,
                    clientState,
                    customernumber,
                    ordernumber,
                    itemnumber,
                    debugMessage);
                continue;
            }
            // The Autostore check depends only on the shipment's item list, not on the rule, yet
            // it is queried again for every rule that sets the flag.
            if (minimumOneAutostoreItem)
            {
                if (!IsAutostoreItem(itemnumbers))
                {
                    debugMessage += " No AS items on order, ";
                    LogToCampaignDebug(
                        campaignId,
                        ruleId,
                        selectionType,
                        selection,
                        clientState,
                        customernumber,
                        ordernumber,
                        itemnumber,
                        debugMessage);
                    continue;
                }
                debugMessage += " AS items present. ";
            }

            // The stock check uses the rule's own item number, not the items already on the order.
            if (onlyAddItemIfInStock)
            {
                if (!IsInApportStock(itemnumber))
                {
                    debugMessage += $" {itemnumber} not in stock.";
                    LogToCampaignDebug(
                        campaignId,
                        ruleId,
                        selectionType,
                        selection,
                        clientState,
                        customernumber,
                        ordernumber,
                        itemnumber,
                        debugMessage);
                    continue;
                }
                debugMessage += " " + itemnumber + " is in stock. ";
            }

            // Only rows written earlier by AddToLog for this campaign, rule, customer and item
            // count as "added once".
            if (oneItemPerCustomerNumber)
            {
                if (HasBeenAddedOnce(itemnumber, customernumber, campaignId, ruleId))
                {
                    debugMessage += $" Customer {customernumber} has received {itemnumber} on this campaign already.";
                    LogToCampaignDebug(
                        campaignId,
                        ruleId,
                        selectionType,
                        selection,
                        clientState,
                        customernumber,
                        ordernumber,
                        itemnumber,
                        debugMessage);
                    continue;
                }
            }

            // Nothing is logged for a rule that passes, so CampaignRuleDebug holds only
            // rejections.
            boxMarketingItemList.Add(new BoxMarketingItem
            {
                Itemnumber = itemnumber,
                Description = itemTxt,
                Qty = quantity,
                Selection = selection,
                SelectionType = selectionType,
                RuleId = ruleId,
                CampaignId = campaignId
            });
        }

        return boxMarketingItemList;
    }

    /// <summary>
    /// Selects items for a customer-matched campaign. The path depends on the shipment's
    /// salesEntityCustomerSegment. For B2C, the Campaign_CustomerMatch rows of the given client
    /// state decide which rules apply. For any other segment, the client state is derived from the
    /// IC customer number, and the customer must exist in BcCustomers before its match rows are
    /// read. Each rule then passes through language, Autostore, stock, once-per-customer and B2C
    /// segment checks, and each item number is returned at most once.
    /// </summary>
    public static List<BoxMarketingItem> GetBoxmarketingItems(BCWarehouseShipment warehouseDocument, string customerNumber, string clientState, string icCustomernumber, string ordernumber, List<string> itemnumbers)
    {
        var boxMarketingItemList = new List<BoxMarketingItem>();

        // Stays null on the B2C path; it is read only in the non-B2C language branch, which is why
        // that code uses the null-forgiving operator.
        BCCustomCustomer? customer = null;
        // Loaded lazily by the first B2C segment rule and reused by later rules in the same call.
        OrderInfo? orderInfo = null;

        DataTable campaigns;
        if (warehouseDocument.salesEntityCustomerSegment.Equals("B2C", StringComparison.OrdinalIgnoreCase))
        {
            // This query filters on client state alone, not on customer number, so every match row
            // of that client state applies. ISNULL turns a missing CampaignRuleID into 0.
            campaigns = SqlHelper.GetDataTableMsSql(
                @"SELECT
                          ccm.ID
                        , ccm.CampaignID
                        , ccm.clientState
                        , ISNULL(ccm.CampaignRuleID, 0) AS CampaignRuleID
                        , ccm.FulfillAllRules
                    FROM cctools.boxmarketing.Campaign_CustomerMatch ccm
                    WHERE ccm.clientState = @clientState",
                ConnectionManager.GetDatahubConnection(),
                [new SqlParameter("@clientState", clientState)]);
        }
        else
        {
            // Overwrites the clientState argument. An IC customer number with no entry in
            // Clientstates yields an empty string, which is then used in the customer lookup, the
            // campaign query and every log row.
            clientState = MapIcCustomerNumberToClientstate(icCustomernumber);
            customer = FindCustomer(customerNumber, clientState);
            if (customer == null)
            {
                // Campaign id 0 keeps LogToCampaignDebug from adding its "matched a campaign"
                // prefix.
                LogToCampaignDebug(0, 0, "", "", clientState, customerNumber, ordernumber, "", $"Order was voided due to: Customer {customerNumber} not found in B2B/B2G segment");
                return boxMarketingItemList;
            }

            // Returns only the match rows for this customer number and client state; the join also
            // drops any match row with no BcCustomers row for the same number and client state.
            campaigns = SqlHelper.GetDataTableMsSql(
                @"SELECT
                            ccm.ID
                            , ccm.CampaignID
                            , ccm.clientState
                            , ccm.number
                            , ISNULL(ccm.CampaignRuleID, 0) AS CampaignRuleID
                            , ccm.FulfillAllRules
                            , bc.subSegment
                            , bc.b2bClass
                            , bc.b2bIndustry
                            , bc.b2bDelivery
                        FROM cctools.boxmarketing.Campaign_CustomerMatch ccm
                        JOIN DatahubMaster.masterdb.BcCustomers bc ON ccm.Number = bc.number AND ccm.ClientState = bc.clientState
                        WHERE ccm.number = @customerNumber
                        AND ccm.clientState = @clientState",
                ConnectionManager.GetDatahubConnection(),
                [new SqlParameter("@customerNumber", customerNumber), new SqlParameter("@clientState", clientState)]);
        }

        // With no match rows the method logs once under campaign 0 and returns an empty list.
        if (campaigns.Rows.Count == 0)
        {
            LogToCampaignDebug(0, 0, "", "", clientState, customerNumber, ordernumber, "", $"Customer {customerNumber} was found, but did not match any campaign rules.");
            return boxMarketingItemList;
        }

        // Only the first match row decides the campaign id and the mode. The query has no ORDER
        // BY, so when several rows exist, which one is first depends on the order SQL Server
        // returns them in.
        var firstCampaignId = Convert.ToInt32(campaigns.Rows[0]["CampaignID"]);
        var fulfillAllRules = Convert.ToBoolean(campaigns.Rows[0]["FulFillAllRules"]);

        DataTable campaignRules;
        // In this mode only one rule is fetched, the active rule with the lowest id in the first
        // row's campaign; the CampaignRuleID values of the match rows are not used.
        if (fulfillAllRules)
        {
            campaignRules = SqlHelper.GetDataTableMsSql(
                @"SELECT TOP (1) cr.*
                    FROM CCTools.boxmarketing.Campaign c
                    JOIN CCTools.boxmarketing.CampaignRule cr ON c.id = cr.Campaign_ID
                    WHERE c.id = @campaignID
                    AND cr.Active = 1
                    AND c.Active = 1
                    AND c.StartDate < GETDATE()
                    AND COALESCE(c.EndDate, CAST('9999-01-01' AS DATETIME)) > GETDATE()
                    ORDER BY cr.id ASC",
                ConnectionManager.GetDatahubConnection(),
                [new SqlParameter("@campaignID", firstCampaignId)]);
        }
        else
        {
            // Builds one numbered parameter per match row. For example, three rows give @ruleId0,
            // @ruleId1 and @ruleId2, and the query becomes "IN (@ruleId0, @ruleId1, @ruleId2)". At
            // least one row exists at this point, so the list is never empty. A row whose rule id
            // was NULL contributes 0, which matches only a rule whose ID is 0.
            var ruleIds = campaigns.Rows.Cast<DataRow>()
                .Select((r, i) => new { r, i })
                .ToList();
            var paramNames = ruleIds.Select(x => $"@ruleId{x.i}").ToList();
            var parameters = ruleIds.Select(x => new SqlParameter($"@ruleId{x.i}", Convert.ToInt32(x.r["CampaignRuleID"]))).ToList();

            // Only the generated parameter names are interpolated into the SQL; the rule ids
            // travel as parameter values. Rules whose campaign is inactive or not running are
            // filtered out here, even when a match row names them.
            campaignRules = SqlHelper.GetDataTableMsSql(
                $@"SELECT cr.*
                    FROM CCTools.boxmarketing.Campaign c
                    JOIN CCTools.boxmarketing.CampaignRule cr ON c.id = cr.Campaign_ID
                    WHERE cr.ID IN ({string.Join(", ", paramNames)})
                    AND cr.Active = 1
                    AND c.Active = 1
                    AND c.StartDate < GETDATE()
                    AND COALESCE(c.EndDate, CAST('9999-01-01' AS DATETIME)) > GETDATE()
                    ORDER BY cr.id ASC",
                ConnectionManager.GetDatahubConnection(),
                parameters);
        }

        foreach (DataRow campaignRule in campaignRules.Rows)
        {
            var debugMessage = "";
            var itemnumber = Convert.ToString(campaignRule["Itemnumber"]);
            var itemTxt = Convert.ToString(campaignRule["Itemtext"]);
            var selection = Convert.ToString(campaignRule["Selection"]);
            var selectionType = Convert.ToString(campaignRule["SelectionType"]);
            var selectionSegment = Convert.ToString(campaignRule["SelectionSegment"]);
            // This overload always adds one unit and ignores the rule's Quantity column.
            var quantity = 1.0;
            bool minimumOneAutostoreItem = Convert.ToBoolean(campaignRule["MinimumOneAutostoreItem"]);
            bool onlyAddItemIfInStock = Convert.ToBoolean(campaignRule["OnlyAddItemIfInStock"]);
            bool oneItemPerCustomerNumber = Convert.ToBoolean(campaignRule["OneItemPerCustomernumber"]);
            int ruleId = Convert.ToInt32(campaignRule["ID"]);
            int campaignId = Convert.ToInt32(campaignRule["Campaign_ID"]);

            // A NULL LanguageCode becomes an empty string. That is not "all", so such a rule
            // passes only when the compared language code is also empty.
            var languageCode = campaignRule["LanguageCode"].ToString()!;
            if (!languageCode.Equals("all", StringComparison.OrdinalIgnoreCase))
            {
                // B2C rules compare with the shipment's language code. Other segments compare with
                // the language code stored for the customer in BcCustomers. The comparison ignores
                // case, and "all" skips it entirely.
                if (warehouseDocument.salesEntityCustomerSegment.Equals("B2C", StringComparison.OrdinalIgnoreCase))
                {
                    if (!languageCode.Equals(warehouseDocument.languageCode, StringComparison.OrdinalIgnoreCase))
                    {
                        debugMessage += $" Wrong language cr:{languageCode} != order:{warehouseDocument.languageCode} ";
                        LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                        continue;
                    }
                    debugMessage += $" Language cr:{languageCode} matches order:{warehouseDocument.languageCode} ";
                }
                else
                {
                    if (!languageCode.Equals(customer!.languageCode, StringComparison.OrdinalIgnoreCase))
                    {
                        debugMessage += $" Wrong language cr:{languageCode} != bcc:{customer.languageCode} ";
                        LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                        continue;
                    }
                    debugMessage += $" Language cr:{languageCode} matches bcc:{customer.languageCode} ";
                }
            }
            else
            {
                debugMessage += $"Language: {languageCode}";
            }

            // These three checks match the order-type overload, but they run only after the
            // language check has passed.
            if (minimumOneAutostoreItem)
            {
                if (!IsAutostoreItem(itemnumbers))
                {
                    debugMessage += " No AS items on order, ";
                    LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                    continue;
                }
                debugMessage += " AS items present. ";
            }

            if (onlyAddItemIfInStock)
            {
                if (!IsInApportStock(itemnumber))
                {
                    debugMessage += $" {itemnumber} not in stock.";
                    LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                    continue;
                }
                debugMessage += " " + itemnumber + " is in stock. ";
            }

            if (oneItemPerCustomerNumber)
            {
                if (HasBeenAddedOnce(itemnumber, customerNumber, campaignId, ruleId))
                {
                    debugMessage += $" Customer {customerNumber} has received {itemnumber} on this campaign already.";
                    LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                    continue;
                }
            }

            // The segment conditions apply only to CustomerSegment rules whose SelectionSegment is
            // B2C. Any other rule that reaches this point is accepted without them.
            if (selectionType.Equals("CustomerSegment", StringComparison.OrdinalIgnoreCase) &&
                selectionSegment.Equals("B2C", StringComparison.OrdinalIgnoreCase))
            {
                // Reads the Campaign_CustomerMatch_B2C row for this customer and client state. If
                // several rows match, First keeps the first one. If none is found, orderInfo stays
                // null and the lookup is repeated for the next such rule.
                if (orderInfo == null)
                {
                    // Fetch B2C customer data
                    var query = "SELECT * FROM [CCTools].[boxmarketing].[Campaign_CustomerMatch_B2C] WHERE Customernumber = @customerNumber AND ClientState = @clientState";
                    var parameters = new List<SqlParameter> { new("@customerNumber", customerNumber), new("@clientState", clientState) };
                    var v = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
                    if (v != null && v.Rows.Count > 0)
                    {
                        // The Clientstates indexer needs the row's ClientState to be one of its
                        // keys. Field<bool> and Field<decimal> throw if the flag or total columns
                        // are NULL.
                        orderInfo = v.AsEnumerable().Select(r => new OrderInfo
                        {
                            ClientState = Clientstates[r.Field<string>("ClientState") ?? string.Empty],
                            Ordernumber = r.Field<string>("Ordernumber") ?? string.Empty,
                            NewsletterSubscriber = r.Field<bool>("NewsletterSubscriber"),
                            ClubCCMember = r.Field<bool>("ClubCCMember"),
                            FreeFreight = r.Field<bool>("FreeFreight"),
                            OrderTotal = r.Field<decimal>("OrderTotal"),
                            Currency = r.Field<string>("Currency") ?? string.Empty,
                            SalesEntityCustomernumber = r.Field<string>("SalesEntityCustomernumber") ?? string.Empty
                        }).ToList().First();
                    }
                }

                // For example, "0;3-100-EUR" splits into "0" and "3-100-EUR", so orderTotalRule
                // and clubRule are both set. The else-if chain below tests only one condition per
                // rule, in this priority: order total, ClubCC member, newsletter, free shipping.
                // With that Selection, only the order total test runs. A Selection with none of
                // these segments passes without any test.
                var ruleSegments = (selection ?? string.Empty).Split(';');
                var orderTotalRule = ruleSegments.FirstOrDefault(s => s.StartsWith(B2cRuleOrderValue, StringComparison.OrdinalIgnoreCase) && s.Contains('-'));
                var clubRule = ruleSegments.FirstOrDefault(s => s.Equals(B2cRuleClubCcMember, StringComparison.OrdinalIgnoreCase));
                var newsletterRule = ruleSegments.FirstOrDefault(s => s.Equals(B2cRuleNewsletterSubscriber, StringComparison.OrdinalIgnoreCase));
                var freeShippingRule = ruleSegments.FirstOrDefault(s => s.Equals(B2cRuleFreeShipping, StringComparison.OrdinalIgnoreCase));

                // Order total rule: "3-100-EUR"
                if (orderTotalRule != null && orderTotalRule.StartsWith(B2cRuleOrderValue, StringComparison.OrdinalIgnoreCase) && orderTotalRule.Contains('-'))
                {
                    // "3-100-EUR" splits into "3", "100" and "EUR", giving a minimum of 100 in
                    // EUR. The segment needs at least three dash-separated parts. The amount is
                    // parsed with the current culture, and the currency comparison is
                    // case-sensitive.
                    var parts = orderTotalRule.Split('-');
                    decimal minTotal = Convert.ToDecimal(parts[1].Trim());
                    string ruleCurrency = parts[2].Trim();
                    if (orderInfo.Currency != ruleCurrency)
                    {   // Currency mismatch
                        debugMessage += $" Currency mismatch. Rule: {ruleCurrency} Order: {orderInfo.Currency}. ";
                        LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                        continue;
                    }
                    else
                        debugMessage += $" Currency match. Rule: {ruleCurrency} Order: {orderInfo.Currency}. ";

                    // Order total meets rule
                    if (orderInfo.OrderTotal < minTotal)
                    {   // Order total less than rule
                        // The minimum is inclusive: with a minimum of 100, a total of 100 passes
                        // and 99.99 is rejected.
                        debugMessage += $" Order total {orderInfo.OrderTotal} is less than rule value {minTotal}. ";
                        LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                        continue;
                    }
                    else
                        debugMessage += $" Order total {orderInfo.OrderTotal} meets rule value {minTotal}. ";
                }
                else if (clubRule != null && clubRule.Equals(B2cRuleClubCcMember, StringComparison.OrdinalIgnoreCase))
                {
                    // A segment that is exactly "0" requires the ClubCCMember flag from the B2C
                    // customer row.
                    if (!orderInfo.ClubCCMember)
                    {   // Not a club member
                        debugMessage += " Customer is not a ClubCC member. ";
                        LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                        continue;
                    }
                    else
                        debugMessage += " Customer is a ClubCC member. ";
                }
                else if (newsletterRule != null && newsletterRule.Equals(B2cRuleNewsletterSubscriber, StringComparison.OrdinalIgnoreCase))
                {
                    // A segment that is exactly "1" requires the NewsletterSubscriber flag.
                    if (!orderInfo.NewsletterSubscriber)
                    {   // Not a newsletter subscriber
                        debugMessage += " Customer is not a newsletter subscriber. ";
                        LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                        continue;
                    }
                    else
                        debugMessage += " Customer is a newsletter subscriber. ";
                }
                else if (freeShippingRule != null && freeShippingRule.Equals(B2cRuleFreeShipping, StringComparison.OrdinalIgnoreCase))
                {
                    // A segment that is exactly "2" requires the FreeFreight flag.
                    if (!orderInfo.FreeFreight)
                    {   // No free freight
                        debugMessage += " Customer does not have free freight. ";
                        LogToCampaignDebug(campaignId, ruleId, selectionType, selection, clientState, customerNumber, ordernumber, itemnumber, debugMessage);
                        continue;
                    }
                    else
                        debugMessage += " Customer has free freight. ";
                }
            }

            debugMessage += $" {itemnumber} added to order: {ordernumber} for customer: {customerNumber}";

            // Keeps only the first passing rule for each item number. The comparison is ordinal
            // and case-sensitive. Rules arrive in ascending id, so if rules 5 and 9 both give the
            // same item, the returned item carries rule 5 and its campaign.
            if (!boxMarketingItemList.Any(x => x.Itemnumber == itemnumber))
            {
                boxMarketingItemList.Add(new BoxMarketingItem
                {
                    Itemnumber = itemnumber,
                    Description = itemTxt,
                    Qty = quantity,
                    Selection = selection,
                    SelectionType = selectionType,
                    ClientState = clientState,
                    RuleId = ruleId,
                    CampaignId = campaignId
                });
            }
        }

        return boxMarketingItemList;
    }

    /// <summary>
    /// Maps two-letter upper-case codes to three-letter codes, for example "DE" to "DEU". The match
    /// is exact and case-sensitive, so "de" or any unlisted code yields an empty string.
    /// </summary>
    private static string MapLanguageCodeToBC(string code)
    {
        return code switch
        {
            "DK" => "DAN",
            "DE" => "DEU",
            "EN" => "ENU",
            "ES" => "ESP",
            "FI" => "FIN",
            "FR" => "FRA",
            "IT" => "ITA",
            "NL" => "NLD",
            "NO" => "NOR",
            "SV" => "SVE",
            _ => string.Empty,
        };
    }

    /// <summary>
    /// Inserts one CampaignRuleDebug row per call, with the same columns as the usage log plus the
    /// reason text.
    /// </summary>
    private static void LogToCampaignDebug(
        int campaignId,
        int ruleId,
        string selectionType,
        string selection,
        string clientState,
        string customerNumber,
        string ordernumber,
        string itemnumber,
        string debuginfo)
    {
        // When a real campaign id is given, the order number is put in front of the text. For
        // example, order "SO1" gives "SO1 matched a campaign, but was voided with this message:
        // ...". Entries logged under campaign 0 keep their text unchanged.
        if (campaignId > 0)
        {
            debuginfo = ordernumber + " matched a campaign, but was voided with this message: " + debuginfo;
        }

        string query = @"INSERT INTO [CCTools].[boxmarketing].[CampaignRuleDebug]
                (
                    [Campaign_ID],
                    [Rule_ID],
                    [SelectionType],
                    [Selection],
                    [ClientState],
                    [Customernumber],
                    [Ordernumber],
                    [Itemnumber],
                    [DebugText]
                )
                VALUES
                (
                    @campaignId,
                    @ruleId,
                    @selectionType,
                    @selection,
                    @clientState,
                    @customerNumber,
                    @ordernumber,
                    @itemnumber,
                    @debuginfo
                )";

        var parameters = new List<SqlParameter>
        {
            new SqlParameter("@campaignId", campaignId),
            new SqlParameter("@ruleId", ruleId),
            new SqlParameter("@selectionType", selectionType),
            new SqlParameter("@selection", selection),
            new SqlParameter("@clientState", clientState),
            new SqlParameter("@customerNumber", customerNumber),
            new SqlParameter("@ordernumber", ordernumber),
            new SqlParameter("@itemnumber", itemnumber),
            new SqlParameter("@debuginfo", debuginfo)
        };

        // Each rejected rule causes its own synchronous insert.
        SqlHelper.ExecuteNonQueryMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
    }

    /// <summary>
    /// Looks up a customer by number and client state. Because of TOP (1), the row count is 0 or 1,
    /// so the count check means "found". When found, only the listed fields are copied onto the
    /// returned object.
    /// </summary>
    private static BCCustomCustomer? FindCustomer(string number, string clientstate)
    {
        var query = @"SELECT TOP (1)
                      [number],
                      [name],
                      [userType],
                      [salespersonCode],
                      [campaignGroup],
                      [clientState],
                      [subSegment],
                      [languageCode]
                  FROM [DatahubMaster].[masterdb].[BcCustomers]
                  WHERE number = @number
                  AND clientState = @clientstate";

        var parameters = new List<SqlParameter>
        {
            new SqlParameter("@number", number),
            new SqlParameter("@clientstate", clientstate)
        };

        var dt = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
        if (dt.Rows.Count == 1)
        {
            return new BCCustomCustomer
            {
                number = dt.Rows[0]["number"].ToString(),
                name = dt.Rows[0]["name"].ToString(),
                userType = dt.Rows[0]["userType"].ToString(),
                salespersonCode = dt.Rows[0]["salespersonCode"].ToString(),
                campaignGroup = dt.Rows[0]["campaignGroup"].ToString(),
                subSegment = dt.Rows[0]["subSegment"].ToString(),
                languageCode = dt.Rows[0]["languageCode"].ToString()
            };
        }

        return null;
    }

    /// <summary>
    /// Returns the item number and text of every active 'Customer' rule in a running campaign whose
    /// RemoveItemFromTracktrace flag is set. The remaining item fields keep their defaults, and an
    /// item used by several such rules appears once per rule.
    /// </summary>
    public static List<BoxMarketingItem> GetBoxmarketingItemsRemoveList()
    {
        var query = @"SELECT cr.*
                    FROM [CCTools].[boxmarketing].[CampaignRule] cr
                    JOIN CCTools.boxmarketing.Campaign c ON cr.Campaign_ID = c.id
                    WHERE SelectionType = 'Customer'
                    AND cr.Active = 1
                    AND c.Active = 1
                    AND cr.RemoveItemFromTracktrace = 1
                    AND c.StartDate < GETDATE()
                    AND COALESCE(c.EndDate, CAST('9999-01-01' AS DATETIME)) > GETDATE()";

        var ds = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection());

        var boxMarketingItemList = new List<BoxMarketingItem>();
        foreach (DataRow dr in ds.Rows)
        {
            boxMarketingItemList.Add(new BoxMarketingItem
            {
                Itemnumber = Convert.ToString(dr["Itemnumber"]),
                Description = Convert.ToString(dr["Itemtext"])
            });
        }
        return boxMarketingItemList;
    }

    /// <summary>
    /// Inserts one CampaignRuleLoguse row for an item handed out, using the ids, selection and
    /// client state the item carries. A null item is ignored, and null text fields are stored as
    /// empty strings.
    /// </summary>
    public static void AddToLog(BoxMarketingItem item, string ordernumber, string customerNumber = "", string customerOrderNumber = "")
    {
        if (item == null)
        {
            return;
        }

        var query = @"INSERT INTO [CCTools].[boxmarketing].[CampaignRuleLoguse]
                (
                    [Campaign_ID],
                    [Rule_ID],
                    [SelectionType],
                    [Selection],
                    [ClientState],
                    [Customernumber],
                    [Ordernumber],
                    [CustomerOrdernumber],
                    [Countrycode],
                    [Itemnumber],
                    [Quantity]
                )
                VALUES
                (
                    @campaignId, @ruleId, @selectionType, @selection, @clientState,
                    @customerNumber, @ordernumber, @customerOrderNumber, @countryCode, @itemnumber, @qty
                )";

        // HasBeenAddedOnce matches on Customernumber, so a row logged with the default empty
        // customer number blocks only lookups that also use an empty customer number.
        var parameters = new List<SqlParameter>
        {
            new SqlParameter("@campaignId", item.CampaignId),
            new SqlParameter("@ruleId", item.RuleId),
            new SqlParameter("@selectionType", item.SelectionType ?? ""),
            new SqlParameter("@selection", item.Selection ?? ""),
            new SqlParameter("@clientState", item.ClientState ?? ""),
            new SqlParameter("@customerNumber", customerNumber),
            new SqlParameter("@ordernumber", ordernumber),
            new SqlParameter("@customerOrderNumber", customerOrderNumber),
            new SqlParameter("@countryCode", item.CountryCode ?? ""),
            new SqlParameter("@itemnumber", item.Itemnumber ?? ""),
            new SqlParameter("@qty", item.Qty)
        };

        SqlHelper.ExecuteNonQueryMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
    }

    private static bool IsAutostoreItem(List<string> itemnumbers)
    {
        var itemParameters = itemnumbers
            .Select((item, i) => new SqlParameter($"@item{i}", item))
            .ToList();

        var whereClause = string.Join(", ", itemParameters.Select(p => p.ParameterName));

        // WITH (NOLOCK) reads without shared locks, so the result may include uncommitted changes.
        // TOP (1) is enough because only whether a row exists matters.
        var sql = $@"SELECT TOP (1) material
                        FROM ApportSynoTecSql.dbo.Items Items WITH (NOLOCK)
                        JOIN ApportSynoTecSql.dbo.Positions Positions WITH (NOLOCK) ON Items.Owner = Positions.ID
                        JOIN ApportSynoTecSql.dbo.Shelves Shelves WITH (NOLOCK) ON Positions.Owner = Shelves.ID
                        WHERE Shelves.Label = 'Autostore'
                        AND Items.Material IN ({whereClause})";

        var dt = SqlHelper.GetDataTableMsSql(sql, ConnectionManager.GetApportConnection(), itemParameters);
        return dt.Rows.Count > 0;
    }

    private static bool IsInApportStock(string itemnumber)
    {
        var parameters = new List<SqlParameter>()
        {
            new SqlParameter("@itemnumber", itemnumber)
        };
        var dt = SqlHelper.GetDataTableMsSql(@"select itemAvailability from DatahubMaster.[masterdb].[bcInventory] where ITEMNUMBER=@itemnumber", ConnectionManager.GetDatahubConnection(), parameters);
        if (dt.Rows.Count > 0 && Convert.ToDouble(dt.Rows[0]["itemAvailability"]) > 0)
            return true;

        return false;
    }

    /// <summary>
    /// Returns true when any usage row exists for this campaign, rule, customer and item; TOP (1)
    /// keeps the row count at 0 or 1.
    /// </summary>
    private static bool HasBeenAddedOnce(string itemnumber, string customerNumber, int campaignId, int ruleId)
    {
        var query = @"SELECT TOP (1) *
              FROM [CCTools].[boxmarketing].[CampaignRuleLoguse]
              WHERE Campaign_ID = @campaignId
              AND Rule_ID = @ruleId
              AND Customernumber = @customerNumber
              AND Itemnumber = @itemnumber";

        var parameters = new List<SqlParameter>
        {
            new SqlParameter("@campaignId", campaignId),
            new SqlParameter("@ruleId", ruleId),
            new SqlParameter("@customerNumber", customerNumber),
            new SqlParameter("@itemnumber", itemnumber)
        };

        var dt = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
        return dt.Rows.Count == 1;
    }

    /// <summary>
    /// Finds the first Clientstates entry whose IcCustomerNumber equals the argument. When there is
    /// none, FirstOrDefault returns a default pair with a null Value, and the null operators then
    /// yield an empty string.
    /// </summary>
    private static string MapIcCustomerNumberToClientstate(string icCustomernumber)
    {
        return Clientstates.FirstOrDefault(x => x.Value.IcCustomerNumber == icCustomernumber).Value?.Clientstate ?? string.Empty;
    }
}
