/*
 * Loads carrier setup from two external APIs into SQL Server staging tables, using only INSERT
 * statements that never delete or deduplicate earlier rows. ImportConsignorCarrierSetup reads
 * actor IDs from the database and asks the Consignor wrapper for each actor's carrier, subcarrier
 * and product tree and for its stacks. It writes every node through a private insert method queued
 * with Task.Run, and awaits those inserts before moving to the next actor. The constructor's
 * development flag picks the actor database and the _Development variant of every Consignor
 * staging table. TryImportCarrierSetup fetches one Shipmondo report and writes each country
 * combination in a fixed order: a product row, then service, field, parcel-field and package rows.
 * It raises and lowers the shared _ongoingInserts counter around each combination and polls it
 * before finishing.
 */
using ValsaTor.Consignment.Models.ConsignorAPI;
using ValsaTor.Consignment.Models.Shipmondo;
using CCUtilities;
using CCUtilities.Helpers;
using Serilog;
using Serilog.Sinks.ApplicationInsights.TelemetryConverters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValsaTor.Consignment
{
    /// <summary>
    /// Holds only the environment flag, its label and a shared counter, so one instance can run
    /// either import. Every statement goes through SqlHelper, and
    /// ConnectionManager.GetDatahubConnection() is called again for each one.
    /// </summary>
    public class ConsignmentBroker
    {
        /// <summary>
        /// Picks the database for the actor read and the _Development suffix for every Consignor
        /// staging table. The Shipmondo inserts ignore it and always target the same tables.
        /// </summary>
        private bool _isDevelopment;
        /// <summary>
        /// Used only in the console progress message. It holds one of two labels that match the
        /// flag.
        /// </summary>
        private string _environment = "";
        /// <summary>
        /// Read by TryImportCarrierSetup's polling loop. It is raised at the start of each
        /// Shipmondo combination chain and lowered at the end of
        /// InsertCarrierProductPackageEntryShipmondo. Every change to it goes through Interlocked.
        /// </summary>
        private int _ongoingInserts;

        /// <summary>
        /// This is the only place the flag is set, so every call on an instance reads from and
        /// writes to the same environment's tables.
        /// </summary>
        public ConsignmentBroker(bool isDevelopment)
        {
            _isDevelopment = isDevelopment;
        
            if (isDevelopment)
            {                
                _environment = "Development";
            }
            else
            {
                _environment = "Production";
            }
        }

        /// <summary>
        /// Handles actors one after another, in table order. For each actor it fetches the product
        /// tree and the stacks, queues one thread-pool insert per node, and awaits them all before
        /// calling the API for the next actor. A failed API call or insert ends the import by
        /// rethrowing, and rows already written stay in place.
        /// </summary>
        public async Task ImportConsignorCarrierSetup()
        {
            // One wrapper serves all actors. It receives the same development flag as this broker.
            ConsignorAPIRequestWrapper requestWrapper = new ConsignorAPIRequestWrapper(_isDevelopment);

            string sqlQuery = $@"SELECT [ActorID]
                            FROM [CCConsignment].[Consignor].[Actors]";

            // The two queries differ only in database name. Each insert method below chooses its
            // staging table from the same flag.
            if (_isDevelopment)
            {
                sqlQuery = $@"SELECT [ActorID]
                            FROM [CCConsignment_Development].[Consignor].[Actors]";
            }

            // Runs outside the try block with no parameters. An empty Actors table means no API
            // calls are made and the method returns without writing anything.
            var dataTable = SqlHelper.GetDataTableMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), null);

            try
            {
                // Shared by all actors and never cleared, so each WhenAll below also waits on
                // earlier actors' tasks, which have already finished. Example: one carrier with
                // two subcarriers, each holding one product with three services, queues 1 + 2 + 2
                // + 6 = 11 tasks for that actor.
                List<Task> tasks = new List<Task>();

                foreach (DataRow row in dataTable.Rows)
                {
                    // Field<int> throws if ActorID is DBNull, so every actor row needs a value
                    // there.
                    Console.WriteLine($"Importing carrier setup for ActorID {row.Field<int>("ActorID")} in {_environment} environment...");

                    // Awaited before any task for this actor is queued. A null response skips both
                    // the product tree and the stacks request for this actor.
                    var productsResponse = await requestWrapper.GetProducts(row.Field<int>("ActorID"));

                    if (productsResponse != null)
                    {
                        // A null Carriers list is walked as empty. The nested lists below are
                        // null-checked one by one instead.
                        foreach (ConsignorAPICarrier carrier in productsResponse.Carriers ?? Array.Empty<ConsignorAPICarrier>())
                        {
                            // Each lambda captures this iteration's row and carrier, and foreach
                            // variables are fresh per iteration, so queued tasks read the right
                            // values after the loop moves on. These tasks start at once and finish
                            // in any order, so a child row such as a subcarrier may be written
                            // before its carrier.
                            tasks.Add(Task.Run(() =>
                            {
                                InsertCarrierEntry(row.Field<int>("ActorID"), carrier.CarrierConceptID, carrier.CarrierCSID, carrier.CarrierFullName, carrier.CarrierShortName, carrier.CarrierIcon);
                            }));

                            // Subcarrier rows carry only the carrier CSID and not the actor ID. If
                            // two actors return the same carrier, each one writes its own copy of
                            // the subcarrier rows.
                            if (carrier.SubCarriers != null)
                            {
                                foreach (ConsignorAPISubCarrier subCarrier in carrier.SubCarriers)
                                {
                                    tasks.Add(Task.Run(() =>
                                    {
                                        InsertSubCarrierEntry(carrier.CarrierCSID, subCarrier.SubCarrierConceptID, subCarrier.SubCarrierCSID, subCarrier.SubCarrierName, subCarrier.SubCarrierIcon);
                                    }));

                                    if (subCarrier.Products != null)
                                    {
                                        foreach (ConsignorAPISubCarrierProduct product in subCarrier.Products)
                                        {
                                            // Product rows link to their subcarrier only through
                                            // its CSID. Services, detail groups and goods types
                                            // below link to the product CSID alone.
                                            tasks.Add(Task.Run(() =>
                                            {
                                                InsertSubCarrierProductEntry(subCarrier.SubCarrierCSID, product.ProductConceptID, product.ProductCSID, product.ProductName);

                                            }));

                                            if (product.Services != null)
                                            {
                                                foreach (ConsignorAPISubCarrierProductService service in product.Services)
                                                {
                                                    tasks.Add(Task.Run(() =>
                                                    {
                                                        // A null ServiceCode or GroupID is stored as NULL.
                                                        // ServiceID and ServiceName are passed exactly as
                                                        // returned.
                                                        InsertSubCarrierProductServiceEntry(product.ProductCSID, service.ServiceID, service.ServiceName, service.ServiceCode, service.GroupID);

                                                    }));
                                                }
                                            }
                                            if (product.DetailGroups != null)
                                            {
                                                foreach (ConsignorAPISubCarrierProductDetailGroup detailGroup in product.DetailGroups)
                                                {
                                                    // The four-argument call resolves to the overload
                                                    // that writes the detail-group table.
                                                    tasks.Add(Task.Run(() =>
                                                    {
                                                        InsertSubCarrierProductDetailGroupEntry(product.ProductCSID, detailGroup.DetailGroupID, detailGroup.Label, detailGroup.Listing);
                                                    }));

                                                    if (detailGroup.Details != null)
                                                    {
                                                        foreach (ConsignorAPISubCarrierProductDetailGroupDetail detail in detailGroup.Details)
                                                        {
                                                            // Same method name with five arguments, so overload
                                                            // resolution picks the variant that writes the
                                                            // details table. That row links the detail to both
                                                            // the product and its group.
                                                            tasks.Add(Task.Run(() =>
                                                            {
                                                                InsertSubCarrierProductDetailGroupEntry(product.ProductCSID, detailGroup.DetailGroupID, detail.DetailID, detail.Label, detail.DataType);
                                                            }));
                                                        }
                                                    }
                                                }
                                            }
                                            if (product.GoodsTypes != null)
                                            {
                                                foreach (ConsignorAPISubCarrierProductGoodsType goodsType in product.GoodsTypes)
                                                {
                                                    tasks.Add(Task.Run(() =>
                                                    {
                                                        // The three goods-type strings go straight into
                                                        // parameters, with no DBNull mapping.
                                                        InsertSubCarrierProductGoodsTypeEntry(product.ProductCSID, goodsType.GoodsTypeID, goodsType.GoodsTypeKey1, goodsType.GoodsTypeKey2, goodsType.GoodsTypeKeyword);
                                                    }));

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Requested only when the products response was non-null. It is sent after
                        // this actor's product tasks are queued, so stack inserts can overlap with
                        // them.
                        var stacksResponse = await requestWrapper.GetStacks(row.Field<int>("ActorID"));

                        if (stacksResponse != null)
                        {
                            // A missing Carriers, Subcarriers or Stacks list is walked as empty.
                            foreach (ConsignorAPIStacksCarrier carrier in stacksResponse?.Carriers ?? Array.Empty<ConsignorAPIStacksCarrier>())
                            {
                                foreach (ConsignorAPIStacksCarrierSubCarrier subCarrier in carrier.Subcarriers ?? Array.Empty<ConsignorAPIStacksCarrierSubCarrier>())
                                {
                                    foreach (ConsignorAPIStacksCarrierSubCarrierStack stack in subCarrier.Stacks ?? Array.Empty<ConsignorAPIStacksCarrierSubCarrierStack>())
                                    {
                                        // Apart from carriers, stacks are the only Consignor rows
                                        // that record the actor ID.
                                        tasks.Add(Task.Run(() =>
                                        {
                                            InsertStackEntry(row.Field<int>("ActorID"), subCarrier.SubcarrierCSID, stack.StackCSID, stack.StackName);
                                        }));
                                    }
                                }
                            }

                        }

                    }

                    // Waits for everything queued so far. WhenAll finishes only after every task
                    // has completed, so all started inserts run through. If any of them threw, the
                    // await then rethrows and the remaining actors are not imported.
                    await Task.WhenAll(tasks);
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, so the caller sees the original exception and its stack
                // trace.
                throw;
            }
        }

        /// <summary>
        /// Writes one carrier row for an actor. This runs on a pool thread and blocks it until the
        /// statement finishes.
        /// </summary>
        private void InsertCarrierEntry(int actorId, int? carrierConceptId, int carrierCSId, string carrierFullName, string carrierShortName, string carrierIcon)
        {
            string tableName = "[Carriers]";

            if (_isDevelopment)
            {
                tableName = "[Carriers_Development]";
            }

            // The table name is interpolated because SQL parameters cannot name a table. It only
            // ever comes from the two fixed literals above, while every value travels as a
            // parameter.
            string sqlQuery = @$"INSERT INTO [DatahubStaging].[consignor_stg].{tableName}
                                        ([Actors_ActorID]
                                        ,[CarrierConceptID]
                                        ,[CarrierCSID]             
                                        ,[CarrierFullName]
                                        ,[CarrierShortName]
                                        ,[CarrierIcon])
                                        VALUES
                                        (@actorId
                                        ,@carrierConceptID
                                        ,@carrierCSID
                                        ,@carrierFullName
                                        ,@carrierShortName
                                        ,@carrierIcon )";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@actorId", actorId));

            // A SqlParameter whose Value is null counts as not supplied, so nullable inputs are
            // mapped to DBNull.Value to store NULL instead. Example: a carrier with no concept ID
            // gets NULL in CarrierConceptID.
            if (carrierConceptId != null)
            {
                sqlParameters.Add(new SqlParameter("@carrierConceptID", carrierConceptId));

            }
            else
            {
                sqlParameters.Add(new SqlParameter("@carrierConceptID", DBNull.Value));
            }

            sqlParameters.Add(new SqlParameter("@carrierCSID", carrierCSId));
            // The names are not mapped to DBNull, so a null name would leave its parameter without
            // a value.
            sqlParameters.Add(new SqlParameter("@carrierFullName", carrierFullName));
            sqlParameters.Add(new SqlParameter("@carrierShortName", carrierShortName));

            if(carrierIcon != null)
            {
                sqlParameters.Add(new SqlParameter("@carrierIcon", carrierIcon));
            }
            else
            {
                sqlParameters.Add(new SqlParameter("@carrierIcon", DBNull.Value));
            }            

            SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
        }

        /// <summary>
        /// Follows the carrier insert's pattern, but the row is keyed by the parent carrier CSID
        /// instead of the actor ID.
        /// </summary>
        private void InsertSubCarrierEntry(int carrierCSId, int? subCarrierConceptId, int subCarrierCSId, string subCarrierName, string subCarrierIcon)
        {
            string tableName = "[CarrierSubCarriers]";

            if (_isDevelopment)
            {
                tableName = "[CarrierSubCarriers_Development]";
            }

			string sqlQuery = @$"INSERT INTO [DatahubStaging].[consignor_stg].{tableName}
			                            ([Carriers_CarrierCSID]
			                            ,[SubCarrierConceptID]
                                        ,[SubCarrierCSID]
			                            ,[SubCarrierName]
                                        ,[SubCarrierIcon])
			                            VALUES
			                            (@carrierCSID
			                            ,@subCarrierConceptID
                                        ,@subCarrierCSID
			                            ,@subCarrierName
                                        ,@subCarriericon )";

			List<SqlParameter> sqlParameters = new List<SqlParameter>();
			sqlParameters.Add(new SqlParameter("@carrierCSID", carrierCSId));

            // The concept ID and icon are the nullable fields here, and each is mapped to DBNull
            // when missing.
            if (subCarrierConceptId != null)
			{
                sqlParameters.Add(new SqlParameter("@subCarrierConceptID", subCarrierConceptId));

			}
			else
			{
				sqlParameters.Add(new SqlParameter("@subCarrierConceptID", DBNull.Value));
			}

            sqlParameters.Add(new SqlParameter("@subCarrierCSID", subCarrierCSId));
			sqlParameters.Add(new SqlParameter("@subCarrierName", subCarrierName));

			if (subCarrierIcon != null)
			{
				sqlParameters.Add(new SqlParameter("@subCarrierIcon", subCarrierIcon));
			}
			else
			{
				sqlParameters.Add(new SqlParameter("@subCarrierIcon", DBNull.Value));
			}

			SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
		}

        /// <summary>
        /// Product rows link to their subcarrier through its CSID. Only the concept ID may become
        /// NULL.
        /// </summary>
        private void InsertSubCarrierProductEntry(int subCarrierCSId, int? productConceptId, int productCSId, string productName)
        {
            string tableName = "[CarrierSubCarrierProducts]";

            if (_isDevelopment)
            {
                tableName = "[CarrierSubCarrierProducts_Development]";
            }

            string sqlQuery = @$"INSERT INTO [DatahubStaging].[consignor_stg].{tableName}
                                        ([CarrierSubCarriers_SubCarrierCSID]
                                        ,[ProductConceptID]
                                        ,[ProductCSID]
                                        ,[ProductName])
                                        VALUES
                                        (@subCarrierCSID
                                        ,@productConceptID
                                        ,@productCSID
                                        ,@productName )";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@subCarrierCSID", subCarrierCSId));

            if (productConceptId != null)
            {
                sqlParameters.Add(new SqlParameter("@productConceptID", productConceptId));

            }
            else
            {
                sqlParameters.Add(new SqlParameter("@productConceptID", DBNull.Value));
            }

            sqlParameters.Add(new SqlParameter("@productCSID", productCSId));
            sqlParameters.Add(new SqlParameter("@productName", productName));
            
            SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
        }

        /// <summary>
        /// Service rows link to the product CSID. ServiceCode and GroupID are the two values stored
        /// as NULL when missing.
        /// </summary>
        private void InsertSubCarrierProductServiceEntry(int productCSId, int serviceId, string serviceName, string serviceCode, int? groupId)
        {
            string tableName = "[CarrierSubCarrierProductServices]";

            if (_isDevelopment)
            {
                tableName = "[CarrierSubCarrierProductServices_Development]";
            }

            string sqlQuery = @$"INSERT INTO [DatahubStaging].[consignor_stg].{tableName}
                                        ([CarrierSubCarrierProducts_ProductCSID]
                                        ,[ServiceID]
                                        ,[ServiceName]
                                        ,[ServiceCode]
                                        ,[GroupID])
                                        VALUES
                                        (@productCSID
                                        ,@serviceID
                                        ,@serviceName
                                        ,@serviceCode
                                        ,@groupID )";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@productCSID", productCSId));
            sqlParameters.Add(new SqlParameter("@serviceID", serviceId));
            sqlParameters.Add(new SqlParameter("@serviceName", serviceName));

            if (serviceCode != null)
            {
                sqlParameters.Add(new SqlParameter("@serviceCode", serviceCode));

            }
            else
            {
                sqlParameters.Add(new SqlParameter("@serviceCode", DBNull.Value));
            }

            // Example: a null groupId gives NULL in GroupID, while a value such as 3 is sent as a
            // boxed int.
            if(groupId != null)
            {
                sqlParameters.Add(new SqlParameter("@groupID", groupId));
            }else
            {
                sqlParameters.Add(new SqlParameter("@groupID", DBNull.Value));
            }            

            SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
        }

        /// <summary>
        /// Detail-group row with no DBNull mapping, so label and listing are passed as they arrive.
        /// </summary>
        private void InsertSubCarrierProductDetailGroupEntry(int productCSId, int detailGroupId, string label, string listing)
        {
            string tableName = "[CarrierSubCarrierProductDetailGroups]";

            if (_isDevelopment)
            {
                tableName = "[CarrierSubCarrierProductDetailGroups_Development]";
            }

            string sqlQuery = @$"INSERT INTO [DatahubStaging].[consignor_stg].{tableName}
                                        ([CarrierSubCarrierProducts_ProductCSID]
                                        ,[DetailGroupID]
                                        ,[Label]
                                        ,[Listing])
                                        VALUES
                                        (@productCSID
                                        ,@detailGroupID
                                        ,@label
                                        ,@listing )";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@productCSID", productCSId));
            sqlParameters.Add(new SqlParameter("@detailGroupID", detailGroupId));
            sqlParameters.Add(new SqlParameter("@label", label));
            sqlParameters.Add(new SqlParameter("@listing", listing));        

            SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
        }

        /// <summary>
        /// Five-parameter overload of the method above. It writes the details table and records
        /// both the product CSID and the detail group ID.
        /// </summary>
        private void InsertSubCarrierProductDetailGroupEntry(int productCSId, int detailGroupId, int detailId, string label , int dataType)
        {
            string tableName = "[CarrierSubCarrierProductDetailGroupDetails]";

            if (_isDevelopment)
            {
                tableName = "[CarrierSubCarrierProductDetailGroupDetails_Development]";
            }

            string sqlQuery = @$"INSERT INTO [DatahubStaging].[consignor_stg].{tableName}
                            ([CarrierSubCarrierProducts_ProductCSID]
                            ,[CarrierSubCarrierProductDetailGroups_DetailGroupID]
                            ,[DetailID]
                            ,[Label]
                            ,[DataType])
                            VALUES
                            (@productCSID
                            ,@detailGroupID
                            ,@detailID
                            ,@label
                            ,@dataType )";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@productCSID", productCSId));
            sqlParameters.Add(new SqlParameter("@detailGroupID", detailGroupId));
            sqlParameters.Add(new SqlParameter("@detailID", detailId));
            sqlParameters.Add(new SqlParameter("@label", label));
            // DataType is stored as the int the API returned.
            sqlParameters.Add(new SqlParameter("@dataType", dataType));

            SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
        }

        /// <summary>
        /// One row per goods type under a product. The ID and the three strings are written as
        /// given.
        /// </summary>
        private void InsertSubCarrierProductGoodsTypeEntry(int productCSId, int goodsTypeId, string goodsTypeKey1, string goodsTypeKey2, string goodsTypeKeyword)
        {
            string tableName = "[CarrierSubCarrierProductGoodsTypes]";

            if (_isDevelopment)
            {
                tableName = "[CarrierSubCarrierProductGoodsTypes_Development]";
            }

            string sqlQuery = @$"INSERT INTO [DatahubStaging].[consignor_stg].{tableName}
                                        ([CarrierSubCarrierProducts_ProductCSID]
                                        ,[GoodsTypeID]
                                        ,[GoodsTypeKey1]
                                        ,[GoodsTypeKey2]
                                        ,[GoodsTypeKeyword])
                                        VALUES
                                        (@productCSID
                                        ,@goodsTypeID
                                        ,@goodsTypeKey1 
                                        ,@goodsTypeKey2
                                        ,@goodsTypeKeyword )";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@productCSID", productCSId));
            sqlParameters.Add(new SqlParameter("@goodsTypeID", goodsTypeId));
            sqlParameters.Add(new SqlParameter("@goodsTypeKey1", goodsTypeKey1));
            sqlParameters.Add(new SqlParameter("@goodsTypeKey2", goodsTypeKey2));
            sqlParameters.Add(new SqlParameter("@goodsTypeKeyword", goodsTypeKeyword));

            SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
        }

        /// <summary>
        /// Writes one stack row that links an actor to a subcarrier. It is called on a pool thread
        /// from the Consignor import.
        /// </summary>
        private void InsertStackEntry(int actorId, int subCarrierCSId, int stackCSId, string stackName)
        {
            Interlocked.Increment(ref _ongoingInserts);

            string tableName = "[Stacks]";

            if (_isDevelopment)
            {
                tableName = "[Stacks_Development]";
            }

            string sqlQuery = @$"INSERT INTO [DatahubStaging].[consignor_stg].{tableName}
                                        ([Actors_ActorID]
                                        ,[CarrierSubCarriers_SubCarrierCSID]
                                        ,[StackCSID]
                                        ,[StackName])
                                        VALUES
                                        (@actorId
                                        ,@subCarrierCSID
                                        ,@stackCSID
                                        ,@stackName )";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@actorId", actorId));
            sqlParameters.Add(new SqlParameter("@subCarrierCSID", subCarrierCSId));
            sqlParameters.Add(new SqlParameter("@stackCSID", stackCSId));
            sqlParameters.Add(new SqlParameter("@stackName", stackName));

            SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
        }

        /// <summary>
        /// Fetches the Shipmondo setup report once and walks it carrier by carrier, product by
        /// product and combination by combination, writing each combination's rows in turn. If the
        /// report cannot be fetched, the process exits with code 1 and nothing returns to the
        /// caller.
        /// </summary>
        public async Task TryImportCarrierSetup()
        {
            ShipmondoRequestWrapper requestWrapper = new ShipmondoRequestWrapper();

            // The out array is used only when the call returns true. Products and
            // CountryCombinations are walked without null checks, so a null list throws.
            if(requestWrapper.TryGetCarrierSetupReport(out ShipmondoCarrierSetupInformation[] setupInformation))
            {
                foreach(ShipmondoCarrierSetupInformation carrierSetup in setupInformation)
                {
                    foreach(ShipmondoCarrierSetupInformation.ShipmondoCarrierSetupProduct product in carrierSetup.Products)
                    {
                        foreach(ShipmondoCarrierSetupInformation.ShipmondoCarrierSetupCountryCombination countryCombination in product.CountryCombinations)
                        {
                            // The insert methods contain no await, so each call runs to completion
                            // on this thread before the next combination starts; a failed insert
                            // ends the import.
                            await InsertCarrierProductEntryShipmondo(carrierSetup.Code, carrierSetup.Name, product.Code, product.Name, product.ServicePointProduct, countryCombination);
                        }
                    }
                }

                // These inserts are not complete unless we wait for each one to finish. 
                while (_ongoingInserts > 0)
                {
                    // Blocks the current thread in one-second steps instead of awaiting, and
                    // checks the shared counter after each step.
                    Task.Delay(1000).GetAwaiter().GetResult();
                }

                Console.WriteLine("we are done.. maybe?");
                return;
            } 
            else
            {
                // Shut it down, importing required data failed for some reason.
                Environment.Exit(1);
            }            
        }

        /// <summary>
        /// Writes the combination's product row first, then passes the same carrier, product and
        /// country pair to four child inserts. The counter goes up here and down only at the end of
        /// the package insert, so a chain that completes leaves it where it was.
        /// </summary>
        private async Task InsertCarrierProductEntryShipmondo(string carrierCode, string carrierName, string productCode, string productName, bool servicePointRequired ,ShipmondoCarrierSetupInformation.ShipmondoCarrierSetupCountryCombination countryCombination)
        {
            // Raised before any statement runs, so the polling loop counts this chain from its
            // start.
            Interlocked.Increment(ref _ongoingInserts);

            // Unlike the Consignor tables, these table names are fixed and ignore the development
            // flag.
            string sqlQuery = @"INSERT INTO [Datahubstaging].[shipmondo_stg].[CarrierProducts]
                                       ([CarrierCode]
                                       ,[CarrierName]
                                       ,[ProductCode]
                                       ,[ProductName]
                                       ,[SenderCountryCode]
                                       ,[ReceiverCountryCode]
                                       ,[OwnAgreement]
                                       ,[CustomsRequired]
                                       ,[ServicePointRequired])
                                       VALUES
                                       (@carrierCode
                                       ,@carrierName
                                       ,@productCode
                                       ,@productName
                                       ,@senderCountryCode
                                       ,@receiverCountryCode
                                       ,@ownAgreement
                                       ,@customsRequired
                                       ,@servicePointRequired)";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@carrierCode", carrierCode));
            sqlParameters.Add(new SqlParameter("@carrierName", carrierName));
            sqlParameters.Add(new SqlParameter("@productCode", productCode));
            sqlParameters.Add(new SqlParameter("@productName", productName));
            // Example: one product with combinations for two sender/receiver pairs gives two
            // product rows, each with its own service, field, parcel-field and package rows.
            sqlParameters.Add(new SqlParameter("@senderCountryCode", countryCombination.SenderCountryCode));
            sqlParameters.Add(new SqlParameter("@receiverCountryCode", countryCombination.ReceiverCountryCode));
            sqlParameters.Add(new SqlParameter("@ownAgreement", countryCombination.OwnAgreementAvailable));
            sqlParameters.Add(new SqlParameter("@customsRequired", countryCombination.CustomsDeclarationRequired));
            // ServicePointRequired comes from the product, not the combination, so the same value
            // repeats for every combination of that product.
            sqlParameters.Add(new SqlParameter("@servicePointRequired", servicePointRequired));

            // Runs before the child inserts, so a failure here skips all four of them.
            SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);

            // These four calls run in the order written. Each is awaited, so it finishes before the
            // next one starts and a failed insert ends the import.
            await InsertCarrierProductServiceEntryShipmondo(carrierCode, productCode, countryCombination.SenderCountryCode, countryCombination.ReceiverCountryCode, countryCombination.AvailableServices, countryCombination.RequiredServices);

            // Optional fields are passed before required ones to match the parameter order. The
            // method itself writes the required rows first.
            await InsertCarrierProductFieldEntryShipmondo(carrierCode, productCode, countryCombination.SenderCountryCode, countryCombination.ReceiverCountryCode, 
                                                    countryCombination.OptionalFields, countryCombination.RequiredFields);

            // Same argument order as the field insert, but the rows go to the parcel-field table.
            await InsertCarrierProductParcelFieldEntryShipmondo(carrierCode, productCode, countryCombination.SenderCountryCode, countryCombination.ReceiverCountryCode,
                                                    countryCombination.OptionalParcelFields, countryCombination.RequiredParcelFields);

            // Last in the chain because it ends with the counter decrement.
            await InsertCarrierProductPackageEntryShipmondo(carrierCode, productCode, countryCombination.SenderCountryCode, countryCombination.ReceiverCountryCode, countryCombination.PackageTypes);
        }

        /// <summary>
        /// Writes one row per available service. Required services only set a flag, so a required
        /// code missing from the available list gets no row. Both arrays, and each service's
        /// RequiredFields, must be non-null.
        /// </summary>
        private async Task InsertCarrierProductServiceEntryShipmondo(string carrierCode, string productCode, string senderCountryCode, string receiverCountryCode,
                                                                    ShipmondoCarrierSetupInformation.ShipmondoCarrierSetupAvailableServices[] availableServices, ShipmondoCarrierSetupInformation.ShipmondoCarrierSetupRequiredServices[] requiredServices)
        {
            for (int i = 0; i < availableServices.Length; i++)
            {
                string serviceCode = availableServices[i].Code;
                string serviceName = availableServices[i].Name;
                bool serviceRequired = false;

                // Matched by Code alone. Example: available A and B with required B gives A a
                // false flag and B a true one.
                if(requiredServices.FirstOrDefault(x => x.Code == availableServices[i].Code) != null)
                {
                    serviceRequired = true;
                }

                // Builds a comma list by appending each name followed by a comma, then trims the
                // end. Example: weight and height give "weight," then "weight,height," and finally
                // "weight,height".
                string relatedshipmentFields = "";

                for (int j = 0; j < availableServices[i].RequiredFields.Length; j++)
                {
                    relatedshipmentFields += availableServices[i].RequiredFields[j] + ",";
                }
                // With no required fields the string stays empty and is stored as an empty string,
                // not NULL.
                if(relatedshipmentFields.Length > 0)
                    {
                        // TrimEnd removes every trailing comma, so a last field that is empty or
                        // ends in a comma is cut off as well.
                        relatedshipmentFields = relatedshipmentFields.TrimEnd(',');
                    }

                // The same query text is rebuilt on each pass. Only the parameter values change.
                string sqlQuery = @"INSERT INTO [Datahubstaging].[shipmondo_stg].[CarrierProductServices]
                                           ([CarrierCode]
                                           ,[ProductCode]
                                           ,[SenderCountryCode]
                                           ,[ReceiverCountryCode]
                                           ,[ServiceCode]
                                           ,[ServiceName]
                                           ,[ServiceRequired]
                                           ,[RelatedShipmentFields])
                                           VALUES
                                           (@carrierCode
                                           ,@productCode
                                           ,@senderCountryCode
                                           ,@receiverCountryCode
                                           ,@serviceCode
                                           ,@serviceName
                                           ,@serviceRequired
                                           ,@relatedShipmentFields )";

                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@carrierCode", carrierCode));
                sqlParameters.Add(new SqlParameter("@productCode", productCode));
                sqlParameters.Add(new SqlParameter("@senderCountryCode", senderCountryCode));
                sqlParameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
                sqlParameters.Add(new SqlParameter("@serviceCode", serviceCode));
                sqlParameters.Add(new SqlParameter("@serviceName", serviceName));
                sqlParameters.Add(new SqlParameter("@serviceRequired", serviceRequired));
                sqlParameters.Add(new SqlParameter("@relatedShipmentFields", relatedshipmentFields));

                // One statement per service, each finishing before the next index.
                SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
            }

        }

        /// <summary>
        /// Writes the required field names first with FieldRequired true, then the optional ones
        /// with false. A name in both arrays gets two rows, one with each flag. Either array may be
        /// empty.
        /// </summary>
        private async Task InsertCarrierProductFieldEntryShipmondo(string carrierCode, string productCode, string senderCountryCode, string receiverCountryCode,
                                                                string[] optionalFields, string[] requiredFields)
        {
            for (int i = 0; i < requiredFields.Length; i++)
            {
                string sqlQuery = @"INSERT INTO [Datahubstaging].[shipmondo_stg].[CarrierProductFields]
                                           ([CarrierCode]
                                           ,[ProductCode]
                                           ,[SenderCountryCode]
                                           ,[ReceiverCountryCode]
                                           ,[FieldName]
                                           ,[FieldRequired])
                                           VALUES
                                           (@carrierCode
                                           ,@productCode
                                           ,@senderCountryCode
                                           ,@receiverCountryCode
                                           ,@fieldName
                                           ,@fieldRequired )";

                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@carrierCode", carrierCode));
                sqlParameters.Add(new SqlParameter("@productCode", productCode));
                sqlParameters.Add(new SqlParameter("@senderCountryCode", senderCountryCode));
                sqlParameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
                sqlParameters.Add(new SqlParameter("@fieldName", requiredFields[i]));
                // The flag value is the only difference between this loop and the optional one
                // below.
                sqlParameters.Add(new SqlParameter("@fieldRequired", true));

                SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
            }

            for (int i = 0; i < optionalFields.Length; i++)
            {
                string sqlQuery = @"INSERT INTO [Datahubstaging].[shipmondo_stg].[CarrierProductFields]
                                           ([CarrierCode]
                                           ,[ProductCode]
                                           ,[SenderCountryCode]
                                           ,[ReceiverCountryCode]
                                           ,[FieldName]
                                           ,[FieldRequired])
                                           VALUES
                                           (@carrierCode
                                           ,@productCode
                                           ,@senderCountryCode
                                           ,@receiverCountryCode
                                           ,@fieldName
                                           ,@fieldRequired )";

                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@carrierCode", carrierCode));
                sqlParameters.Add(new SqlParameter("@productCode", productCode));
                sqlParameters.Add(new SqlParameter("@senderCountryCode", senderCountryCode));
                sqlParameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
                sqlParameters.Add(new SqlParameter("@fieldName", optionalFields[i]));
                sqlParameters.Add(new SqlParameter("@fieldRequired", false));

                SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
            }

        }

        /// <summary>
        /// Same shape as the field insert but for parcel fields: required rows come first with
        /// true, then optional rows with false, all in the parcel-field table.
        /// </summary>
        private async Task InsertCarrierProductParcelFieldEntryShipmondo(string carrierCode, string productCode, string senderCountryCode, string receiverCountryCode,
                                                                string[] optionalParcelFields, string[] requiredParcelFields)
        {
            for (int i = 0; i < requiredParcelFields.Length; i++)
            {
                string sqlQuery = @"INSERT INTO [Datahubstaging].[shipmondo_stg].[CarrierProductParcelFields]
                                           ([CarrierCode]
                                           ,[ProductCode]
                                           ,[SenderCountryCode]
                                           ,[ReceiverCountryCode]
                                           ,[ParcelFieldName]
                                           ,[ParcelFieldRequired])
                                           VALUES
                                           (@carrierCode
                                           ,@productCode
                                           ,@senderCountryCode
                                           ,@receiverCountryCode
                                           ,@parcelFieldName
                                           ,@parcelFieldRequired)";

                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@carrierCode", carrierCode));
                sqlParameters.Add(new SqlParameter("@productCode", productCode));
                sqlParameters.Add(new SqlParameter("@senderCountryCode", senderCountryCode));
                sqlParameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
                sqlParameters.Add(new SqlParameter("@parcelFieldName", requiredParcelFields[i]));
                // The flag value is the only difference between this loop and the optional one
                // below.
                sqlParameters.Add(new SqlParameter("@parcelFieldRequired", true));

                SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
            }

            for (int i = 0; i < optionalParcelFields.Length; i++)
            {
                string sqlQuery = @"INSERT INTO [Datahubstaging].[shipmondo_stg].[CarrierProductParcelFields]
                                           ([CarrierCode]
                                           ,[ProductCode]
                                           ,[SenderCountryCode]
                                           ,[ReceiverCountryCode]
                                           ,[ParcelFieldName]
                                           ,[ParcelFieldRequired])
                                           VALUES
                                           (@carrierCode
                                           ,@productCode
                                           ,@senderCountryCode
                                           ,@receiverCountryCode
                                           ,@parcelFieldName
                                           ,@parcelFieldRequired )";

                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@carrierCode", carrierCode));
                sqlParameters.Add(new SqlParameter("@productCode", productCode));
                sqlParameters.Add(new SqlParameter("@senderCountryCode", senderCountryCode));
                sqlParameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
                sqlParameters.Add(new SqlParameter("@parcelFieldName", optionalParcelFields[i]));
                sqlParameters.Add(new SqlParameter("@parcelFieldRequired", false));

                SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
            }

        }

        /// <summary>
        /// Writes one row per package type with its code and description. An empty array writes
        /// nothing but still reaches the decrement at the end.
        /// </summary>
        private async Task InsertCarrierProductPackageEntryShipmondo(string carrierCode, string productCode, string senderCountryCode, string receiverCountryCode,
                                                        ShipmondoCarrierSetupInformation.ShipmondoCarrierSetupPackageTypes[] packageTypes)
        {
            for (int i = 0; i < packageTypes.Length; i++)
            {
                string sqlQuery = @"INSERT INTO [Datahubstaging].[shipmondo_stg].[CarrierProductPackages]
                                           ([CarrierCode]
                                           ,[ProductCode]
                                           ,[SenderCountryCode]
                                           ,[ReceiverCountryCode]
                                           ,[PackageCode]
                                           ,[PackageDescription])
                                           VALUES
                                           (@carrierCode
                                           ,@productCode
                                           ,@senderCountryCode
                                           ,@receiverCountryCode
                                           ,@packageCode
                                           ,@packageDescription )";

                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@carrierCode", carrierCode));
                sqlParameters.Add(new SqlParameter("@productCode", productCode));
                sqlParameters.Add(new SqlParameter("@senderCountryCode", senderCountryCode));
                sqlParameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
                sqlParameters.Add(new SqlParameter("@packageCode", packageTypes[i].Code));
                sqlParameters.Add(new SqlParameter("@packageDescription", packageTypes[i].Description));

                // Each package row is written before the next index, so every package row exists
                // by the time the counter drops.
                SqlHelper.ExecuteNonQueryMsSql(sqlQuery, ConnectionManager.GetDatahubConnection(), sqlParameters);
            }

            // This runs only if every insert above succeeded. An exception anywhere in this
            // combination's chain skips it and ends the import before it waits on the counter.
            Interlocked.Decrement(ref _ongoingInserts);
        }
    }
}
