/*
 * Copies shipping and order-status data from SQL Server views and tables into the PostgreSQL
 * orderheader_v2 and orderline_v2 tables. Each public method is a separate job. It reads source
 * rows from a drop-ship status view, a web-API status view, a track-and-trace view or a message
 * store, and finds the order header by billtocompany and customerordernumber. It then writes
 * status, parcel, carrier and completion fields. The two queue-driven jobs delete each processed
 * TransactionTable row once it has been handled. Most reads and writes go through DBFacade, while
 * some PostgreSQL writes use SqlHelper with the web-API connection.
 */
using Azure;
using System;
using System.Data;
using System.Diagnostics;
using System.Net.Mail;
using ValsaTor.Helpers;
using CCUtilities.Helpers;
using Npgsql;
using NpgsqlTypes;
using RestSharp;
using Newtonsoft.Json.Linq;
using ValsaTor.BC;
using ValsaTor.Shipping.Models;
using CCUtilities;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace ValsaTor.Shipping
{
    public class ShippingAutomations
    {
        /// <summary>
        /// Shared facade, used only by CheckAndUpdateParcelnumberInfo and MigrationCleanup; the
        /// other methods create their own local instance.
        /// </summary>
        DBFacade dBFacade;

        public ShippingAutomations()
        {
            // Created once per object with the same false argument that the methods pass to their
            // local instances.
            dBFacade = new DBFacade(false);
        }



        /// <summary>
        /// Reads pending drop-ship line statuses and builds one update per queue entry. It writes
        /// the header and its lines, then removes the queue entry; on failure it records the error
        /// on the entry instead.
        /// </summary>
        public void RunShippingUpdateStatus()
        {
            // This local hides the field for the rest of the method, so every call below uses this
            // instance.
            DBFacade dBFacade = new DBFacade(false);

            // The view returns one row per order line; SourceRowID identifies the TransactionTable
            // entry the line belongs to.
            string DSquery = $"SELECT * FROM [DatahubSubscriber_Webapi].[dbo].[vDropShipOrderLineStatus]";
            // Fetch the data into a DataTable
            DataTable dataTable = dBFacade.GetDataTable(DSquery);

            // Group the DataTable rows by "SourceRowID" using LINQ
            var groupedData = dataTable.AsEnumerable()
                                       .GroupBy(row => row.Field<int>("SourceRowID"));
            // Field<int> on SourceRowID throws if that column is DBNull, which stops the whole run
            // before any update is written.
            var orderUpdates = new List<OrderHeaderUpdate>();
            // Iterate over the grouped data
            foreach (var group in groupedData)
            {
                // Header values come from the first row of the group, so rows of one SourceRowID
                // are expected to agree on reference, account and carrier names; the carrier
                // lookup runs one query per group.
                OrderHeaderUpdate orderUpdate = new OrderHeaderUpdate
                {
                    Id = Convert.ToInt32(group.First()["SourceRowID"]),
                    CustomerOrderNumber = group.First()["YOURREF"].ToString(),
                    BillToCompany = group.First()["INVOICEACCOUNT"].ToString(),
                    ShippingProduct = GetTranslatedCarrierName(group.First()["Sub_name"].ToString(), group.First()["Pro_name"].ToString()),
                    OrderLines = new List<OrderLineUpdate>()
                };

                foreach (var row in group)
                {
                    var orderLine = new OrderLineUpdate
                    {
                        ParcelId = row["ParcelNumber"].ToString(),
                        ItemNumber = row["itemnumber"].ToString()
                    };
                    // DBNull.ToString() gives "", so a missing parcel number counts as no parcel.
                    // One shipped line sets the whole order to Completed; with rows A (parcel P1),
                    // B and C (none), the order is Completed, A is Shipped, and B and C keep their
                    // default LineStatus.
                    if (orderLine.ParcelId != "" && orderLine.ParcelId != null)
                    {
                        orderLine.LineStatus = "Shipped";
                        orderUpdate.Status = "Completed";
                    }
                    orderUpdate.OrderLines.Add(orderLine);
                }

                orderUpdates.Add(orderUpdate);
            }


            // Updates run only after all groups are built, so a grouping or lookup failure leaves
            // every queue entry untouched.
            foreach (OrderHeaderUpdate orderUpdate in orderUpdates)
            {
                try
                {
                    Logging.GetInstance().LogInformation("Updating order: " + orderUpdate.CustomerOrderNumber + " with status: " + orderUpdate.Status);
                    // "returning id" lets the scalar call hand back the id of an updated header;
                    // when no header matches, no id comes back and the result below is expected to
                    // be 0.
                    string q = @"UPDATE orderheader_v2 SET transporttimestamp = NOW()::timestamp, status = @status , shippingproduct = @shippingproduct WHERE billtocompany = @billtocompany AND customerordernumber = @customerordernumber returning id";

                    var paramsA = new List<NpgsqlParameter>();
                    paramsA.Add(new NpgsqlParameter("@status", orderUpdate.Status));
                    paramsA.Add(new NpgsqlParameter("@shippingproduct", orderUpdate.ShippingProduct));
                    paramsA.Add(new NpgsqlParameter("@billtocompany", orderUpdate.BillToCompany));
                    paramsA.Add(new NpgsqlParameter("@customerordernumber", orderUpdate.CustomerOrderNumber));

                    var orderHeaderId = Convert.ToInt32(dBFacade.ExecuteScalarNpgSql(q, paramsA));

                    // With id 0 no lines are written, but the queue entry is still deleted further
                    // down.
                    if (orderHeaderId != 0)
                    {
                        foreach (var item in orderUpdate.OrderLines)
                        {
                            Logging.GetInstance().LogInformation("Updating line: " + item.ItemNumber + " with status: " + item.LineStatus + " and parcelid: " + item.ParcelId);

                            // Lines are matched by item number within the one header; a line
                            // without a parcel still writes its LineStatus and an empty parcelid.
                            q = @"UPDATE orderline_v2 SET timestamp = NOW()::timestamp, parcelid = @parcelid , linestatus = @linestatus WHERE itemnumber = @itemnumber AND orderheader_id = @orderheader_id";

                            var paramsC = new List<NpgsqlParameter>();
                            paramsC.Add(new NpgsqlParameter("@parcelid", item.ParcelId));
                            paramsC.Add(new NpgsqlParameter("@linestatus", item.LineStatus));
                            paramsC.Add(new NpgsqlParameter("@itemnumber", item.ItemNumber));
                            paramsC.Add(new NpgsqlParameter("@orderheader_id", orderHeaderId));

                            dBFacade.ExecuteNonQueryNpgSql(q, paramsC);

                        }

                    }


                    // Reached only when every update above succeeded, so the entry is dequeued
                    // even if no header matched.
                    String updateOneOrderStatusQuery = String.Format(@"DELETE FROM [DatahubSubscriber_Webapi].[dbo].[TransactionTable] WHERE SourceTable = 'DropshipOrderStatus' AND SourceRowID = '{0}'", orderUpdate.Id);
                    dBFacade.ExecuteNonQuery(updateOneOrderStatusQuery, null, true);
                }
                catch (Exception ex)
                {
                    // Any exception keeps the entry in the queue with its message stored; single
                    // quotes are doubled for the SQL literal, so "can't" is written as can''t.
                    String updateOneOrderStatusQuery = String.Format(@"update [DatahubSubscriber_Webapi].[dbo].[TransactionTable] set ErrorMessage='{1}'  WHERE SourceTable = 'DropshipOrderStatus' AND SourceRowID = '{0}'", orderUpdate.Id, ex.Message?.Replace("'", "''"));
                    dBFacade.ExecuteNonQuery(updateOneOrderStatusQuery, null, true);

                }
            }


        }




        /// <summary>
        /// Looks up the mapped carrier name for a sub/product name pair and returns the first
        /// column of the first row, or "" when no mapping exists. Quotes are doubled, and a null
        /// name is interpolated as an empty string.
        /// </summary>
        private string GetTranslatedCarrierName(string subName, string proName)
        {
            DBFacade dBFacade = new DBFacade(false);


            string query = $"SELECT TranslatedName FROM [ValsaTor].[shippingbroker].[MappingSheets] WHERE Sub_Name = '{subName?.Replace("'", "''")}' AND Pro_Name = '{proName?.Replace("'", "''")}'";
            DataTable result = dBFacade.GetDataTable(query);

            if (result.Rows.Count > 0)
            {
                return result.Rows[0][0].ToString();
            }
            return "";
        }


        /// <summary>
        /// Copies the order status from the web-API status view onto matching headers and removes
        /// each queue entry. There is no try/catch, so an exception stops the loop and leaves the
        /// current and later entries queued.
        /// </summary>
        public void RunWebapiOrderStatusStatus()
        {
            DBFacade dBFacade = new DBFacade(false);

            string DSquery = $@"SELECT [SourceTable]
      ,[SourceRowID]
      ,[ORDERGUID]
      ,[SELLTODEBNO]
      ,[ORDER_STATUS]
  FROM [DatahubSubscriber_Webapi].[dbo].[vWebapiOrderStatus]";
            // Fetch the data into a DataTable
            DataTable dataTable = dBFacade.GetDataTable(DSquery);


            foreach (DataRow row in dataTable.Rows)
            {
                string q = @"UPDATE orderheader_v2 SET status = @status WHERE billtocompany = @billtocompany AND customerordernumber = @customerordernumber";

                var paramsA = new List<NpgsqlParameter>();
                // Raw DataRow values are passed as parameters, so a DBNull status or account is
                // sent as a database null.
                paramsA.Add(new NpgsqlParameter("@status", row["ORDER_STATUS"]));
                paramsA.Add(new NpgsqlParameter("@billtocompany", row["SELLTODEBNO"]));
                // Removes the ";" + account text from ORDERGUID to recover the order number:
                // "A123;C77" with SELLTODEBNO "C77" becomes "A123". Replace removes every
                // occurrence, and a DBNull account turns the pattern into ";" alone.
                paramsA.Add(new NpgsqlParameter("@customerordernumber", row["ORDERGUID"].ToString().Replace(";" + row["SELLTODEBNO"]?.ToString(), "")));

                // The result is not checked, so the entry below is deleted whether or not a header
                // matched.
                dBFacade.ExecuteScalarNpgSql(q, paramsA);


                String updateOneOrderStatusQuery = String.Format(@"DELETE FROM [DatahubSubscriber_Webapi].[dbo].[TransactionTable]
                                                            WHERE SourceTable = 'WebapiOrderStatus' AND SourceRowID = '{0}'", row["SourceRowID"]);
                dBFacade.ExecuteNonQuery(updateOneOrderStatusQuery, null, true);
            }
        }

        /// <summary>
        /// Sets the status of headers matching customer, order number and dataset.
        /// </summary>
        public void UpdateWebapiOrderStatusFromOrdernumber(string dataset, string customernumber, string ordernumber, string status, string[] confirmedItemnumbers)
        {
            DBFacade dBFacade = new DBFacade(false);

            string q = @"UPDATE orderheader_v2 SET status = @status WHERE billtocompany = @billtocompany AND customerordernumber = @customerordernumber AND dataset = @dataset";

            var paramsA = new List<NpgsqlParameter>();
            paramsA.Add(new NpgsqlParameter("@dataset", dataset));
            paramsA.Add(new NpgsqlParameter("@status", status));
            paramsA.Add(new NpgsqlParameter("@billtocompany", customernumber));
            paramsA.Add(new NpgsqlParameter("@customerordernumber", ordernumber));

            // No result is read; zero matched headers is not reported.
            dBFacade.ExecuteScalarNpgSql(q, paramsA);
        }



        /// <summary>
        /// Marks datahub lines as DELETED when their item number appears neither in the shipped
        /// list nor on the sales order, then flags the header as WMS-completed with the
        /// sales-entity order number. If the sales order cannot be loaded, the method returns
        /// without writing anything.
        /// </summary>
        public void UpdateWebapiWmscompletedFromOrdernumber(string clientstate, string customernumber, string ordernumber, 
            string salesentityOrdernumber, string[] shippedItemnumbers, string hqOrdernumber)
        {
            string[] BcItemnumbers;
            try
            {
                var orderFactory = new OrderFactory(clientstate);
                var bcSalesOrder = orderFactory.GetBcSalesOrderByOrderNo(hqOrdernumber);
                // lineObjectNumber values are later compared as strings against
                // orderline_v2.itemnumber.
                BcItemnumbers = bcSalesOrder.salesOrderLines.Select(x => x.lineObjectNumber).ToArray();
            }
            catch (Exception ex)
            {
                //when it crashes, skip it
                return;
            }
            //check for in-datahub deleted
            string q = $@"SELECT ol.id, ol.itemnumber FROM orderheader_v2 oh
                            JOIN orderline_v2 ol ON ol.orderheader_id = oh.id
                            WHERE oh.id = (SELECT id FROM orderheader_v2 WHERE customerordernumber = @ordernumber AND billtocompany = @billtocompany ORDER BY Timestamp desc LIMIT 1)";

            List<NpgsqlParameter> paramsA = new List<NpgsqlParameter>();
            paramsA.Add(new NpgsqlParameter("@ordernumber", ordernumber));
            paramsA.Add(new NpgsqlParameter("@billtocompany", customernumber));

            // Loads id and item number for every line of only the newest header (by Timestamp) for
            // this order and customer, so older duplicate headers keep their lines unchanged.
            DataTable dt = SqlHelper.GetDataTableNpgSql(q, ConnectionManager.GetWebapiConnection(), paramsA);

            if(dt.Rows.Count > 0)
            {
                Dictionary<int,string> idToItemnumber = new Dictionary<int, string>();
                foreach(DataRow dr in dt.Rows)
                {
                    // Keyed by line id; two lines may share an item number, since only the key
                    // must be unique.
                    idToItemnumber.Add(dr.Field<int>("id"), dr.Field<string>("itemnumber"));
                }

                // Set difference over item numbers, which also removes duplicates. Lines {A, B,
                // C}, shipped {A} and sales order {B} leave only C to be marked. A null shipped
                // array makes Except throw.
                var notShippedExceptionItemnumbers = idToItemnumber.Select(x => x.Value).Except(shippedItemnumbers).Except(BcItemnumbers).ToArray();
                for(int i = 0; i < notShippedExceptionItemnumbers.Length; i++)
                {
                    string itemnumber = notShippedExceptionItemnumbers[i];

                    //Updating linestatus to "deleted" in-datahub for the line
                    q = "UPDATE orderline_v2 SET linestatus = 'DELETED' WHERE id = @id";
                    paramsA = new List<NpgsqlParameter>();
                    // First picks the first line with that item number, so when two lines share
                    // one, only one of them is marked per call.
                    paramsA.Add(new NpgsqlParameter("@id", idToItemnumber.First(x => x.Value == itemnumber).Key));

                    SqlHelper.ExecuteNonQueryNpgSql(q, ConnectionManager.GetWebapiConnection(), paramsA);

                }
            }

            // Not limited to the newest header: every header with this customer and order number
            // is flagged. It also runs when no lines were found.
            q = "UPDATE orderheader_v2 SET wmscompleted = 1, ccordernumber = @ccordernumber WHERE billtocompany = @billtocompany AND customerordernumber = @customerordernumber ";

            paramsA = new List<NpgsqlParameter>();
            paramsA.Add(new NpgsqlParameter("@billtocompany", customernumber));
            paramsA.Add(new NpgsqlParameter("@customerordernumber", ordernumber));
            paramsA.Add(new NpgsqlParameter("@ccordernumber", salesentityOrdernumber));

            SqlHelper.ExecuteNonQueryNpgSql(q, ConnectionManager.GetWebapiConnection(), paramsA);
        }




        /// <summary>
        /// Finds orders still lacking shipping data and fills in parcel numbers, carrier name and
        /// SHIPPED status from the track-and-trace view. Candidates are WebAPI or Marketplace
        /// orders without a ccordernumber or in status IN_BC after a fixed cutoff, plus SHIPPED
        /// WebAPI orders without a shipped product. UNION ALL can list an order twice, and each
        /// copy is processed.
        /// </summary>
        public void CheckAndUpdateParcelnumberInfo()
        {

            string qq = @$"
								SELECT distinct h.store, h.customerordernumber, h.ccordernumber, h.billtocompany--, --h.timestamp
 from orderheader_v2 h
                join orderline_v2 l on h.id=l.orderheader_id
                where ordertype IN ('WebAPI', 'Marketplace') and (h.ccordernumber='' or h.status = 'IN_BC')
                and h.timestamp>'2026-06-01' --and parcelid is null and h.ccordernumber>''
								union all 
								
								SELECT distinct h.store, h.customerordernumber, h.ccordernumber, h.billtocompany--, --h.timestamp
								 FROM orderheader_v2 h WHERE ordertype = 'WebAPI' AND status = 'SHIPPED' AND shippedshippingproduct = '' 
								-- ORDER BY h.timestamp DESC --LIMIT 1000 OFFSET 0
								 	";

            DataTable dt0 = dBFacade.GetDataTableNpgSql(qq);
            foreach (DataRow row in dt0.Rows)
            {
                string ordernumber = row["ccordernumber"].ToString();
                string customerordernumber = row["customerordernumber"].ToString();
                var customerNumber = row["billtocompany"].ToString();
                var store = row["store"].ToString();
                DataTable dt2;
                // With a known ccordernumber the view is searched by Orderno; otherwise by
                // customer order number. Both require ParcelNumber to be non-null.
                if (!String.IsNullOrEmpty(ordernumber))
                {
                    var query2 = @$"SELECT  [Orderno]
                          ,ClientNumber
                          ,[Itemnumber]
                          ,[Height]
                          ,[Width]
                          ,[Length]
                          ,[PackagingWeight]
                          ,[ParcelNumber]
                          ,[Pro_name]
                          ,[Sub_name]
                          ,[URL]
                      FROM [DatahubMaster].[dbo].[vTabellaeTrackAndTrace]
                      WHERE Orderno='{ordernumber.Replace("'", "''")}' and CustomerNumber='{customerNumber.Replace("'", "''")}' 
											AND ParcelNumber IS NOT null";

                    dt2 = dBFacade.GetDataTable(query2);

                    // Keeps the last non-empty Orderno, which here usually equals the number
                    // searched for.
                    foreach (DataRow dr in dt2.Rows)
                    {
                        if (!String.IsNullOrEmpty(dr["Orderno"].ToString()))
                        {
                            ordernumber = dr["Orderno"].ToString();
                        }
                    }
                }
                else
                {
                    var query2 = @$"SELECT  [Orderno]
                          ,ClientNumber
                          ,[Itemnumber]
                          ,[Height]
                          ,[Width]
                          ,[Length]
                          ,[PackagingWeight]
                          ,[ParcelNumber]
                          ,[Pro_name]
                          ,[Sub_name]
                          ,[URL]
                      FROM [DatahubMaster].[dbo].[vTabellaeTrackAndTrace]
                      WHERE CustomerOrdernumber='{customerordernumber.Replace("'", "''")}' and CustomerNumber='{customerNumber.Replace("'", "''")}' 
											AND ParcelNumber IS NOT null";

                    dt2 = dBFacade.GetDataTable(query2);

                    // This is where an order without a ccordernumber gets one: the last non-empty
                    // Orderno among the found rows.
                    foreach (DataRow dr in dt2.Rows)
                    {
                        if (!String.IsNullOrEmpty(dr["Orderno"].ToString()))
                        {
                            ordernumber = dr["Orderno"].ToString();
                        }
                    }
                }

                Logging.GetInstance().LogInformation($"Checking orderno: {ordernumber}");

                // Orders with no tracked parcel are only logged and are retried on the next run.
                if (dt2.Rows.Count > 0)
                {
                    var qid = "select id from orderheader_v2 where billtocompany=@customernumber and customerordernumber = @customerordernumber";
                    List<NpgsqlParameter> pars2 = new List<NpgsqlParameter>();
                    pars2.Add(new NpgsqlParameter("@customernumber", customerNumber));
                    pars2.Add(new NpgsqlParameter("@customerordernumber", customerordernumber));

                    // If several headers match, only the first returned id receives line updates,
                    // while the header update below hits all of them.
                    var dt1 = dBFacade.GetDataTableNpgSql(qid, pars2);
                    if (dt1.Rows.Count > 0)
                    {
                        int orderheader_id = Convert.ToInt32(dt1.Rows[0][0]);
                        string parcelnumber = "";
                        string shippingproduct = "";
                        foreach (DataRow dr in dt2.Rows)
                        {

                            var parcelnumber0 = dr["ParcelNumber"].ToString();
                            var shippingproduct0 = dr["Sub_name"].ToString();
                            // Both values keep the last non-empty one seen: rows with carriers X
                            // then Y store Y as the shipped product.
                            if (!String.IsNullOrEmpty(shippingproduct0))
                            {
                                shippingproduct = shippingproduct0;
                            }
                            if (!String.IsNullOrEmpty(parcelnumber0))
                            {
                                parcelnumber = parcelnumber0;

                                // Each parcel row updates the lines with the same item number;
                                // rows with an empty parcel number are skipped.
                                var q = @"UPDATE orderline_v2 SET timestamp = NOW()::timestamp, parcelid = @parcelid , linestatus = @linestatus WHERE itemnumber = @itemnumber AND orderheader_id = @orderheader_id";

                                var paramsA = new List<NpgsqlParameter>();
                                paramsA.Add(new NpgsqlParameter("@parcelid", dr["ParcelNumber"].ToString()));
                                paramsA.Add(new NpgsqlParameter("@linestatus", "Shipped"));
                                paramsA.Add(new NpgsqlParameter("@itemnumber", dr["Itemnumber"].ToString()));
                                paramsA.Add(new NpgsqlParameter("@orderheader_id", orderheader_id));

                                dBFacade.ExecuteNonQueryNpgSql(q, paramsA);
                            }
                        }

                        // Runs whenever parcel rows exist, even if every parcel number was empty.
                        var q2 = @"UPDATE orderheader_v2
                                    SET wmscompleted = 1
                                       ,transporttimestamp = NOW()::timestamp
                                       ,ccordernumber = @ccordernumber
                                       ,status = @status
                                       ,shippedshippingproduct = @shippedshippingproduct
                                    WHERE billtocompany = @billtocompany
                                    AND customerordernumber = @customerordernumber";

                        var param2 = new List<NpgsqlParameter>();
                        param2.Add(new NpgsqlParameter("@billtocompany", customerNumber));
                        param2.Add(new NpgsqlParameter("@customerordernumber", customerordernumber));
                        param2.Add(new NpgsqlParameter("@ccordernumber", ordernumber));
                        param2.Add(new NpgsqlParameter("@status", "SHIPPED"));
                        param2.Add(new NpgsqlParameter("@shippedshippingproduct", shippingproduct));

                        // This write goes through SqlHelper on the web-API connection, while the
                        // line writes use dBFacade.
                        SqlHelper.ExecuteNonQueryNpgSql(q2, ConnectionManager.GetWebapiConnection(), param2);



                        // Must run after the per-item updates. It gives lines still without a
                        // parcelid the last parcel number seen: parcels P1 for A and P2 for B
                        // leave line C with P2. If no parcel number was non-empty, such lines get
                        // "".
                        q2 = @"UPDATE orderline_v2 SET timestamp = NOW()::timestamp, parcelid = @parcelid , linestatus = @linestatus WHERE parcelid IS NULL AND orderheader_id = @orderheader_id";

                        var params3 = new List<NpgsqlParameter>();
                        params3.Add(new NpgsqlParameter("@parcelid", parcelnumber));
                        params3.Add(new NpgsqlParameter("@linestatus", "Shipped"));
                        params3.Add(new NpgsqlParameter("@orderheader_id", orderheader_id));

                        dBFacade.ExecuteNonQueryNpgSql(q2, params3);
                    }
                }
            }
        }

        /// <summary>
        /// Fills in ccordernumber and wmscompleted for WebAPI headers that lack one. It searches
        /// the message store JSON for the customer order number and, when exactly one message
        /// matches, checks the activity table for a finished record. Everything else is only
        /// logged.
        /// </summary>
        public void MigrationCleanup()
        {
            var qq = $@"
						select distinct h.store, h.customerordernumber, h.ccordernumber, h.billtocompany from orderheader_v2 h
                join orderline_v2 l on h.id=l.orderheader_id
                where ordertype='WebAPI' and h.timestamp>'2025-02-01' and (h.ccordernumber ='' or h.ccordernumber is null) --and h.customerordernumber='10110942' 
						";

            var dt = dBFacade.GetDataTableNpgSql(qq);
            foreach (DataRow row in dt.Rows)
            {
                var customerordernumber = row["customerordernumber"].ToString();
                var customernumber = row["billtocompany"].ToString();

                // The pattern matches the number as a quoted JSON value after a colon, e.g.
                // :"10001"; TOP (10) caps the count checked below.
                var query = @$"SELECT TOP (10) [ID]
                          ,[BcMessageType]
                          ,[Timestamp]
                          ,[HQMessageKey]
                          ,[HQBcId]
                          ,[OrigMessageKey]
                          ,[OrigBcId]
                          ,[Json]
                          ,[Environment]
                          ,[externalRef]
                          ,[customerNo]
                      FROM [ValsaTor].[msgbroker].[BcMessageStorage]
                      WHERE Timestamp>'2025-02-01'
                      AND Json LIKE '%:""{customerordernumber.Replace("'", "''")}""%'";

                Logging.GetInstance().LogInformation("Looking for orderno: " + customerordernumber);
                var dt1 = dBFacade.GetDataTable(query);
                // Zero matches and two or more matches are both logged as not found, so an
                // ambiguous number is never written.
                if (dt1.Rows.Count == 1)
                {
                    // OrigMessageKey is taken as the order number used to look up the activity.
                    var bccordernumber = dt1.Rows[0]["OrigMessageKey"].ToString();

                    query = @$"SELECT TOP (1) *
                          FROM [DatahubMaster].[supplychain].[Activity]
                          WHERE Orderno='{bccordernumber.Replace("'", "''")}' AND FinishDate IS NOT null";

                    var dt2 = dBFacade.GetDataTable(query);
                    if (dt2.Rows.Count > 0)
                    {
                        Logging.GetInstance().LogInformation("Updateing orderno: " + customerordernumber);
                        var ccordernumber = dt1.Rows[0]["OrigMessageKey"].ToString();
                        var finishdate = dt2.Rows[0]["FinishDate"].ToString();
                        // The query already requires FinishDate IS NOT NULL, so a returned row
                        // normally gives 1; 0 stays only if the date converts to an empty string.
                        var wmscompleted = 0;
                        if (!String.IsNullOrEmpty(finishdate))
                        {
                            wmscompleted = 1;
                        }

                        // Updates every header with this customer order number and account, not
                        // just the one that produced the row.
                        var q = "UPDATE orderheader_v2 SET ccordernumber=@ccordernumber, wmscompleted=@wmscompleted WHERE customerordernumber = @customerordernumber and billtocompany=@billtocompany returning id";

                        var paramsA = new List<NpgsqlParameter>();
                        paramsA.Add(new NpgsqlParameter("@ccordernumber", ccordernumber));
                        paramsA.Add(new NpgsqlParameter("@billtocompany", customernumber));
                        paramsA.Add(new NpgsqlParameter("@customerordernumber", customerordernumber));
                        paramsA.Add(new NpgsqlParameter("@wmscompleted", wmscompleted));

                        var returnid = Convert.ToInt32(dBFacade.ExecuteScalarNpgSql(q, paramsA));
                    }
                    else
                    {
                        // No finished activity yet; the header stays without a ccordernumber and
                        // is picked up again on the next run.
                        Logging.GetInstance().LogInformation("Not yet invoiced: " + customerordernumber);
                    }
                }
                else
                {
                    Logging.GetInstance().LogInformation("Not found:" + customerordernumber);
                }
            }


        }
    }
}
