/*
 * Links incoming orders to the ERP and to a SQL Server order-broker database. SendOrderToERP sends
 * a "BC" order through OrderFactory, but first rejects one already forwarded (unless forced) and
 * one whose line list is empty, and it logs order-flow events along the way. Other methods add to
 * the order: FindEdiComment appends a mapped comment to the remark, GetB2Gcomment returns a label
 * for B2G customers, and HandleAIorderMatch fills a missing customer number from a score over past
 * AIOrderMappingLog rows. Each attempt is written back as a log row. Every database call goes
 * through the shared pc field, which is created on first use when null.
 */
using ValsaTor.BC;
using ValsaTor.BC.Models.Requests;
using ValsaTor.Helpers;
using CCUtilities;
using CCUtilities.Logging.EventCategories;
using CCUtilities.Logging.Events;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;

namespace ValsaTor.Order.SpecificOrderHandlers
{

    /// <summary>
    /// SendOrderToERP, LogToOrderTracker and CheckIfOrderHasBeenInsertedBefore are protected, so
    /// only this class and derived handlers can call them; the rest are public helpers that derived
    /// handlers share.
    /// </summary>
    public class OrderHandler
    {
        /// <summary>
        /// Shared database access for every method; stays null until a method creates it with
        /// DBFacade(false), after which all calls on this instance reuse it. A derived class that
        /// assigns it first has its own facade used instead.
        /// </summary>
        protected DBFacade pc;

        /// <summary>
        /// Only the destination "BC" (compared case-sensitively) sends anything; any other value
        /// falls through to a failed response. For "BC" the order passes the duplicate check, then
        /// the line-count check, then is created or replaced. Events are logged only when
        /// order.number is non-empty.
        /// </summary>
        protected RestfulResponse SendOrderToERP(BCCustomOrder order, string OrderDestination, string clientState, string orderUniqueIdentifier, bool force = false, bool replace = false, bool checkOrderlineCount = true)
        {
            if (!string.IsNullOrEmpty(order.number))
                Logging.GetInstance().LogCustomEvent(new LoggingEventOrderFlow("Send order to ERP", OrderFlowEventCategoryEnum.DebugStandard, order.number, order.id, false, ""));


            RestfulResponse response = null;
            if (OrderDestination == "BC")
            {
                OrderFactory of = new OrderFactory(clientState);

                // With force set, the lookup still runs but its result is ignored, so an already
                // forwarded identifier is sent again.
                if (CheckIfOrderHasBeenInsertedBefore(orderUniqueIdentifier))
                {
                    if (!force)
                    {
                        RestfulResponse response2 = new RestfulResponse();
                        response2.IsSuccessStatusCode = false;
                        response2.BrokerMessage = "The order with uniqueue key " + orderUniqueIdentifier + " has been inserted already, if you want to force the insert please run CCOrderBroker with keyword force";
                        response2.Content = "The order with uniqueue key " + orderUniqueIdentifier + " has been inserted already, if you want to force the insert please run CCOrderBroker with keyword force";
                        if (!string.IsNullOrEmpty(order.number))
                            Logging.GetInstance().LogCustomEvent(new LoggingEventOrderFlow("Order failed to send to ERP", OrderFlowEventCategoryEnum.ErrorHandled, order.number, order.id, true, response2.Content));

                        return response2;
                    }
                }

                // A null line list passes this check; only a present but empty list is rejected.
                // With checkOrderlineCount false, an empty order is sent as-is.
                if (checkOrderlineCount && order.customSalesOrderLines != null && order.customSalesOrderLines.Count == 0)
                {
                    RestfulResponse response3 = new RestfulResponse();
                    response3.IsSuccessStatusCode = false;
                    response3.HttpStatusCode = HttpStatusCode.BadRequest;
                    response3.BrokerMessage = "The order has no orderlines. The order has not been inserted!";
                    response3.Content = "The order has no orderlines. The order has not been inserted!";
                    if (!string.IsNullOrEmpty(order.number))
                        Logging.GetInstance().LogCustomEvent(new LoggingEventOrderFlow("Order failed to send to ERP, no orderlines found", OrderFlowEventCategoryEnum.ErrorHandled, order.number, order.id, true, response3.Content));


                    return response3;
                }

                if (replace)
                {
                    // Replace mode deletes the existing order matched by externalDocumentNumber
                    // before creating the new one; match is the count of orders found.
                    int match = of.LookupCustomOrderAndDelete(order.externalDocumentNumber);
                    // When nothing matched (match 0), nothing is created and the caller gets a
                    // bare success response with no content or status code.
                    if (match > 0)
                        response = of.CreateCustomSalesOrder(order);
                    else
                    {
                        response = new RestfulResponse();
                        response.IsSuccessStatusCode = true;
                    }
                }
                else
                {
                    response = of.CreateCustomSalesOrder(order);
                }


                // Logged without inspecting response, so the returned response is the only record
                // of whether the create call succeeded.
                if (!string.IsNullOrEmpty(order.number))
                    Logging.GetInstance().LogCustomEvent(new LoggingEventOrderFlow("Order successfully sent to ERP", OrderFlowEventCategoryEnum.Ok, order.number, order.id, false, ""));


                return response;
            }

            // Reached only when OrderDestination is not exactly "BC"; the returned response
            // carries no message or status code.
            if (!string.IsNullOrEmpty(order.number))
                Logging.GetInstance().LogCustomEvent(new LoggingEventOrderFlow("Order failed to send to ERP", OrderFlowEventCategoryEnum.ErrorHandled, order.number, order.id, true, "Unknown error"));


            return new RestfulResponse() { IsSuccessStatusCode = false };

        }

        // Translate edicode in comment to fields on Order
        public BCCustomOrder FindEdiComment(BCCustomOrder order)
        {
            // Without a customer number the order is returned untouched and no query runs.
            if (string.IsNullOrEmpty(order.customerNumber))
                return order;

            // Comment>'' keeps only mapping rows with a non-empty comment; a NULL comment fails
            // the comparison and is skipped.
            string query = "SELECT TOP (1) *  FROM [ValsaTor].[orderbroker].[CustomerGlnMapping]  WHERE AccountNumber=@accountNumber AND Comment>''";

            List<SqlParameter> lp = new List<SqlParameter>();
            lp.Add(new SqlParameter("@accountNumber", order.customerNumber));

            if (pc == null)
            {
                pc = new DBFacade(false);
            }
            var dt = pc.GetDataTable(query, lp);

            // TOP (1) limits the result to zero or one row, so this is true exactly when a mapping
            // exists.
            if (dt.Rows.Count == 1)
            {
                // The comment is appended with no separator; a null remark concatenates as empty,
                // so the remark becomes just the comment.
                order.orderRemark += dt.Rows[0]["Comment"].ToString();
            }

            // Trimming runs whether or not a comment was added; the same order instance is changed
            // in place and returned.
            if (!string.IsNullOrEmpty(order.orderRemark))
                order.orderRemark = order.orderRemark.Trim();

            return order;
        }

        /// <summary>
        /// Adds one OrderTracker row stamped with the server time; null arguments are stored as
        /// empty strings.
        /// </summary>
        protected void LogToOrderTracker(string ordernumber, string clientstate, string status, string externalDocumentNUmber, string customernumber)
        {
            if (pc == null)
            {
                pc = new DBFacade(false);
            }

            // Any failure inside the insert is swallowed so tracking never interrupts the caller;
            // creating the facade sits outside the try and can still throw.
            try
            {
                if (externalDocumentNUmber == null) { externalDocumentNUmber = ""; }
                if (customernumber == null) { customernumber = ""; }

                List<SqlParameter> lp = new List<SqlParameter>();
                lp.Add(new SqlParameter("@ordernumber", ordernumber ?? ""));
                lp.Add(new SqlParameter("@clientstate", clientstate ?? ""));
                lp.Add(new SqlParameter("@status", status ?? ""));
                lp.Add(new SqlParameter("@externalDocumentNumber", externalDocumentNUmber));
                lp.Add(new SqlParameter("@customernumber", customernumber));

                pc.ExecuteNonQuery(@"insert into [ValsaTor].[orderbroker].[OrderTracker] 
                                    ([Ordernumber] ,[Clientstate] ,[BufferInserted] ,[BufferStatus] ,[ExternalDocumentNumber],[CustomerNumber]) 
                                        values(@ordernumber, @clientstate, GETDATE(), @status, @externalDocumentNumber, @customernumber)", lp, true);

            }
            catch (Exception)
            {

            }            

        }

        /// <summary>
        /// True only when a Message row with this identifier already has GatewayStatus 'Read and
        /// forwarded'; rows in other states don't count. A null identifier is searched as an empty
        /// string.
        /// </summary>
        protected bool CheckIfOrderHasBeenInsertedBefore(string orderUniqueIdentifier)
        {
            if (pc == null)
            {
                pc = new DBFacade(false);
            }
            string query = @"SELECT TOP (1) [ID]  FROM [ValsaTor].[orderbroker].[Message] where [OrderUniqueIdentifier] = @orderUniqueIdentifier AND GatewayStatus='Read and forwarded'";
            List<SqlParameter> lp = new List<SqlParameter>();
            lp.Add(new SqlParameter("@orderUniqueIdentifier", orderUniqueIdentifier ?? ""));
            var dt = pc.GetDataTable(query, lp);
            if (dt.Rows.Count == 1)
                return true;

            return false;
        }

        public string ConvertDatatableToJson(DataRow dr)
        {
            // A null row gives an empty string rather than JSON text.
            if (dr == null)
            {
                return string.Empty;
            }

            // Create a dictionary to hold the column names and values
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            // Loop through each column in the DataRow
            foreach (DataColumn col in dr.Table.Columns)
            {
                // Add the column name and value to the dictionary
                dictionary[col.ColumnName] = dr[col];
            }

            // Serialize the dictionary to JSON
            return JsonConvert.SerializeObject(dictionary);
        }

        /// <summary>
        /// Writes the input and output documents of a mapping as one OrderMappingLog row; unlike
        /// LogToOrderTracker, database errors reach the caller.
        /// </summary>
        public void LogOrderToDatabase(string injson, string outjson, string ordernumber, string customerref, string customername)
        {
            if (pc == null)
            {
                pc = new DBFacade(false);
            }


            string query = @"  INSERT INTO  [ValsaTor].[orderbroker].[OrderMappingLog]
                          ([OrderNumber]
                              ,[CustomerRef]
                              ,[CustomerName]
                              ,[Timestamp]
                              ,[InDocument]
                              ,[OutDocument])
	                          VALUES
	                          (
	                          @ordernumber, @customerref, @customername, GETDATE(), @injson, @outjson
	                          )";

            List<SqlParameter> lp = new List<SqlParameter>();
            lp.Add(new SqlParameter("@ordernumber", ordernumber ?? ""));
            lp.Add(new SqlParameter("@customerref", customerref ?? ""));
            lp.Add(new SqlParameter("@customername", customername ?? ""));
            lp.Add(new SqlParameter("@injson", injson ?? ""));
            lp.Add(new SqlParameter("@outjson", outjson ?? ""));

            pc.ExecuteNonQuery(query, lp, true);
        }


        /// <summary>
        /// Returns "Edu order" when sourceSegment is B2G in any casing, "EDU order" when the
        /// account is a B2G customer for this client state, otherwise an empty string. The two
        /// labels differ in casing.
        /// </summary>
        public string GetB2Gcomment(string guessedAccountNumnber, string clientState, string sourceSegment = "")
        {
            if (sourceSegment.ToUpper() == "B2G")
                return "Edu order";

            // The segment test comes first, so a B2G segment yields a label even without an
            // account number; without one, no lookup runs.
            if (string.IsNullOrEmpty(guessedAccountNumnber))
                return string.Empty;


            string query = @"SELECT TOP (1) usertype
                  FROM [DatahubMaster].[masterdb].[BcCustomers]
                  where number=@number and clientState=@clientState and usertype='B2G'";

            List<SqlParameter> lp = new List<SqlParameter>();
            lp.Add(new SqlParameter("@number", guessedAccountNumnber));
            lp.Add(new SqlParameter("@clientState", clientState ?? ""));

            if (pc == null)
            {
                pc = new DBFacade(false);
            }
            var dt = pc.GetDataTable(query, lp);
            if (dt.Rows.Count == 1)
                return "EDU order";

            return string.Empty;
        }

        // This function is to be used for web orders to leverage the same AI as EDIs.
        public BCCustomOrder HandleAIorderMatch(BCCustomOrder order, string clientstate)
        {
            // Scoring and the log insert happen even when the order already has a customer number,
            // so every order leaves a log row.
            var guessedCustomerNumber = LogOrderToAIDatabase(order, clientstate);
            if (!string.IsNullOrEmpty(order.customerNumber))
                return order;

            // A guess is applied only when the order had no customer number; an empty guess leaves
            // it as it was.
            if (!string.IsNullOrEmpty(guessedCustomerNumber))
            {
                order.customerNumber = guessedCustomerNumber;
            }

            return order;
        }

        /// <summary>
        /// Scores the order, records the order's identifying fields with the guess in
        /// AIOrderMappingLog, and returns the guessed number, or an empty string when scoring found
        /// nothing.
        /// </summary>
        private string LogOrderToAIDatabase(BCCustomOrder order, string clientstate)
        {
            if (pc == null)
            {
                pc = new DBFacade(false);
            }


            var aiResult = GetOrderAIScore(order, clientstate);
            string calculatedNumber = "";
            int guessedScore = 0;
            // A null score (no accepted match) is logged as an empty guessed number with score 0.
            if (aiResult != null)
            {
                calculatedNumber = aiResult.Item1;
                guessedScore = aiResult.Item2;
            }



            string query = @"INSERT INTO [ValsaTor].[orderbroker].[AIOrderMappingLog]
                            ([ClientState]
                            ,[OrderNumber]
                            ,[CustomerReference]
                            ,[GLN]
                            ,[ShipToAddressLine1]
                            ,[BillToAddressLine1]
                            ,[ShipToEmail]
                            ,[CustomerNumber]
                            ,[GuessedNumber]
                            ,[GuessedScore]
                            )
                            VALUES
                            ( @clientState
                            , @orderNumber
                            , @customerReference
                            , @gln
                            , @shipToAddressLine1
                            , @billToAddressLine1
                            , @shipToEmail
                            , @customerNumber
                            , @guessedNumber
                            , @guessedScore )";


            List<SqlParameter> lp = new List<SqlParameter>();
            lp.Add(new SqlParameter("@clientState", clientstate ?? ""));
            lp.Add(new SqlParameter("@orderNumber", order.number ?? ""));
            // Web orders use yourReference as the customer reference; all others use
            // externalDocumentNumber.
            if (order.orderBroker == "Web")
                lp.Add(new SqlParameter("@customerReference", order.yourReference ?? ""));
            else
                lp.Add(new SqlParameter("@customerReference", order.externalDocumentNumber ?? ""));

            lp.Add(new SqlParameter("@gln", order.glnNo ?? ""));
            lp.Add(new SqlParameter("@shipToAddressLine1", order.shipToAddressLine1 ?? ""));
            lp.Add(new SqlParameter("@billToAddressLine1", order.billToAddressLine1 ?? ""));
            lp.Add(new SqlParameter("@shipToEmail", order.shipToEmail ?? ""));
            lp.Add(new SqlParameter("@customerNumber", order.customerNumber ?? ""));

            lp.Add(new SqlParameter("@guessedNumber", calculatedNumber));
            lp.Add(new SqlParameter("@guessedScore", guessedScore));


            pc.ExecuteNonQuery(query, lp, true);

            return calculatedNumber;
        }

        /// <summary>
        /// Looks for a customer number in past mapping rows whose search string fits this GLN,
        /// address and email, and returns it with its hit count, or null. It rejects the result
        /// when nothing matches, when the best row scores 0, or when the best score is under 80% of
        /// the top two scores.
        /// </summary>
        public Tuple<string, int> GetOrderAIScore(string gln, string shiptoaddress1, string shiptoemail, string clientState, string ordernumber)
        {
            // Inputs are trimmed, lower-cased and stripped of apostrophes before matching.
            gln = gln.Trim().ToLower().Replace("'","");
            shiptoaddress1 = shiptoaddress1.Trim().ToLower().Replace("'","");
            shiptoemail = shiptoemail.Trim().ToLower().Replace("'","");

            if (pc == null)
            {
                pc = new DBFacade(false);
            }

            // On every call, mapping rows whose customer, calculated or guessed number belongs to
            // a dropship customer are deleted, so those customers can never be the history matched
            // below.
            pc.ExecuteNonQuery(@"DELETE  FROM [ValsaTor].[orderbroker].[AIOrderMappingLog] WHERE CustomerNumber IN (SELECT [number]       FROM [DatahubMaster].[masterdb].[BcCustomers]  WHERE DropshipCustomer=1);
                                        DELETE  FROM [ValsaTor].[orderbroker].[AIOrderMappingLog] WHERE CalculatedCustomerNumber IN (SELECT [number]       FROM [DatahubMaster].[masterdb].[BcCustomers]  WHERE DropshipCustomer=1);
                                        DELETE  FROM [ValsaTor].[orderbroker].[AIOrderMappingLog] WHERE GuessedNumber IN (SELECT [number]       FROM [DatahubMaster].[masterdb].[BcCustomers]  WHERE DropshipCustomer=1) ;", null, true);

            // The pattern is gln%address%email with no trailing wildcard, so the search string
            // must start with the GLN and end with the email. With an empty email it becomes
            // gln%address%, which accepts any ending. counter is the group's row count, forced to
            // 0 when the customer's eanNumber differs from the logged GLN. A NULL on either side
            // fails the inequality and keeps the count. Rows are sorted by that value, so row 0 is
            // the best.
            string query = @"
					  SELECT 
                           [SearchString]
	                      ,CalculatedCustomerNumber
	                      ,CASE WHEN c.eanNumber <> l.gln THEN 0 ELSE COUNT(*) END AS counter
					  ,L.GLN
					  ,c.eanNumber
                      FROM [ValsaTor].[orderbroker].[AIOrderMappingLog] l 
                        JOIN DatahubMaster.masterdb.BcCustomers c ON l.CalculatedCustomerNumber=c.number AND l.ClientState=c.clientState

                      WHERE searchString LIKE @gln + '%' + @shipToAddress1 + '%' + @shipToEmail  
					  --AND l.ClientState = @clientState 
					  AND CalculatedCustomerNumber>''
                      GROUP BY SearchString, CalculatedCustomerNumber,L.GLN
					  ,c.eanNumber
                      ORDER BY CASE WHEN c.eanNumber <> l.gln THEN 0 ELSE COUNT(*) END desc";

            List<SqlParameter> debugParameters = new List<SqlParameter>();
            debugParameters.Add(new SqlParameter("@clientState", clientState ?? ""));
            debugParameters.Add(new SqlParameter("@orderNumber", ordernumber ?? ""));
            debugParameters.Add(new SqlParameter("@sql", query));

            // The debug row is inserted before the search, and SELECT @@IDENTITY returns its id;
            // each exit below updates that row with the reason for its outcome.
            var insertedid = pc.ExecuteNonQueryReturnID("INSERT INTO [ValsaTor].[orderbroker].[AIOrderMappingDebugLog] ([ClientState], [OrderNumber], [SQL]) VALUES (@clientState, @orderNumber, @sql) SELECT @@IDENTITY", debugParameters, true);

            string debug = "";

            List<SqlParameter> lp = new List<SqlParameter>();
            lp.Add(new SqlParameter("@clientState", clientState));
            // Escaping makes literal [, % and _ in the input match themselves, while the %
            // separators in the query stay wildcards.
            lp.Add(new SqlParameter("@gln", EscapeLikePattern(gln)));
            lp.Add(new SqlParameter("@shipToAddress1", EscapeLikePattern(shiptoaddress1)));
            lp.Add(new SqlParameter("@shipToEmail", EscapeLikePattern(shiptoemail)));
            var dt = pc.GetDataTable(query, lp);
            if (dt.Rows.Count == 0)
            {
                debug = "No matching records found. ";
                pc.ExecuteNonQuery($"update [ValsaTor].[orderbroker].[AIOrderMappingDebugLog] SET DebugString='{debug.Replace("'", "''")}' WHERE id={insertedid}", null, true);
                return null;
            }

            string calculatedCustomerNumber = "";
            int counter = 0;
            // Always true here, because an empty result returned above.
            if (dt.Rows.Count > 0)
            {
                var dr = dt.Rows[0];
                calculatedCustomerNumber = dr["CalculatedCustomerNumber"].ToString();
                counter = Convert.ToInt32(dr["counter"]);
                if (counter == 0)
                {
                    debug += "Best match has 0 in score (" + calculatedCustomerNumber + "). ";
                    pc.ExecuteNonQuery($"update [ValsaTor].[orderbroker].[AIOrderMappingDebugLog] SET DebugString='{debug.Replace("'", "''")}' WHERE id={insertedid}", null, true);
                    return null;
                }
            }
            if (dt.Rows.Count > 1)
            {
                List<int> counterList = new List<int>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Other rows for the best customer number are skipped; only the first row
                    // keeps that customer's counter.
                    if (dr != dt.Rows[0] && dr["CalculatedCustomerNumber"].ToString() == calculatedCustomerNumber)
                        continue;
                    counterList.Add(Convert.ToInt32(dr["counter"]));
                }

                // The ratio uses the two highest scores, where other rows for the best customer
                // number are left out so it does not compete with itself.
                counterList = counterList.OrderByDescending(p => p).ToList();

                var mytop2 = counterList.Take(2).ToList();

                // c1 is the top row's counter, already known to be above 0, so the division below
                // cannot divide by zero.
                double c1 = Convert.ToDouble(mytop2[0]);
                // When every other row belongs to the best customer, c2 is 0 and the ratio is 1,
                // so the match is accepted.
                double c2 = mytop2.Count > 1 ? Convert.ToDouble(mytop2[1]) : 0;

                // Example: rows A=10, A=3, B=2 give the list [10, 2], so d = 10/12 ≈ 0.83 and A is
                // accepted; with B=3 instead, d = 10/13 ≈ 0.77 and null is returned.
                double d = c1 / (c1 + c2);
                string calculation = Math.Round(d, 2).ToString();
                if (d < 0.8)
                {
                    debug += $"Two matching records within 80% limit. {c1} / {c1}+{c2} = {calculation} ";
                    pc.ExecuteNonQuery($"update [ValsaTor].[orderbroker].[AIOrderMappingDebugLog] SET DebugString='{debug.Replace("'", "''")}' WHERE id={insertedid}", null, true);
                    return null;
                }
            }


            pc.ExecuteNonQuery($"update [ValsaTor].[orderbroker].[AIOrderMappingDebugLog] SET DebugString='Match found' WHERE id={insertedid}", null, true);
            // The returned score is the best row's counter, not the ratio.
            return Tuple.Create(calculatedCustomerNumber, counter);
        }

        private static string EscapeLikePattern(string value)
        {
            // "[" must be replaced first; otherwise the brackets added around % and _ would be
            // escaped again. Example: "50%_a" becomes "50[%][_]a".
            return value.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
        }

        //This function is to be used for web orders to leverage the same AI as EDIs.
        public Tuple<string, int> GetOrderAIScore(BCCustomOrder order, string clientState)
        {
            // Tries weaker key sets in turn: GLN, address and email first, then GLN and address
            // with an empty email. yourReference is passed as the order number for the debug log.
            Tuple<string, int> result = null;

            //First option gln, address, email..
            if (!string.IsNullOrEmpty(order.glnNo) && !string.IsNullOrEmpty(order.shipToAddressLine1) && !string.IsNullOrEmpty(order.shipToEmail))
            {
                result = GetOrderAIScore(order.glnNo, order.shipToAddressLine1, order.shipToEmail, clientState, order.yourReference);
            }
            // Runs when the first attempt found nothing or was skipped for a missing email.
            if (result == null && !string.IsNullOrEmpty(order.glnNo) && !string.IsNullOrEmpty(order.shipToAddressLine1))
            {
                result = GetOrderAIScore(order.glnNo, order.shipToAddressLine1, "", clientState, order.yourReference);
            }
            // An order with a GLN never reaches the email-only attempt, even when both GLN
            // attempts returned null.
            if (!string.IsNullOrEmpty(order.glnNo))
            {
                return result;
            }

            // Without a GLN, an email is required for any further attempt.
            if (string.IsNullOrEmpty(order.shipToEmail))
            {
                return result;
            }

            if (result == null)
            {
                // The address may be null here and is then passed as an empty string.
                result = GetOrderAIScore("", order.shipToAddressLine1 ?? "", order.shipToEmail, clientState, order.yourReference);
            }

            // Without a GLN, result can only be set by the attempt above, which uses an empty GLN,
            // so the pattern begins with a wildcard and matches on address and email alone.
            return result;
        }


    }

}
