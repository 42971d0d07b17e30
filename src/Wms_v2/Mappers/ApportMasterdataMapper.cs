/*
 * Builds Apport item master data headers, either from the Datahub SQL views or from a BC item
 * object. The single-item path reads the header, detail and detail-information views for one item
 * number and gives each detail the EAN rows that share its unit of measure. The bulk path reads
 * each view once and joins the rows in memory for each item number. For each item it adds a
 * one-piece placeholder detail when no "stk" detail exists, and it splits comma-separated EAN
 * lists. The BC path fills fixed header defaults and keeps only details that carry EANs. The
 * helpers read item number and attributes from deserialized XML items and append non-blank
 * attributes to a list.
 */
using System.Data;
using System.Xml.Serialization;
using ValsaTor.Wms.Models.Middleware;
using ValsaTor.Wms.ToApport.T1;
using LanriNia.Helpers;
using ApportMasterDataDetail = ValsaTor.Wms.ToApport.T1.MasterDataDetail;
using ApportMasterDataDetailInformation = ValsaTor.Wms.ToApport.T1.MasterDataDetailinformation;
using ApportMasterDataHeader = ValsaTor.Wms.ToApport.T1.MasterDataHeader;
using Attribute = ValsaTor.Wms.Models.Middleware.Attribute;
using BCApportItem = ValsaTor.Wms.Models.BC.BCApportItem;

namespace ValsaTor.Wms_v2.Mappers;

public static class ApportMasterdataMapper
{
    #region Constants

    /// <summary>
    /// Used as the header BaseUom in the BC mapping and as the Uom of the placeholder detail in the
    /// bulk load.
    /// </summary>
    private const string DefaultUom = "Stk";
    private const string DefaultWarehouseArea = "CWH";
    private const string EcatalogLinkBaseUrl = "https://catalog.example/ProductMasterData/GetBoxImageBySku/";
    /// <summary>
    /// Written into the header as the text "1".
    /// </summary>
    private const int DocumentType = 1;
    private const string DocumentTypename = "Varestamdata";
    #endregion
    #region ToApportFromDb

    /// <summary>
    /// Maps an item number to an Apport master data header with all details from DatahubSubscriber view.
    /// </summary>
    /// <param name="itemnum">The item number to fetch master data for</param>
    /// <returns>Mapped Apport master data header</returns>
    public static ApportMasterDataHeader ToApportFromDb(string itemnum)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(itemnum);

        // The environment name picks the schema inside a bracketed identifier, and a schema cannot
        // be sent as a SQL parameter. Doubling any "]" keeps a name that contains one from closing
        // the identifier early. When the variable is unset, "Development" is used.
        var environment = (Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Development").Replace("]", "]]");

        // Fetch header data
        const string headerQry = "SELECT TOP(10) * FROM [DatahubSubscriber].[{0}].[vApport_ToApport_T1Header] WHERE Material = @ItemNum";
        // Only the schema is formatted into the SQL text; the item number travels separately as
        // the @ItemNum parameter.
        var query = string.Format(headerQry, environment);
        var connection = ConnectionManager.GetDatahubConnection();
        var sqlParams = new List<System.Data.SqlClient.SqlParameter>
        {
            new("@ItemNum", itemnum)
        };
        // At most ten header rows come back and only the first is used. The query has no ORDER BY,
        // so which row comes first is not fixed when several match.
        var headerList = SqlHelper.GetDataTableMsSql(query, connection, sqlParams).ParseDataTable<ApportMasterDataHeader>().ToList();
        // A missing header throws, but missing details do not: the header is then returned with an
        // empty Detail list.
        if (headerList.Count < 1)
        {
            throw new Exception("No masterdata found in view for item number " + itemnum);
        }
        var header = headerList.First();

        // Fetch detail data
        const string detailQry = "SELECT * FROM [DatahubSubscriber].[{0}].[vApport_ToApport_T1Detail] WHERE Material = @ItemNum";
        var detailQuery = string.Format(detailQry, environment);
        // Each of the three queries takes its own connection from ConnectionManager.
        var detailConnection = ConnectionManager.GetDatahubConnection();
        var detailParams = new List<System.Data.SqlClient.SqlParameter>
        {
            new("@ItemNum", itemnum)
        };
        var detailList = SqlHelper.GetDataTableMsSql(detailQuery, detailConnection, detailParams).ParseDataTable<ApportMasterDataDetail>().ToList();

        // Fetch detail information
        const string detailInfoQry = "SELECT * FROM [DatahubSubscriber].[{0}].[vApport_ToApport_T1DetailInformation] WHERE Material = @ItemNum";
        var detailInfoQuery = string.Format(detailInfoQry, environment);
        var detailInfoConnection = ConnectionManager.GetDatahubConnection();
        var detailInfoParams = new List<System.Data.SqlClient.SqlParameter>
        {
            new("@ItemNum", itemnum)
        };
        var detailInfoTable = SqlHelper.GetDataTableMsSql(detailInfoQuery, detailInfoConnection, detailInfoParams);

        // Combine them together - for each detail, find matching detailinformation rows
        foreach (var detail in detailList)
        {
            // Matching on Uom alone is enough because the table is already filtered to this
            // Material. Each matching row gives one entry holding the Ean text as stored, unsplit.
            // Example: details STK and KRT with info rows (STK,A), (STK,B), (KRT,C) give STK the
            // EANs A and B, and KRT the EAN C.
            var detailInfoForThisDetail = detailInfoTable.AsEnumerable()
                .Where(row => row.Field<string>("Uom") == detail.Uom)
                .Select(row => new ApportMasterDataDetailInformation
                {
                    Ean = row.Field<string>("Ean")
                })
                .AsEnumerable();

            // Wrapping the query in a list runs it once before AddRange.
            detail.Detailinformation.AddRange(new List<ApportMasterDataDetailInformation>(detailInfoForThisDetail));
            header.Detail.Add(detail);
        }

        return header;
    }

    /// <summary>
    /// When fullLoad is false, only items with a row in TransactionTable are taken, meaning those
    /// with entity type Item and routing key telegram.masterdata.inbound. When it is true, every
    /// item in the header view is taken. Either way, the result holds one header per item number
    /// that has header rows.
    /// </summary>
    public static List<ApportMasterDataHeader> AllItemsToApportFromDb(bool fullLoad)
    {
        List<ApportMasterDataHeader> list = new List<ApportMasterDataHeader>();
        var environment = (Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Development").Replace("]", "]]");
        string headerQry = "SELECT distinct Material as Itemnumber  FROM [DatahubSubscriber].[{0}].[vApport_ToApport_T1Header] where Material in ( SELECT EntityKey from DatahubSubscriber.Production.TransactionTable where EntityType='Item' and RoutingKey='telegram.masterdata.inbound' )";
        if (fullLoad)
        {
             // A full load takes every item in the header view, each item number once.
             headerQry = "SELECT distinct Material as Itemnumber  FROM [DatahubSubscriber].[{0}].[vApport_ToApport_T1Header]";

        }
            var query = string.Format(headerQry, environment);
        var connection = ConnectionManager.GetDatahubConnection();

        // Returns one row per distinct item number, under the alias column Itemnumber read below.
        var itemNumberList = SqlHelper.GetDataTableMsSql(query, connection);


        // The header, detail and detail-information views are read in full, without a filter. The
        // total is four queries however many items there are, and the joining happens in memory
        // below.
        const string headerQry2 = "SELECT * FROM [DatahubSubscriber].[{0}].[vApport_ToApport_T1Header]";
        var query2 = string.Format(headerQry2, environment);
        var connection2 = ConnectionManager.GetDatahubConnection();

        var headerRows = SqlHelper.GetDataTableMsSql(query2, connection2);


        // Fetch all detail rows
        const string detailQry = "SELECT * FROM [DatahubSubscriber].[{0}].[vApport_ToApport_T1Detail] ";
        var detailQuery = string.Format(detailQry, environment);
        var detailConnection = ConnectionManager.GetDatahubConnection();
        var detailRows = SqlHelper.GetDataTableMsSql(detailQuery, detailConnection);

        // Fetch all detail information rows
        const string detailInfoQry = "SELECT * FROM [DatahubSubscriber].[{0}].[vApport_ToApport_T1DetailInformation]";
        var detailInfoQuery = string.Format(detailInfoQry, environment);
        var detailInfoConnection = ConnectionManager.GetDatahubConnection();
        var detailInfoTable = SqlHelper.GetDataTableMsSql(detailInfoQuery, detailInfoConnection);

        // Parse all at once into memory
        var allHeaders = headerRows.ParseDataTable<ApportMasterDataHeader>().ToList();
        var allDetails = detailRows.ParseDataTable<ApportMasterDataDetail>().ToList();

        // Combine them together
        foreach (DataRow row in itemNumberList.Rows)
        {
            // Each item number is written to the console as it is processed.
            var itemnum = row["Itemnumber"].ToString();
            Console.WriteLine(itemnum);
            // Item numbers with no parsed header are skipped. When several header rows share one
            // item number, the first is used.
            var headersForItemNumber = allHeaders.Where(x => x.Material == itemnum).ToList();
            if (headersForItemNumber.Count >= 1)
            {
                var header = headersForItemNumber.First();
                header.HazardousSpecified = true;
                var detailsForItemNumber = allDetails.Where(x => x.Material == itemnum).ToList();
                // The comparison lowercases Uom, so "STK", "Stk" and "stk" all count as the
                // single-piece unit.
                var singleDetailForItemNumber = allDetails.Where(x => x.Material == itemnum && x.Uom.ToLower() == "stk").ToList();
                // Example: an item with only a KRT detail gets a placeholder (Baseqty 1, Uom
                // "Stk") followed by its KRT detail. An item with no details gets only the
                // placeholder. The placeholder is always added before the view details.
                if (detailsForItemNumber.Count == 0 || singleDetailForItemNumber.Count == 0)
                {
                    var singleDetailToSend = new ApportMasterDataDetail
                    {
                        Baseqty = 1,
                        Uom = DefaultUom
                    };
                    header.Detail.Add(singleDetailToSend);
                }
                foreach (var detail in detailsForItemNumber)
                {
                    // Find all matching detailinformation rows for this specific detail (match by Uom)
                    var detailInfoForThisDetail = detailInfoTable.AsEnumerable()
                        .Where(row => row.Field<string>("Uom") == detail.Uom && row.Field<string>("Material") == detail.Material)
                        .Select(row => new ApportMasterDataDetailInformation
                        {
                            Ean = row.Field<string>("Ean"),
                        })
                        .AsEnumerable();
                    foreach (var e in detailInfoForThisDetail)
                    {
                        // Example: an Ean of "5701,5702" becomes two entries, 5701 and 5702. The
                        // pieces are not trimmed, so any spaces around commas stay.
                        foreach (var ean in e.Ean.Split(','))
                        {
                            detail.Detailinformation.Add(new ApportMasterDataDetailInformation
                            {
                                Ean = ean
                            });
                        }
                    }

                    // These detail objects come from allDetails; each has one Material, so each is
                    // attached to one header only.
                    header.Detail.Add(detail);
                }
                // Headers are returned in the order the distinct item number query produced them.
                list.Add(header);
            }
        }
        return list;
    }
    #endregion

    #region ToApport

    /// <summary>
    /// Maps BCApportItem to an Apport master data header.
    /// </summary>
    /// <param name="items">BC item master data</param>
    /// <returns>Mapped Apport master data header</returns>
    public static ApportMasterDataHeader ToApport(BCApportItem items)
    {
        ArgumentNullException.ThrowIfNull(items);

        // The material value, turned to text, serves as the header Material and is also appended
        // to the catalog link base.
        var itemnum = items.material.ToString();


        // Most header fields are constants: Type "1", State "1", Batch and Serial "0", empty Desc2
        // and Materialgroup, plus the default area and unit. Created is the current UTC time.
        var header = new ApportMasterDataHeader
        {
            Type = DocumentType.ToString(),
            Typename = DocumentTypename,
            Created = DateTime.UtcNow,
            Material = itemnum,
            Desc1 = items.desc1,
            Desc2 = "",
            Materialgroup = "",
            Warehousearea = DefaultWarehouseArea,
            BaseUom = DefaultUom,
            State = "1",
            Batch = "0",
            Serial = "0",
            EcatalogLink = $"{EcatalogLinkBaseUrl}{itemnum}"
        };

        // Map cost price
        var costPriceStr = "";
        if (!string.IsNullOrEmpty(costPriceStr) && decimal.TryParse(costPriceStr, out var costPrice))
        {
            header.Costprice = costPrice;
            header.CostpriceSpecified = true;
        }

        // Map packaging
        var packaging = items.packaging.ToString();
        // Packaging, its Specified flag and PackagingGroup are set only when the packaging text is
        // non-empty.
        if (!string.IsNullOrEmpty(packaging))
        {
            header.Packaging = true;
            header.PackagingSpecified = true;
            header.PackagingGroup = packaging;
        }


        foreach (var d in items.details)
        {
            var detail = new ApportMasterDataDetail
            {
                Uom = d.uom,
                Baseqty = Convert.ToDecimal( d.baseQty),
            };

            // A detail without any EAN entries is dropped entirely; it is never added to the
            // header.
            if (d.detailInformation.Count != 0)
            {
                foreach (var a in d.detailInformation)
                {

                    var detailInformation = new ApportMasterDataDetailInformation
                    {
                       Ean = a.ean,
                    };
                    detail.Detailinformation.Add(detailInformation);
                }


                // Example: a detail with baseQty 1 and uom "PCS" goes out as "STK", in upper case,
                // unlike DefaultUom "Stk".
                if (detail.Baseqty == 1)
                {
                    detail.Uom = "STK";
                }
                header.Detail.Add(detail);
            }
        }


        return header;
    }

    /// <summary>
    /// Maps XML string to an Apport master data header.
    /// </summary>
    /// <param name="xmlOrFilePath">XML string or file path</param>
    /// <returns>Mapped Apport master data header</returns>
    public static ApportMasterDataHeader ToApport(string xmlOrFilePath)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(xmlOrFilePath);

        // Check if it's a file path
        if (File.Exists(xmlOrFilePath))
        {
            // A string that names an existing file is replaced by that file's text. Any other
            // string is parsed as XML directly.
            xmlOrFilePath = File.ReadAllText(xmlOrFilePath);
        }

        // Parse XML to Middleware.Items
        using var reader = new StringReader(xmlOrFilePath);
        var serializer = new XmlSerializer(typeof(Items));
        // XmlSerializer throws InvalidOperationException when the text is not well-formed or does
        // not match the Items shape.
        var items = (Items)serializer.Deserialize(reader)!;

        return null;
    }
    #endregion

    #region Helper Methods

    private static string GetItemnumber(Items items)
    {
        // Returns an empty string when Item or its Itemnumber is null.
        return items.Item?.Itemnumber ?? "";
    }

    private static string GetAttribute(Items items, string attributeName, int maxLength = 0)
    {
        // Takes the first attribute whose name matches exactly, with case counting. A missing
        // item, attribute list or match all yield "".
        var attribute = items.Item?.Attributes?.Attribute?.FirstOrDefault(x => x.AttributeName == attributeName);
        if (attribute == null)
        {
            return "";
        }

        var value = attribute.Attributevalue ?? "";
        // A maxLength of zero or less means no limit. Example: value "ABCDEFGHIJ" with maxLength 4
        // becomes "ABCD".
        if (maxLength > 0 && value.Length > maxLength)
        {
            value = value[..maxLength];
        }

        return value;
    }

    private static void AddAttribute(List<Attribute> attributes, string name, string value)
    {
        // Null, empty or whitespace values are not added, so the list holds only attributes with
        // content.
        if (!string.IsNullOrWhiteSpace(value))
        {
            attributes.Add(new Attribute
            {
                AttributeName = name,
                Attributevalue = value
            });
        }
    }
    #endregion
}
