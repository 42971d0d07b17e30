/*
 * Routes the program's database reads and writes through one class, choosing between SQL Server
 * and PostgreSQL by the operating system that WhereAmI reports. The SqlParameter-based helpers
 * (GetDataTable, ExecuteNonQuery, ExecuteScalar, ExecuteNonQueryReturnID) use the connection from
 * GetDatahubConnection when running on Windows. Off Windows, GetDataTable converts its parameters
 * and runs the same SQL text through Npgsql, while the write helpers return 0 without touching a
 * database. The NpgSql-suffixed methods use GetWebapiConnection whatever the platform. The
 * message, payment and shipment methods further down build T-SQL text and hand it to these
 * helpers, so their effect depends on the Windows path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

using ValsaTor.BC.Models.Responses;
using ValsaTor.Connections;
using ValsaTor.Payment.Models;
using Npgsql;
namespace ValsaTor.Helpers
{
    /// <summary>
    /// Database helper/facade for all CRUD operations.
    /// </summary>
    public class DBFacade
    {
        /// <summary>
        /// Supplies connections to every helper; each call asks it for a connection instead of
        /// keeping one on the instance, and the Windows helpers dispose what they receive through a
        /// using declaration.
        /// </summary>
        private readonly ConnectionManager conn;
        /// <summary>
        /// Stored with its square brackets so it can be concatenated directly in front of a schema
        /// and table name, as LogSalesCommentLines does; the constructor is the only place that
        /// chooses between the normal and the development name.
        /// </summary>
        private readonly string ConsignmentDatabaseName;
        /// <summary>
        /// Not touched by isDevelopment; LogBCWarehouseShipment and LogAIDatabaseRelation prefix
        /// their tables with it, while most other methods write the database name into their SQL
        /// text directly.
        /// </summary>
        private readonly string ValsaTorDatabaseName;

        /// <summary>
        /// isDevelopment only redirects the consignment database, so comment lines written by
        /// LogSalesCommentLines go to the development copy while every other table in this class
        /// stays the same.
        /// </summary>
        public DBFacade(bool isDevelopment = false)
        {
            this.conn = new ConnectionManager();
            this.ConsignmentDatabaseName = "[CCConsignment]";
            this.ValsaTorDatabaseName = "[ValsaTor]";
            if (isDevelopment)
            {
                this.ConsignmentDatabaseName = "[CCConsignment_Development]";
            }
        }

        /// <summary>
        /// Runs a query and returns its rows as a DataTable. On Windows the caller's SqlParameter
        /// objects are attached to a SQL Server command. Elsewhere each parameter's name and value
        /// are copied into an NpgsqlParameter and the same SQL text runs on PostgreSQL, so the text
        /// has to be valid for whichever server the host reaches. Unlike the write helpers, this
        /// method catches no exceptions, so connection or query errors reach the caller.
        /// </summary>
        public DataTable GetDataTable(string sql, List<SqlParameter>? parameters = null)
        {
            if (WhereAmI() == OperatingEnvironment.WorkingOnPrem)
            {
                using SqlConnection connection = this.conn.GetDatahubConnection();
                var dataTable = new DataTable();
                var command = new SqlCommand(sql, connection);
                // Ten minutes (600 seconds) instead of the provider default, giving long reads
                // time to finish before the command is cancelled.
                command.CommandTimeout = 600;
                if (parameters != null)
                {
                    // The SqlParameter instances are added as they are, and an SqlParameter can
                    // belong to only one SqlParameterCollection at a time, so passing the same
                    // list to a second call throws ArgumentException while the first command still
                    // holds it.
                    foreach (var parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }

                // Opened only when closed, because calling Open on an already open connection
                // throws InvalidOperationException.
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }

                var adapter = new SqlDataAdapter(command);
                // Fill reads every row of the first result set into the table, creating its
                // columns from the result's schema.
                adapter.Fill(dataTable);
                // Closed before the using block disposes it; the table is already fully populated,
                // so its rows stay usable after the connection is gone.
                connection.Close();
                adapter.Dispose();
                return dataTable;
            }
            else
            {
                if (WhereAmI() == OperatingEnvironment.WalkingInClouds)
                {
                    // Only the name and value are carried over; SqlDbType, size and direction are
                    // dropped, so Npgsql infers each type from the value's runtime type, for
                    // example an int value 5 is sent as an integer.
                    var npgsqlparameters = new List<NpgsqlParameter>();
                    if (parameters != null)
                    {
                        foreach (var parameter in parameters)
                        {
                            // The name keeps whatever prefix the caller used, so a SqlParameter
                            // named "@id" becomes an NpgsqlParameter named "@id" with the same
                            // value.
                            var x = new NpgsqlParameter(parameter.ParameterName, parameter.Value);
                            npgsqlparameters.Add(x);
                        }
                    }

                    using var connection = this.conn.GetWebapiConnection();
                    var dataTable = new DataTable();
                    var command = new NpgsqlCommand(sql, connection);
                    // Same ten-minute limit as the SQL Server branch.
                    command.CommandTimeout = 600;
                    if (npgsqlparameters?.Count > 0)
                    {
                        foreach (var parameter in npgsqlparameters)
                        {
                            command.Parameters.Add(parameter);
                        }
                    }

                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // Fill here behaves as on the SQL Server side: the first result set becomes
                    // the table's rows and columns.
                    var adapter = new NpgsqlDataAdapter(command);
                    adapter.Fill(dataTable);
                    connection.Close();
                    adapter.Dispose();
                    return dataTable;
                }
            }

            // Returned for any environment value other than the two tested above; callers that
            // read Rows directly would then fail on the null table.
            return null;
        }

        /// <summary>
        /// PostgreSQL-only read that uses GetWebapiConnection regardless of WhereAmI. Any exception
        /// while building the command or reading rows is swallowed and turned into null, so callers
        /// must check for null before reading Rows; a query that matches nothing returns an empty
        /// table, not null.
        /// </summary>
        public DataTable? GetDataTableNpgSql(string sql, List<NpgsqlParameter>? parameters = null)
        {
            var dataTable = new DataTable();

            try
            {
                // No CommandTimeout is set, so the Npgsql default applies here rather than the ten
                // minutes GetDataTable uses.
                var command = new NpgsqlCommand(sql, this.conn.GetWebapiConnection());
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }

                // CloseConnection ties the connection to the reader: DataTable.Load consumes and
                // closes the reader, which in turn closes the connection.
                dataTable.Load(command.ExecuteReader(CommandBehavior.CloseConnection));
                return dataTable;
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Executes a statement and returns the affected-row count SQL Server reports. On Windows
        /// any failure is caught: when logError is true the exception message and the full SQL text
        /// are logged, and 0 is returned, so callers cannot tell a failure from a statement that
        /// matched no rows. Off Windows nothing runs and 0 is returned.
        /// </summary>
        public int ExecuteNonQuery(string sql, List<SqlParameter>? parameters = null, bool logError = true)
        {
            if (WhereAmI() == OperatingEnvironment.WorkingOnPrem)
            {
                using SqlConnection connection = this.conn.GetDatahubConnection();
                try
                {
                    var command = new SqlCommand(sql, connection);
                    command.CommandTimeout = 3600; // One hour to handle larger datasets
                    if (parameters != null)
                    {
                        foreach (var parameter in parameters)
                        {
                            command.Parameters.Add(parameter);
                        }
                    }

                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }

                    // For batched text, such as an INSERT followed by a SELECT, this is the count
                    // of rows changed by the data-modifying statements; the SELECT adds nothing to
                    // it.
                    var rowsaffected = command.ExecuteNonQuery();
                    connection.Close();
                    return rowsaffected;
                }
                catch (Exception ex)
                {
                    if (logError)
                    {
                        // The second entry records the whole statement text, including any values
                        // spliced into it, so the failing SQL can be found in the log.
                        Logging.GetInstance().LogError("ExecuteNonQuery: " + ex.Message, string.Empty);
                        Logging.GetInstance().LogError("ExecuteNonQuery: " + sql, string.Empty);
                    }

                    // Closed explicitly before the using block disposes the connection, so the 0
                    // return leaves no open connection behind.
                    connection.Close();
                    return 0;
                }
            }

            // There is no PostgreSQL fallback here, so on a non-Windows host every write method in
            // this class that ends in this helper silently does nothing.
            return 0;
        }

        /// <summary>
        /// PostgreSQL counterpart of ExecuteNonQuery that uses GetWebapiConnection on any platform.
        /// It neither logs nor swallows errors: the connection is closed and the exception is
        /// rethrown, so failures reach the caller. There is no Open call, so the code relies on the
        /// connection manager returning a connection that is already open.
        /// </summary>
        public int ExecuteNonQueryNpgSql(string sql, List<NpgsqlParameter>? parameters = null)
        {
            var conn = this.conn.GetWebapiConnection();
            try
            {
                var command = new NpgsqlCommand(sql, conn);
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }

                // Returns the number of rows Npgsql reports as changed by the statement.
                var rowsaffected = command.ExecuteNonQuery();
                conn.Close();
                return rowsaffected;
            }
            catch (Exception ex)
            {
                // Closed before the rethrow so a failed statement does not leave the connection
                // open.
                conn.Close();
                throw ex;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, null when there are no rows, or DBNull.Value
        /// when that value is SQL NULL. On a caught failure, or when not on Windows, it returns a
        /// boxed int 0 rather than null, so a 0 result may also be a real zero from the query.
        /// </summary>
        public object? ExecuteScalar(string sql, List<SqlParameter>? parameters = null, bool logError = true)
        {
            if (WhereAmI() == OperatingEnvironment.WorkingOnPrem)
            {
                using SqlConnection connection = this.conn.GetDatahubConnection();
                try
                {
                    var command = new SqlCommand(sql, connection);
                    // Ten-minute limit, the same as GetDataTable; only ExecuteNonQuery allows an
                    // hour.
                    command.CommandTimeout = 600;
                    if (parameters != null)
                    {
                        foreach (var parameter in parameters)
                        {
                            command.Parameters.Add(parameter);
                        }
                    }

                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }

                    // Only the first column of the first row is read; any further rows or columns
                    // the query returns are discarded.
                    var result = command.ExecuteScalar();
                    connection.Close();
                    return result;
                }
                catch (Exception ex)
                {
                    if (logError)
                    {
                        // These entries use the "ExecuteNonQuery:" prefix, so scalar failures
                        // appear under that label in the log.
                        Logging.GetInstance().LogError("ExecuteNonQuery: " + ex.Message, string.Empty);
                        Logging.GetInstance().LogError("ExecuteNonQuery: " + sql, string.Empty);
                    }

                    connection.Close();
                    return 0;
                }
            }

            return 0;
        }

        /// <summary>
        /// PostgreSQL scalar read through GetWebapiConnection on any platform; like
        /// ExecuteNonQueryNpgSql it closes the connection and rethrows on failure, and it returns
        /// null when the query yields no rows.
        /// </summary>
        public object? ExecuteScalarNpgSql(string sql, List<NpgsqlParameter>? parameters = null)
        {
            var conn = this.conn.GetWebapiConnection();
            try
            {
                var command = new NpgsqlCommand(sql, conn);
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }

                // The first column of the first row, or null if the query returned nothing.
                var result = command.ExecuteScalar();
                conn.Close();
                return result;
            }
            catch (Exception ex)
            {
                conn.Close();
                throw ex;
            }
        }


        public int ExecuteNonQueryReturnID(string sql, List<SqlParameter>? parameters = null, bool logError = true)
        {
            if (WhereAmI() == OperatingEnvironment.WorkingOnPrem)
            {
                using SqlConnection connection = this.conn.GetDatahubConnection();
                try
                {
                    var command = new SqlCommand(sql, connection);
                    command.CommandTimeout = 600;
                    if (parameters != null)
                    {
                        foreach (var parameter in parameters)
                        {
                            command.Parameters.Add(parameter);
                        }
                    }

                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }

                    // An INSERT produces no result set, so the first value read is the one
                    // produced by the trailing SELECT.
                    var d = command.ExecuteScalar();
                    connection.Close();
                    // @@identity comes back as a decimal; a DBNull value makes Convert.ToInt32
                    // throw InvalidCastException and an identity above int.MaxValue throws
                    // OverflowException, and both are caught below and returned as 0.
                    return Convert.ToInt32(d);
                }
                catch (Exception ex)
                {
                    if (logError)
                    {
                        // The first entry names this method; the SQL text entry that follows uses
                        // the "ExecuteNonQuery:" prefix.
                        Logging.GetInstance().LogError("ExecuteNonQueryReturnID: " + ex.Message, string.Empty);
                        Logging.GetInstance().LogError("ExecuteNonQuery: " + sql, string.Empty);
                    }

                    connection.Close();
                    return 0;
                }
            }

            return 0;
        }

        /// <summary>
        /// Deletes the transaction rows matching a source table and source row id and returns the
        /// count. Off Windows it throws instead of returning 0 the way the helpers do.
        /// </summary>
        public int DeleteDatahubEntryRecord(int DataRowId, string SourceTable)
        {
            if (WhereAmI() == OperatingEnvironment.WorkingOnPrem)
            {
                // Single quotes in SourceTable are doubled, so O'Brien becomes 'O''Brien' in the
                // statement; a null SourceTable becomes an empty string between the quotes, and
                // the int DataRowId goes in unquoted.
                var sql = $"DELETE FROM [DatahubSubscriber_ShippingBroker].[dbo].[TransactionTable] WHERE SOURCETABLE = '{SourceTable?.Replace("'", "''")}' AND SourceRowId = {DataRowId}";
                return this.ExecuteNonQuery(sql);
            }
            else
            {
                // A plain Exception with a fixed message; callers on non-Windows hosts have to
                // catch it.
                throw new Exception("This function only works onprem");
            }
        }

        /// <summary>
        /// Writes one payment log row built from status plus the caller's system names and
        /// exception details, and returns ExecuteNonQuery's count: 1 when the row is written, 0 on
        /// a logged failure. Throws on a non-Windows host.
        /// </summary>
        public int LogPaymentEntryRecord(PaymentBrokerStatus status, string fromSystem, string toSystem, string exceptionMessage, string exceptionStacktrace)
        {
            if (WhereAmI() == OperatingEnvironment.WorkingOnPrem)
            {
                var sql = @"INSERT INTO [DatahubSubscriber_PaymentBroker].[dbo].[TransactionLog]
                (             [FromSystem]
                             ,[ToSystem]
                             ,[PSP]
                             ,[BrokerStatusCode]
                             ,[BrokerStatusMessage]
                             ,[BrokerStatusReason]
                             ,[PSPStatusCode]
                             ,[PSPStatusMessage]
                             ,[PSPStatusReason]
                             ,[TransactionID]
                             ,[OrderNumber]
                             ,[ManualResentBy]
                             ,[OutDoc]
                             ,[InDoc]
                             ,[ExceptionMessage]
                             ,[ExceptionStackTrace]
                             ,[ReservedAmount]
                             ,[CapturedAmount]
                             ,[RefundedAmount]
                             ,[FeeAmount]
                             ,[Currency]
                             ,[EndpointName]
                             ,[TestMode]
                             ,[RequestedAmount]
                             ,[Dataset]
                             ,SubPaymentProvider)
                Values(
                            @fromSystem
                            ,@toSystem
                            ,@psp
                            ,@brokerStatusCode
                            ,@brokerStatusMessage
                            ,@brokerStatusReason
                            ,@pspStatusCode
                            ,@pspStatusMessage
                            ,''
                            ,@transactionID
                            ,@orderNumber
                            ,''
                            ,@outDoc
                            ,@inDoc
                            ,@exceptionMessage
                            ,@exceptionStackTrace
                            ,@reservedAmount
                            ,@capturedAmount
                            ,@refundedAmount
                            ,@feeAmount
                            ,@currency
                            ,@endpointName
                            ,@testMode
                            ,@requestedAmount
                            ,@dataset
                            ,@subPaymentProvider

                    )";
                // Every value goes through StringParameter, so amounts and the test flag are sent
                // as their ToString text and nulls become empty strings. The PSPStatusReason and
                // ManualResentBy columns get the literal '' in the VALUES list.
                var parameters = new List<SqlParameter>
                {
                    StringParameter("@fromSystem", fromSystem),
                    StringParameter("@toSystem", toSystem),
                    StringParameter("@psp", status.PaymentServiceProvider),
                    StringParameter("@brokerStatusCode", status.BrokerStatusCode),
                    StringParameter("@brokerStatusMessage", status.BrokerStatusText),
                    StringParameter("@brokerStatusReason", status.BrokerStatusReason),
                    StringParameter("@pspStatusCode", status.PSPErrorCode),
                    StringParameter("@pspStatusMessage", status.PSPErrorMessage),
                    StringParameter("@transactionID", status.TransactionID),
                    StringParameter("@orderNumber", status.OrderNumber),
                    StringParameter("@outDoc", status.OutDoc),
                    StringParameter("@inDoc", status.InDoc),
                    StringParameter("@exceptionMessage", exceptionMessage),
                    StringParameter("@exceptionStackTrace", exceptionStacktrace),
                    StringParameter("@reservedAmount", status.ReservedAmount),
                    StringParameter("@capturedAmount", status.CapturedAmount),
                    StringParameter("@refundedAmount", status.RefundedAmount),
                    StringParameter("@feeAmount", status.FeeAmount),
                    StringParameter("@currency", status.Currency),
                    StringParameter("@endpointName", status.EndpointName),
                    StringParameter("@testMode", status.TestProd),
                    StringParameter("@requestedAmount", status.RequestedAmount),
                    StringParameter("@dataset", status.Dataset),
                    StringParameter("@subPaymentProvider", status.SubPaymentProvider)
                };
                // List order does not matter because SQL Server binds by name, but each name must
                // match a placeholder in the text above; a missing one makes the statement fail,
                // which ExecuteNonQuery logs and turns into 0.
                return this.ExecuteNonQuery(sql, parameters);
            }
            else
            {
                // Same Windows-only guard as DeleteDatahubEntryRecord.
                throw new Exception("This function only works onprem");
            }
        }







        /// <summary>
        /// Inserts one row into the message table and returns its identity, or 0 as described for
        /// ExecuteNonQueryReturnID. Values are spliced into the SQL with their single quotes
        /// doubled. Every argument except destination is dereferenced, so a null one throws
        /// NullReferenceException before any SQL runs, while a null destination is stored as an
        /// empty string.
        /// </summary>
        public int InsertMessageBrokerMessage(string messageType,
                                            string fromSystem,
                                            string toSystem,
                                            string Environment,
                                            string inMessage,
                                            string filename,
                                            string gatewayStatus,
                                            string broker,
                                            string keyvalue1,
                                            string keyvalue2,
                                            string destination,
                                            string webhookChannel,
                                            string resource)
        {
            // Logged first, with keyvalue1 as the second argument, so the entry appears even when
            // building the SQL then throws.
            Logging.GetInstance().LogInformation("Starting InsertMessageBrokerMessage", keyvalue1);
            // Doubling example: a filename a'b.xml is written as 'a''b.xml' and stored as a'b.xml.
            // The resource argument lands in the BcMessageKey column.
            var sql = $@"INSERT INTO [ValsaTor].[msgbroker].[Message]
                        (      [MessageType]			
                              ,[FromSystem]				
                              ,[ToSystem]				
                              ,[Environment]			
                              ,[InMessage]				
                              ,[Filename]				
                              ,[GatewayStatus]			
                              ,[Broker]					
                              ,[Keyvalue1]				
                              ,[Keyvalue2]
                                ,[Destination]
                                ,[WebhookChannel]
                                ,[BcMessageKey]
	                          )
	                          VALUES(
	                           '{messageType.Replace("'", "''")}'
	                          ,'{fromSystem.Replace("'", "''")}'
	                          ,'{toSystem.Replace("'", "''")}'
	                          ,'{Environment.Replace("'", "''")}'
	                          ,'{inMessage.Replace("'", "''")}'
	                          ,'{filename.Replace("'", "''")}'
	                          ,'{gatewayStatus.Replace("'", "''")}'
	                          ,'{broker.Replace("'", "''")}'
	                          ,'{keyvalue1.Replace("'", "''")}'
	                          ,'{keyvalue2.Replace("'", "''")}'
                                ,'{destination?.Replace("'", "''")}'
                                ,'{webhookChannel.Replace("'", "''")}'
                            ,'{resource.Replace("'", "''")}'
	                          ) select @@identity ";

            // The identity is returned to the caller.
            return this.ExecuteNonQueryReturnID(sql);
        }

        /// <summary>
        /// Records an order message in three separate statements with no transaction: the message
        /// row, a status row, then an update of LastStatus on the message rows. Each goes through a
        /// helper that swallows errors, so a failure in one does not stop the next. Returns
        /// nothing, so callers get neither the new id nor a success flag.
        /// </summary>
        public void InsertOrderBrokerMessage(string messageType,
                                               string fromSystem,
                                               string toSystem,
                                               string Environment,
                                               string inMessage,
                                               string filename,
                                               string gatewayStatus,
                                               string broker,
                                               string keyvalue1,
                                               string keyvalue2,
                                               int errorCode = 0,
                                               string errorText = "",
                                               string CompanyCode = "",
                                                string keyvalue3 = "", string keyvalue4 = "", string MagentoSegment = "", string MagentoDebtorNo = "", string BrokerOrderRemark = "")
        {
            // The log text names InsertMessageBrokerMessage, so entries from both insert methods
            // share that label.
            Logging.GetInstance().LogInformation("Starting InsertMessageBrokerMessage", keyvalue1);
            // Example: toSystem "WMS", Environment "Prod", keyvalue1 "1001", keyvalue2 "7" give
            // "WMS_Prod_1001_7"; a null part becomes an empty segment, so a null keyvalue2 gives
            // "WMS_Prod_1001_".
            var ordeuniqueid = toSystem + "_" + Environment + "_" + keyvalue1 + "_" + keyvalue2;
            // errorCode is an int and is interpolated unquoted; every text value goes through
            // HelperFunctions.SafeSqlString.
            var sql = $@"INSERT INTO [ValsaTor].[orderbroker].[Message]
                        (      [MessageType]			
                              ,[FromSystem]				
                              ,[ToSystem]				
                              ,[Environment]			
                              ,[InMessage]				
                              ,[Filename]				
                              ,[GatewayStatus]			
                              ,[Broker]					
                              ,[Keyvalue1]				
                              ,[Keyvalue2]				
                               ,[ErrorCode]
                               ,[ErrorText]
                                ,[CompanyCode]
                                ,[Keyvalue3]
                                ,[Keyvalue4]
                                ,[MagentoSegment]
                                ,[MagentoDebtorNo]
                                ,[BrokerOrderRemark]
	                          )
	                          VALUES(
	                           '{HelperFunctions.SafeSqlString(messageType)}'
	                          ,'{HelperFunctions.SafeSqlString(fromSystem)}'
	                          , '{HelperFunctions.SafeSqlString(toSystem)}'
	                          ,'{HelperFunctions.SafeSqlString(Environment)}'
	                          ,'{HelperFunctions.SafeSqlString(inMessage)}'
	                          ,'{HelperFunctions.SafeSqlString(filename)}'
	                          ,'{HelperFunctions.SafeSqlString(gatewayStatus)}'
	                          ,'{HelperFunctions.SafeSqlString(broker)}'
	                          ,'{HelperFunctions.SafeSqlString(keyvalue1)}'
	                          ,'{HelperFunctions.SafeSqlString(keyvalue2)}'
                                ,{errorCode}
                                ,'{HelperFunctions.SafeSqlString(errorText)}'
                                ,'{HelperFunctions.SafeSqlString(CompanyCode)}'
                                ,'{HelperFunctions.SafeSqlString(keyvalue3)}'
                                ,'{HelperFunctions.SafeSqlString(keyvalue4)}'
                            ,'{HelperFunctions.SafeSqlString(MagentoSegment)}'
                            ,'{HelperFunctions.SafeSqlString(MagentoDebtorNo)}'
                            ,'{HelperFunctions.SafeSqlString(BrokerOrderRemark)}'
	                          ) select @@identity ";


            // The identity returned here is discarded; nothing later uses it.
            this.ExecuteNonQueryReturnID(sql);
            // The status row is linked to the message by the composite identifier built above, not
            // by the identity of the row just inserted.
            var statussql = $@"INSERT INTO [ValsaTor].[orderbroker].[MessageStatus]
                        (      [OrderUniqueIdentifier]
                                  ,[FromSystem]
                                  ,[ToSystem]
                                  ,[Filename]
                                  ,[GatewayStatus]
                                  ,[Broker]
                                  ,[Errorcode]
                                  ,[ErrorText]
                                  ,[Keyvalue1]
                                  ,[Keyvalue2]
	                          )
	                          VALUES(
	                           '{HelperFunctions.SafeSqlString(ordeuniqueid)}'
	                          ,'{HelperFunctions.SafeSqlString(fromSystem)}'
	                          , '{HelperFunctions.SafeSqlString(toSystem)}'
	                          ,'{HelperFunctions.SafeSqlString(filename)}'
	                          ,'{HelperFunctions.SafeSqlString(gatewayStatus)}'
	                          ,'{HelperFunctions.SafeSqlString(broker)}'
                                ,{errorCode}
                                ,'{HelperFunctions.SafeSqlString(errorText)}'
	                          ,'{HelperFunctions.SafeSqlString(keyvalue1)}'
	                          ,'{HelperFunctions.SafeSqlString(keyvalue2)}'
	                          ) select @@identity ";

            // Runs through ExecuteNonQuery, so the trailing select @@identity executes but its
            // value is dropped.
            this.ExecuteNonQuery(statussql);
            // LastStatus is written as the quoted error code, '0' for the default, and
            // LastTimestamp takes the database server's clock. Every message row whose
            // OrderUniqueIdentifier equals the composite key is updated, not only the row inserted
            // above.
            var updatesql = $"UPDATE  [ValsaTor].[orderbroker].[Message] SET LastStatus='{errorCode}', LastTimestamp=GETDATE() WHERE OrderUniqueIdentifier='{HelperFunctions.SafeSqlString(ordeuniqueid)}'";
            this.ExecuteNonQuery(updatesql);
        }


        /// <summary>
        /// Sets Keyvalue2 on every message row with the given filename and returns the count, which
        /// is 0 when no row matches, on a logged failure, or off Windows. A null filename or
        /// keyvalue2 throws NullReferenceException.
        /// </summary>
        public int UpdateMessageBrokerMessage(string filename, string keyvalue2)
        {
            // Logged with keyvalue2 as the second argument.
            Logging.GetInstance().LogInformation("Starting UpdateMessageBrokerMessage", keyvalue2);
            var sql = $@"UPDATE [ValsaTor].[msgbroker].[Message]
                              set [Keyvalue2]	='{keyvalue2.Replace("'", "''")}'
	                          WHERE  filename ='{filename.Replace("'", "''")}' ";

            // The count covers all rows that share the filename, so it can be greater than 1.
            return this.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Same pattern as the Keyvalue2 update, writing the Destination column of every message
        /// row with that filename.
        /// </summary>
        public int UpdateMessageDestination(string filename, string Destination)
        {
            Logging.GetInstance().LogInformation("Starting UpdateMessageDestination", string.Empty);
            var sql = $@"UPDATE [ValsaTor].[msgbroker].[Message]
                              set [Destination]	='{Destination.Replace("'", "''")}'
	                          WHERE  filename ='{filename.Replace("'", "''")}' ";

            // 0 when no row has that filename, on a logged failure, or off Windows.
            return this.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Same pattern against the outgoing message table, writing BcRequestDetails for every row
        /// with the filename.
        /// </summary>
        public int UpdateMessageOutDetails(string filename, string bcRequestDetails)
        {
            Logging.GetInstance().LogInformation("Starting UpdateMessageOutDetails", string.Empty);
            var sql = $@"UPDATE [ValsaTor].[msgbroker].[MessageOut]
                              set [BcRequestDetails]	='{bcRequestDetails.Replace("'", "''")}'
	                          WHERE  filename ='{filename.Replace("'", "''")}' ";

            // 0 when no row has that filename, on a logged failure, or off Windows.
            return this.ExecuteNonQuery(sql);
        }


        /// <summary>
        /// Writes error details onto the message row for a filename, first creating the row if none
        /// exists, then adds one status row for the response and one for each of its sub-responses.
        /// All statements run separately, and their results are ignored.
        /// </summary>
        public void UpdateMessageBrokerMessage(string filename, string errorcode, string errormessage, string content, RestfulResponse response, string? keyvalue2, string keyvalue1 = "", string apportprio = "")
        {
            // Normalised so the insert below receives an empty string and the IsNullOrEmpty check
            // skips the keyvalue2 fragment.
            if (keyvalue2 == null)
            {
                keyvalue2 = string.Empty;
            }

            // TOP(1) because only existence matters; a null filename turns into an empty string
            // inside the quotes.
            var checkfileexists = @"select top(1) * from [ValsaTor].[msgbroker].[Message] where filename='" + filename?.Replace("'", "''") + "' ";
            // Rows is read straight away, so an exception from GetDataTable or a null table
            // propagates to the caller before anything is written.
            var dt = this.GetDataTable(checkfileexists);
            if (dt.Rows.Count == 0)
            {
                // Example: filename C:\in\a.xml gives Filename a.xml, Destination C:\in and
                // BcMessageKey a.xml; the message type, systems, environment, status and broker
                // are fixed strings, and inMessage and webhookChannel are empty.
                this.InsertMessageBrokerMessage("MSMQtelegram", "Apport", "BC", "Prod", string.Empty, Path.GetFileName(filename), "Received", "CCMessageBroker", keyvalue1, keyvalue2, Path.GetDirectoryName(filename), string.Empty, Path.GetFileName(filename));
            }

            // Each optional fragment starts with a comma and stays empty when its value is empty,
            // so the SET list stays well-formed whichever columns are present. Example: apportprio
            // "5" gives "  ,apportprio='5' ".
            var APPORTPRIO = string.Empty;
            if (!string.IsNullOrEmpty(apportprio))
            {
                APPORTPRIO = "  ,apportprio='" + apportprio.Replace("'", "''") + "' ";
            }

            // Same pattern: an empty keyvalue1 leaves the column unchanged instead of blanking it.
            var KEYVALUE1PART = string.Empty;
            if (!string.IsNullOrEmpty(keyvalue1))
            {
                KEYVALUE1PART = "  ,keyvalue1='" + keyvalue1.Replace("'", "''") + "' ";
            }

            // Same pattern for keyvalue2, which is never null here because of the normalisation at
            // the top.
            var KEYVALUE2PART = string.Empty;
            if (!string.IsNullOrEmpty(keyvalue2))
            {
                KEYVALUE2PART = "  ,keyvalue2='" + keyvalue2.Replace("'", "''") + "' ";
            }

            // Logged with keyvalue2 as the second argument.
            Logging.GetInstance().LogInformation("Starting UpdateMessageBrokerErrorMessage", keyvalue2);
            // errorcode, errormessage, content and filename are dereferenced without a null check,
            // so a null one throws NullReferenceException at this point, after the optional insert
            // above has already run.
            var sql = $@"UPDATE [ValsaTor].[msgbroker].[Message]
                              set 
                                [Errorcode]='{errorcode.Replace("'", "''")}'
                                ,[ErrorText]='{errormessage.Replace("'", "''")}'
                                ,[GatewayMessage] ='{content.Replace("'", "''")}'
                                {APPORTPRIO}
                                {KEYVALUE1PART}
                                {KEYVALUE2PART}                  
	                          WHERE  filename ='{filename.Replace("'", "''")}' ";

            // The affected-row count is ignored; the status rows below are written whether or not
            // a message row matched.
            this.ExecuteNonQuery(sql);
            // With a null response only the message row is updated and no status row is written.
            if (response != null)
            {
                // GatewayMessage and Destination are written as literal empty strings; the other
                // columns come from parameters.
                var sql1 = $@"insert into[ValsaTor].[msgbroker].[MessageStatus]([Filename]
                              ,[Errorcode]
                              ,[ErrorText]
                              ,[GatewayMessage]
                              ,[Destination]
                              ,[BrokerMessage]
                              ,[EndpointContent]
                              ,[HttpStatus]
                              ,[Message]
                                ,[HttpMethod])
	                          values(@filename, @errorcode, @errorText, '', '', @brokerMessage, @endpointContent, @httpStatus, @message, @httpMethod)";
                // Built with StringParameter, so null response fields are stored as empty strings
                // rather than NULL.
                var parameters1 = new List<SqlParameter>
                {
                    StringParameter("@filename", filename),
                    StringParameter("@errorcode", errorcode),
                    StringParameter("@errorText", errormessage),
                    StringParameter("@brokerMessage", response.BrokerMessage),
                    StringParameter("@endpointContent", response.Content),
                    StringParameter("@httpStatus", response.HttpStatusMessage),
                    StringParameter("@message", response.ReasonPhrase),
                    StringParameter("@httpMethod", response.Command)
                };
                this.ExecuteNonQuery(sql1, parameters1);
                // Each sub-response gets its own insert and its own connection; a failing one is
                // logged by ExecuteNonQuery and the loop continues with the next.
                if (response.SubResponses != null)
                {
                    foreach (var subresponse in response.SubResponses)
                    {
                        // Same statement text as the parent response's insert; only the values
                        // taken from the response differ.
                        var sql2 = $@"insert into[ValsaTor].[msgbroker].[MessageStatus]([Filename]
                              ,[Errorcode]
                              ,[ErrorText]
                              ,[GatewayMessage]
                              ,[Destination]
                              ,[BrokerMessage]
                              ,[EndpointContent]
                              ,[HttpStatus]
                              ,[Message]
                                ,[HttpMethod])
	                          values(@filename, @errorcode, @errorText, '', '', @brokerMessage, @endpointContent, @httpStatus, @message, @httpMethod)";
                        var parameters2 = new List<SqlParameter>
                        {
                            StringParameter("@filename", filename),
                            StringParameter("@errorcode", errorcode),
                            StringParameter("@errorText", errormessage),
                            StringParameter("@brokerMessage", subresponse.BrokerMessage),
                            StringParameter("@endpointContent", subresponse.Content),
                            StringParameter("@httpStatus", subresponse.HttpStatusMessage),
                            StringParameter("@message", subresponse.ReasonPhrase),
                            StringParameter("@httpMethod", subresponse.Command)
                        };
                        this.ExecuteNonQuery(sql2, parameters2);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts an outgoing message row linked to its incoming message through InFilename and
        /// returns the identity, or 0 as described for ExecuteNonQueryReturnID. Every argument is
        /// dereferenced, so a null one throws NullReferenceException before any SQL runs.
        /// </summary>
        public int InsertMessageOutBrokerMessage(
                                            string messageType,
                                            string fromSystem,
                                            string toSystem,
                                            string Environment,
                                            string inMessage,
                                            string filename,
                                            string gatewayStatus,
                                            string broker,
                                            string keyvalue1,
                                            string keyvalue2,
                                            string infilename,
                                            string Destination)
        {
            // Logged with keyvalue1 as the second argument, before the SQL is built.
            Logging.GetInstance().LogInformation("Starting InsertMessageOutBrokerMessage", keyvalue1);
            // Single quotes are doubled in every value, following the same pattern as the incoming
            // message insert.
            var sql = $@"INSERT INTO [ValsaTor].[msgbroker].[MessageOut]
                        (      [InFilename]
                                ,[MessageType]			
                              ,[FromSystem]				
                              ,[ToSystem]				
                              ,[Environment]			
                              ,[InMessage]				
                              ,[Filename]				
                              ,[GatewayStatus]			
                              ,[Broker]					
                              ,[Keyvalue1]				
                              ,[Keyvalue2]				
                                ,[Destination]
	                          )
	                          VALUES(
	                           '{infilename.Replace("'", "''")}'
                               ,'{messageType.Replace("'", "''")}'
	                          ,'{fromSystem.Replace("'", "''")}'
	                          ,'{toSystem.Replace("'", "''")}'
	                          ,'{Environment.Replace("'", "''")}'
	                          ,'{inMessage.Replace("'", "''")}'
	                          ,'{filename.Replace("'", "''")}'
	                          ,'{gatewayStatus.Replace("'", "''")}'
	                          ,'{broker.Replace("'", "''")}'
	                          ,'{keyvalue1.Replace("'", "''")}'
	                          ,'{keyvalue2.Replace("'", "''")}'
                                ,'{Destination.Replace("'", "''")}'
	                          ) select @@identity ";

            // The identity is returned to the caller.
            return this.ExecuteNonQueryReturnID(sql);
        }

        /// <summary>
        /// Stores a message's JSON together with its keys in the message storage table. No result
        /// is returned, and failures are only logged by ExecuteNonQuery.
        /// </summary>
        public void InsertMessageToLocalStorage(string messageType, string hqMessageKey, string hqBcId, string origMessageType, string origBcId, string json, string environment, string externalRef, string customerNo, string whsdoc)
        {
            // Every value except json uses a null-conditional Replace, so a null becomes an empty
            // string; json goes through HelperFunctions.SafeSqlString. The value of
            // origMessageType lands in the OrigMessageKey column.
            var sql = $@"insert into [ValsaTor].[msgbroker].[BcMessageStorage]
                              ([BcMessageType]
                                  ,[HQMessageKey]
                                  ,[HQBcId]
                                  ,[OrigMessageKey]
                                  ,[OrigBcId]
                                  ,[Json]
                                  ,[Environment]
                                ,[externalRef]
                                ,[customerNo]
                                ,whsdoc
                                )
	                              values ('{messageType?.Replace("'", "''")}','{hqMessageKey?.Replace("'", "''")}','{hqBcId?.Replace("'", "''")}','{origMessageType?.Replace("'", "''")}','{origBcId?.Replace("'", "''")}','{HelperFunctions.SafeSqlString(json)}','{environment?.Replace("'", "''")}','{externalRef?.Replace("'", "''")}','{customerNo?.Replace("'", "''")}','{whsdoc?.Replace("'", "''")}')";
            this.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Writes one cancellation log row. Null arguments are stored as empty strings, and
        /// failures are only logged.
        /// </summary>
        public void InsertCancelMessageToLocalStorage(string ordernumber, string clientstate, string fromsystem, string status)
        {
            var sql = $@"INSERT INTO  [ValsaTor].[msgbroker].[BcCancellationLog]
                        ([Ordernumber]
                              ,[ClientState]
                              ,[FromSystem]
                              ,[Status])
	                          VALUES ('{ordernumber?.Replace("'", "''")}','{clientstate?.Replace("'", "''")}','{fromsystem?.Replace("'", "''")}','{status?.Replace("'", "''")}')";
            this.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// True when at least one cancellation row for the order has the exact status text in the
        /// WHERE clause. TOP (1) caps the count at 1, so comparing with 1 is the same as testing
        /// whether a row exists. Rows with any other status text are not counted.
        /// </summary>
        public bool CheckIfOrderHasBeenCancelledOnce(string ordernumber)
        {
            var sql = @"SELECT TOP (1) [ID]
              FROM [ValsaTor].[msgbroker].[BcCancellationLog]
              WHERE Ordernumber='" + ordernumber?.Replace("'", "''") + "' AND Status='T4 - cancellation accepted'";
            // Exceptions from GetDataTable are not caught here and reach the caller.
            var cnt = this.GetDataTable(sql).Rows.Count;
            return cnt == 1 ? true : false;
        }

        /// <summary>
        /// Inserts one shipment document row with a parameter for every column. It returns true
        /// when at least one row was inserted, and false after a logged failure or on a non-Windows
        /// host, where nothing is executed.
        /// </summary>
        public bool LogBCWarehouseShipment(BCWarehouseShipment doc)
        {
            var sqlstatement = "INSERT INTO " + this.ValsaTorDatabaseName + @".[shippingbroker].[WhsShipmentDocs]
                            ([BcID]
                            ,[OrderNo]
                            ,[PickNote]
                            ,[CustomerOrder]
                            ,[Customer]
                            ,[CustomerName]
                            ,[DeliveryDate]
                            ,[OrderResp]
                            ,[CustomerDelivery]
                            ,[Address1]
                            ,[Address2]
                            ,[Street]
                            ,[Street2]
                            ,[ZipCode]
                            ,[City]
                            ,[CountryCode]
                            ,[LanguageCode]
                            ,[Contact]
                            ,[Email]
                            ,[DeliveryType]
                            ,[DeliverySubType]
                            ,[AutoReduce]
                            ,[PhoneNo]
                            ,[CustomerRef]
                            ,[SenderName]
                            ,[SenderAddress1]
                            ,[SenderAddress2]
                            ,[SenderZipCode]
                            ,[SenderCity]
                            ,[SenderPhoneNo]
                            ,[CellPhoneNo]
                            ,[DropPointNo]
                            ,[SalesOrderId]
                            ,[SalesEntityOrderId]
                            ,[SalesEntityOrderNo]
                            ,[SalesEntityCustId]
                            ,[SalesEntityCustNo]
                            ,[SalesEntityCustName]
                            ,[SalesEntityCustPhoneNumber]
                            ,[SalesEntitySellToEmail]
                            ,[SalesEntitySellToPhoneNo]
                            ,[SalesEntitySellToContact]
                            ,[SalesEntityShipToContact]
                            ,[SalesEntityShipToEmail]
                            ,[SalesEntityShipToPhoneNo]
                            ,[SalesEntityShipToEmployeeId]
                            ,[SalesEntityExternalDocumentNo]
                            ,[GlsParcelShop]
                            ,[OrderType]
                            ,[DocsOutSide]
                            ,[SalesEntityCustomerSegment]
                            ,[SalesEntityCreatedBy]
                            ,[SalesEntityYourReference]
                            ,[SalesEntityGLNNo]
                            ,[SalesEntityServicePoint]
                            ,[SalesEntityServicePointName]
                            ,[SalesEntityServicePointAddress]
                            ,[SalesEntityServicePointPostcode]
                            ,[SalesEntityServicePointCity]
                            ,[SalesEntityServicePointCountry]
                            ,[SalesEntityDropshipOrder]
                            ,[SalesEntitySenderName]
                            ,[SalesEntitySenderAddress]
                            ,[SalesEntitySenderAddress2]
                            ,[SalesEntitySenderPostCode]
                            ,[SalesEntitySenderCity]
                            ,[SalesEntitySenderCountryCode]
                            ,[SalesEntitySenderContactEmail]
                            ,[SalesEntitySenderContactPhoneNo]
                            ,[SalesEntitySenderWebsite]
                            ,[SalesEntityReturnName]
                            ,[SalesEntityReturnAddress]
                            ,[SalesEntityReturnAddress2]
                            ,[SalesEntityReturnPostCode]
                            ,[SalesEntityReturnCity]
                            ,[SalesEntityReturnCountryCode]
                            ,[SalesEntityReturnContactEmail]
                            ,[SalesEntityReturnContactPhoneNo]
                            ,[SalesEntityReturnWebsite])
                            VALUES                
                            (@bcID
                            ,@orderNo
                            ,@pickNote
                            ,@customerOrder
                            ,@customer
                            ,@customerName
                            ,@deliveryDate
                            ,@orderResp
                            ,@customerDelivery
                            ,@address1
                            ,@address2
                            ,@street
                            ,@street2
                            ,@zipCode
                            ,@city
                            ,@countryCode
                            ,@languageCode
                            ,@contact
                            ,@email
                            ,@deliveryType
                            ,@deliverySubType
                            ,@autoReduce
                            ,@phoneNo
                            ,@customerRef
                            ,@senderName
                            ,@senderAddress1
                            ,@senderAddress2
                            ,@senderZipCode
                            ,@senderCity
                            ,@senderPhoneNo
                            ,@cellPhoneNo
                            ,@dropPointNo
                            ,@salesOrderId
                            ,@salesEntityOrderId
                            ,@salesEntityOrderNo
                            ,@salesEntityCustId
                            ,@salesEntityCustNo
                            ,@salesEntityCustName
                            ,@salesEntityCustPhoneNumber
                            ,@salesEntitySellToEmail
                            ,@salesEntitySellToPhoneNo
                            ,@salesEntitySellToContact
                            ,@salesEntityShipToContact
                            ,@salesEntityShipToEmail
                            ,@salesEntityShipToPhoneNo
                            ,@salesEntityShipToEmployeeId
                            ,@salesEntityExternalDocumentNo
                            ,@glsParcelShop
                            ,@orderType
                            ,@docsOutSide
                            ,@salesEntityCustomerSegment
                            ,@salesEntityCreatedBy
                            ,@salesEntityYourReference
                            ,@salesEntityGLNNo
                            ,@salesEntityServicePoint
                            ,@salesEntityServicePointName
                            ,@salesEntityServicePointAddress
                            ,@salesEntityServicePointPostcode
                            ,@salesEntityServicePointCity
                            ,@salesEntityServicePointCountry
                            ,@salesEntityDropshipOrder
                            ,@salesEntitySenderName
                            ,@salesEntitySenderAddress
                            ,@salesEntitySenderAddress2
                            ,@salesEntitySenderPostCode
                            ,@salesEntitySenderCity
                            ,@salesEntitySenderCountryCode
                            ,@salesEntitySenderContactEmail
                            ,@salesEntitySenderContactPhoneNo
                            ,@salesEntitySenderWebsite
                            ,@salesEntityReturnName
                            ,@salesEntityReturnAddress
                            ,@salesEntityReturnAddress2
                            ,@salesEntityReturnPostCode
                            ,@salesEntityReturnCity
                            ,@salesEntityReturnCountryCode
                            ,@salesEntityReturnContactEmail
                            ,@salesEntityReturnContactPhoneNo
                            ,@salesEntityReturnWebsite )";

            // new SqlParameter(name, value) infers each SqlDbType from the value's runtime type,
            // unlike StringParameter, which forces NVarChar; a DateTime value goes as a date-time
            // parameter and a string as NVarChar.
            var parameters = new List<SqlParameter>();
            // The document's id goes into the BcID column; the remaining parameters map one to
            // one, by name, onto the placeholders above.
            parameters.Add(new SqlParameter("@bcID", doc.id));
            parameters.Add(new SqlParameter("@orderNo", doc.orderNo));
            parameters.Add(new SqlParameter("@pickNote", doc.pickNote));
            parameters.Add(new SqlParameter("@customerOrder", doc.customerOrder));
            parameters.Add(new SqlParameter("@customer", doc.customer));
            parameters.Add(new SqlParameter("@customerName", doc.customerName));
            parameters.Add(new SqlParameter("@deliveryDate", doc.deliveryDate));
            parameters.Add(new SqlParameter("@orderResp", doc.orderResp));
            parameters.Add(new SqlParameter("@customerDelivery", doc.customerDelivery));
            parameters.Add(new SqlParameter("@address1", doc.address1));
            parameters.Add(new SqlParameter("@address2", doc.address2));
            parameters.Add(new SqlParameter("@street", doc.street));
            parameters.Add(new SqlParameter("@street2", doc.street2));
            parameters.Add(new SqlParameter("@zipCode", doc.zipCode));
            parameters.Add(new SqlParameter("@city", doc.city));
            parameters.Add(new SqlParameter("@countryCode", doc.countryCode));
            parameters.Add(new SqlParameter("@languageCode", doc.languageCode));
            parameters.Add(new SqlParameter("@contact", doc.contact));
            parameters.Add(new SqlParameter("@email", doc.email));
            parameters.Add(new SqlParameter("@deliveryType", doc.deliveryType));
            parameters.Add(new SqlParameter("@deliverySubType", doc.deliverySubType));
            parameters.Add(new SqlParameter("@autoReduce", doc.autoReduce));
            parameters.Add(new SqlParameter("@phoneNo", doc.phoneNo));
            parameters.Add(new SqlParameter("@customerRef", doc.customerRef));
            parameters.Add(new SqlParameter("@senderName", doc.senderName));
            parameters.Add(new SqlParameter("@senderAddress1", doc.senderAddress1));
            parameters.Add(new SqlParameter("@senderAddress2", doc.senderAddress2));
            parameters.Add(new SqlParameter("@senderZipCode", doc.senderZipCode));
            parameters.Add(new SqlParameter("@senderCity", doc.senderCity));
            parameters.Add(new SqlParameter("@senderPhoneNo", doc.senderPhoneNo));
            parameters.Add(new SqlParameter("@cellPhoneNo", doc.cellPhoneNo));
            parameters.Add(new SqlParameter("@dropPointNo", doc.dropPointNo));
            parameters.Add(new SqlParameter("@salesOrderId", doc.salesOrderId));
            parameters.Add(new SqlParameter("@salesEntityOrderId", doc.salesEntityOrderId));
            parameters.Add(new SqlParameter("@salesEntityOrderNo", doc.salesEntityOrderNo));
            parameters.Add(new SqlParameter("@salesEntityCustId", doc.salesEntityCustId));
            parameters.Add(new SqlParameter("@salesEntityCustNo", doc.salesEntityCustNo));
            parameters.Add(new SqlParameter("@salesEntityCustName", doc.salesEntityCustName));
            parameters.Add(new SqlParameter("@salesEntityCustPhoneNumber", doc.salesEntityCustPhoneNumber));
            parameters.Add(new SqlParameter("@salesEntitySellToEmail", doc.salesEntitySellToEmail));
            parameters.Add(new SqlParameter("@salesEntitySellToPhoneNo", doc.salesEntitySellToPhoneNo));
            parameters.Add(new SqlParameter("@salesEntitySellToContact", doc.salesEntitySellToContact));
            parameters.Add(new SqlParameter("@salesEntityShipToContact", doc.salesEntityShipToContact));
            parameters.Add(new SqlParameter("@salesEntityShipToEmail", doc.salesEntityShipToEmail));
            parameters.Add(new SqlParameter("@salesEntityShipToPhoneNo", doc.salesEntityShipToPhoneNo));
            parameters.Add(new SqlParameter("@salesEntityShipToEmployeeId", doc.salesEntityShipToEmployeeId));
            parameters.Add(new SqlParameter("@salesEntityExternalDocumentNo", doc.salesEntityExternalDocumentNo));
            parameters.Add(new SqlParameter("@glsParcelShop", doc.glsParcelShop));
            parameters.Add(new SqlParameter("@orderType", doc.orderType));
            parameters.Add(new SqlParameter("@docsOutSide", doc.docsOutSide));
            parameters.Add(new SqlParameter("@salesEntityCustomerSegment", doc.salesEntityCustomerSegment));
            parameters.Add(new SqlParameter("@salesEntityCreatedBy", doc.salesEntityCreatedBy));
            parameters.Add(new SqlParameter("@salesEntityYourReference", doc.salesEntityYourReference));
            parameters.Add(new SqlParameter("@salesEntityGLNNo", doc.salesEntityGLNNo));
            parameters.Add(new SqlParameter("@salesEntityServicePoint", doc.salesEntityServicePoint));
            parameters.Add(new SqlParameter("@salesEntityServicePointName", doc.salesEntityServicePointName));
            parameters.Add(new SqlParameter("@salesEntityServicePointAddress", doc.salesEntityServicePointAddress));
            parameters.Add(new SqlParameter("@salesEntityServicePointPostcode", doc.salesEntityServicePointPostcode));
            parameters.Add(new SqlParameter("@salesEntityServicePointCity", doc.salesEntityServicePointCity));
            parameters.Add(new SqlParameter("@salesEntityServicePointCountry", doc.salesEntityServicePointCountry));
            parameters.Add(new SqlParameter("@salesEntityDropshipOrder", doc.salesEntityDropshipOrder));
            parameters.Add(new SqlParameter("@salesEntitySenderName", doc.salesEntitySenderName));
            parameters.Add(new SqlParameter("@salesEntitySenderAddress", doc.salesEntitySenderAddress));
            parameters.Add(new SqlParameter("@salesEntitySenderAddress2", doc.salesEntitySenderAddress2));
            parameters.Add(new SqlParameter("@salesEntitySenderPostCode", doc.salesEntitySenderPostCode));
            parameters.Add(new SqlParameter("@salesEntitySenderCity", doc.salesEntitySenderCity));
            parameters.Add(new SqlParameter("@salesEntitySenderCountryCode", doc.salesEntitySenderCountryCode));
            parameters.Add(new SqlParameter("@salesEntitySenderContactEmail", doc.salesEntitySenderContactEmail));
            parameters.Add(new SqlParameter("@salesEntitySenderContactPhoneNo", doc.salesEntitySenderContactPhoneNo));
            parameters.Add(new SqlParameter("@salesEntitySenderWebsite", doc.salesEntitySenderWebsite));
            parameters.Add(new SqlParameter("@salesEntityReturnName", doc.salesEntityReturnName));
            parameters.Add(new SqlParameter("@salesEntityReturnAddress", doc.salesEntityReturnAddress));
            parameters.Add(new SqlParameter("@salesEntityReturnAddress2", doc.salesEntityReturnAddress2));
            parameters.Add(new SqlParameter("@salesEntityReturnPostCode", doc.salesEntityReturnPostCode));
            parameters.Add(new SqlParameter("@salesEntityReturnCity", doc.salesEntityReturnCity));
            parameters.Add(new SqlParameter("@salesEntityReturnCountryCode", doc.salesEntityReturnCountryCode));
            parameters.Add(new SqlParameter("@salesEntityReturnContactEmail", doc.salesEntityReturnContactEmail));
            parameters.Add(new SqlParameter("@salesEntityReturnContactPhoneNo", doc.salesEntityReturnContactPhoneNo));
            parameters.Add(new SqlParameter("@salesEntityReturnWebsite", doc.salesEntityReturnWebsite));

            // ExecuteNonQuery returns 0 both on failure and off Windows, so false covers both
            // cases.
            if (this.ExecuteNonQuery(sqlstatement, parameters) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the shipment's customer number onto the AI order mapping log rows that match its
        /// client state and customer reference. The result of the update is not checked.
        /// </summary>
        public void LogAIDatabaseRelation(BCWarehouseShipment doc)
        {
            // The CustomerReference>'' condition excludes empty references, so a shipment with an
            // empty external document number updates nothing.
            var sqlstatement = "UPDATE " + this.ValsaTorDatabaseName + @".[orderbroker].[AIOrderMappingLog]
                            SET [CalculatedCustomerNumber] = @customerNumber
                            WHERE ClientState = @clientState
                            AND CustomerReference = @customerReference
                            AND CustomerReference>''";
            var parameters = new List<SqlParameter>();
            // First throws InvalidOperationException when no entry's IcCustomerNumber equals
            // doc.customer; this happens outside ExecuteNonQuery's try block, so it reaches the
            // caller. When several entries match, the first in the Values enumeration wins.
            parameters.Add(new SqlParameter("@clientState", ValsaTor.Common.StaticVariables.Clientstates.Values.First(x => x.IcCustomerNumber == doc.customer).Clientstate));
            parameters.Add(new SqlParameter("@customerNumber", doc.salesEntityCustNo));
            parameters.Add(new SqlParameter("@customerReference", doc.salesEntityExternalDocumentNo));
            this.ExecuteNonQuery(sqlstatement, parameters);
        }

        /// <summary>
        /// Inserts one comment row per sales comment line of the shipment, tagged with the given
        /// order number; a null or empty list writes nothing.
        /// </summary>
        public void LogSalesCommentLines(BCWarehouseShipment doc, string ordernumber)
        {
            if (doc.salesCommentLines == null)
            {
                return;
            }

            if (doc.salesCommentLines.Count == 0)
            {
                return;
            }

            // Each line is a separate insert on its own connection with no transaction; a failing
            // line is logged and the loop moves on, so a partial set of comments can be stored.
            foreach (SalesCommentLine cl in doc.salesCommentLines)
            {
                // The database name comes from the constructor, so development mode redirects
                // these rows. Processed is always written as the literal 0.
                var sqlstatement = "INSERT INTO " + this.ConsignmentDatabaseName + @".[ShipmentDocument].[Comments]
                                ([BCGuid]
                                ,[Comment]
                                ,[Code]
                                ,[Processed]
                                ,[LineNumber]
                                ,[BCDatetime]
                                ,[WmsOrderNumber]
                                ,[BcWarehouseDocID])
	                            VALUES
	                            (@bcGuid
                                ,@comment
                                ,@code
                                ,0
                                ,@lineNumber
                                ,@bcDatetime
                                ,@wmsOrderNumber
                                ,@bcWarehouseDocID
	                            )";
                var parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@bcGuid", cl.id));
                parameters.Add(new SqlParameter("@comment", cl.comment));
                parameters.Add(new SqlParameter("@code", cl.code));
                parameters.Add(new SqlParameter("@lineNumber", cl.lineNo));
                // Sent as "yyyy-MM-dd" text, so only the calendar day reaches the column and any
                // time of day is dropped.
                parameters.Add(new SqlParameter("@bcDatetime", cl.date.ToString("yyyy-MM-dd")));
                parameters.Add(new SqlParameter("@wmsOrderNumber", ordernumber));
                // The pick note serves as the warehouse document id for every comment line of the
                // shipment.
                parameters.Add(new SqlParameter("@bcWarehouseDocID", doc.pickNote));
                this.ExecuteNonQuery(sqlstatement, parameters);
            }
        }

        /// <summary>
        /// Writes the customer number onto the B2C campaign rows matching the order number and
        /// client state; nulls become empty strings, and the count is ignored.
        /// </summary>
        public void UpdateB2CBoxmarketingLog(string ordernumber, string customernumber, string clientstate)
        {
            var sql = $"update  [CCTools].[boxmarketing].[Campaign_CustomerMatch_B2C] set SalesEntityCustomernumber='{customernumber?.Replace("'", "''")}' where Ordernumber='{ordernumber?.Replace("'", "''")}' and ClientState='{clientstate?.Replace("'", "''")}'";
            this.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Forces NVarChar and sends null as an empty string, not DBNull, so columns receive ''
        /// instead of NULL. Non-string values use ToString under the current culture, so 12.5
        /// becomes "12,5" where a comma is the decimal separator.
        /// </summary>
        private static SqlParameter StringParameter(string name, object? value)
        {
            return new SqlParameter(name, SqlDbType.NVarChar) { Value = value?.ToString() ?? string.Empty };
        }

        /// <summary>
        /// Windows hosts map to WorkingOnPrem and every other platform to WalkingInClouds. The
        /// check is repeated on every call, so each helper picks its branch anew.
        /// </summary>
        public OperatingEnvironment WhereAmI()
        {
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                return OperatingEnvironment.WorkingOnPrem;
            }
            else
            {
                return OperatingEnvironment.WalkingInClouds;
            }
        }
    }
}
