/*
 * Builds Business Central API URLs for one company, sends them through a BcConnect created from a
 * client-state string, and turns the JSON replies into model objects. Lookups either filter by a
 * number or address a record by its id, and values placed inside quoted filter literals go through
 * EscapeODataValue first. The bulk maintenance methods fetch every custom sales order and then
 * delete, patch or resubmit the orders one request at a time. Posting a warehouse shipment patches
 * each line's quantity first and calls the finish action on the header only after that, raising
 * typed exceptions when either step fails.
 */
using ValsaTor.BC.Models.Requests;
using ValsaTor.BC.Models.Requests.Order;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.BC;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Formatting = Newtonsoft.Json.Formatting;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using ValsaTor.BC.Models;
using ValsaTor.Exceptions;
using BCCustomOrders = ValsaTor.BC.Models.Responses.BCCustomOrders;
using Value = ValsaTor.Wms.Models.BC.Value;

namespace ValsaTor.BC
{
    public class OrderFactory
    {
        /// <summary>
        /// Every URL built below embeds conn.GetCompanyGuid(), so the company is fixed by the
        /// client state given at construction.
        /// </summary>
        private BcConnect conn = null;
        public OrderFactory(string clientState)
        {
            conn = new BcConnect(clientState);
        }


        /// <summary>
        /// Because this constructor is private, code outside the class can only create instances
        /// through the client-state constructor, which sets conn.
        /// </summary>
        private OrderFactory()
        {

        }

        /// <summary>
        /// A single quote ends an OData string literal, so each quote is doubled: "O'Neil" becomes
        /// "O''Neil" inside the filter. A null input returns null, and string interpolation writes
        /// that as an empty literal ''.
        /// </summary>
        private static string EscapeODataValue(string value)
        {
            return value?.Replace("'", "''");
        }

        #region CustomOrders


        public bool CreateOrder(BcOrder root)
        {
            string resourceString = "/salesOrders";
            // Null properties are left out of the body, so the server never receives explicit
            // nulls for unset fields.
            var jsonbody = JsonConvert.SerializeObject(root, Newtonsoft.Json.Formatting.None,
                            new Newtonsoft.Json.JsonSerializerSettings
                            {
                                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                            });
            var content = new StringContent(jsonbody, Encoding.UTF8, "application/json");

            // The response is only written to the console, so this method returns true whatever
            // status the POST gets back.
            var response = conn.Post(resourceString, new List<string[]>(), "json", content, new List<string[]>(), true);
            Console.WriteLine(response.Content);
            return true;
        }
        public RestfulResponse DoCleanup()
        {
            // This URL has no leading slash, unlike most of the other resource strings in this
            // class, and it returns every custom sales order without a filter.
            string lookupUrl = "api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders";
            var response = conn.Get(lookupUrl, new List<string[]>(), "json", new List<string[]>());
            // If the lookup fails, nothing is deleted and the failed lookup response is returned
            // to the caller.
            if (response.IsSuccessStatusCode)
            {
                var allorders = Newtonsoft.Json.JsonConvert.DeserializeObject<BCCustomOrders>(response.Content);
                Console.WriteLine("Found: " + allorders.value.Count());
                var ordercount = allorders.value.Count();
                var cur = 0;

                foreach (var order in allorders.value)
                {
                    var orderId = order.id.ToString();

                    // Each order is addressed by its id in entity-key form, customSalesOrders(id).
                    var deleteUrl = "api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders(" + orderId + ")";

                    // The result of the delete is not checked, and the method's return value is
                    // still the original lookup response.
                    conn.Delete(deleteUrl, new List<string[]>(), "json", new List<string[]>());

                    Console.WriteLine("Order deleted: " + orderId);
                    // cur is printed before it is incremented, so three orders print "0 of 3", "1
                    // of 3" and "2 of 3".
                    Console.WriteLine($"{cur} of {ordercount}");
                    cur++;
                }
            }
            return response;
        }


        public RestfulResponse DoCleanupAndReinsert()
        {
            // The broker is created once and reused for every order that gets resubmitted in the
            // loop below.
            var orderBroker = new ValsaTor.Order.OrderBroker("prod");
            string lookupUrl = "api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders";
            var response = conn.Get(lookupUrl, new List<string[]>(), "json", new List<string[]>());
            if (response.IsSuccessStatusCode)
            {
                var allorders = Newtonsoft.Json.JsonConvert.DeserializeObject<BCCustomOrders>(response.Content);
                Console.WriteLine("Found: " + allorders.value.Count());
                var ordercount = allorders.value.Count();
                var cur = 0;

                foreach (var order in allorders.value)
                {
                    // Only orders whose orderBroker equals "Web" are deleted and resubmitted, and
                    // all other orders are skipped untouched.
                    if(order.orderBroker == "Web")
                    {
                        var orderId = order.id.ToString();

                        var deleteUrl = "api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders(" + orderId + ")";

                        conn.Delete(deleteUrl, new List<string[]>(), "json", new List<string[]>());

                        Console.WriteLine("Order deleted: " + orderId);
                        // ordercount includes the skipped orders but cur counts only "Web" orders,
                        // so the progress line can end below the total.
                        Console.WriteLine($"{cur} of {ordercount}");

                        var ordernumber = order.number;
                        // The order is deleted before it is resubmitted by number, so if RunCycle
                        // throws, the order stays deleted and the rest of the loop does not run.
                        orderBroker.RunCycle("magento", ordernumber);

                        cur++;
                    }
                }
            }
            return response;
        }


        /// <summary>
        /// Despite the name, nothing is deleted: every custom order gets its e_mail patched to a
        /// fixed address.
        /// </summary>
        public RestfulResponse DoCleanup2()
        {
            string lookupUrl = "api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders";
            var response = conn.Get(lookupUrl, new List<string[]>(), "json", new List<string[]>());
            if (response.IsSuccessStatusCode)
            {
                var allorders = Newtonsoft.Json.JsonConvert.DeserializeObject<BCCustomOrders>(response.Content);
                Console.WriteLine("Found: " + allorders.value.Count());
                var ordercount = allorders.value.Count();
                var cur = 0;

                foreach (var order in allorders.value)
                {
                    var orderId = order.id.ToString();

                    var orderUrl = "api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders(" + orderId + ")";



                    var emailPatch = new
                    {
                        e_mail = "perftest@shop.example"
                    };
                    // The anonymous object serializes to a body holding only e_mail, so the PATCH
                    // leaves every other field of the order unchanged.
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(emailPatch);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    // The patch response is ignored, so a failure on one order does not stop the
                    // loop from patching the rest.
                    conn.Patch(orderUrl, new List<string[]>(), "json", content, new List<string[]>());

                    Console.WriteLine("Order patched: " + orderId);
                    Console.WriteLine($"{cur} of {ordercount}");
                    cur++;
                }
            }
            return response;
        }

        /// <summary>
        /// Returns the number of delete requests sent, not the number of deletes that succeeded. If
        /// the lookup fails or finds no match, the result is 0.
        /// </summary>
        public int LookupCustomOrderAndDelete(string externalDocumentId)
        {
            var deletedCount = 0;

            // Every order whose externalDocumentNumber matches is deleted, so duplicates sharing
            // one external number are all removed.
            string lookupUrl = $"api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/customSalesOrders?$filter=externalDocumentNumber eq '{EscapeODataValue(externalDocumentId)}'";
            var response = conn.Get(lookupUrl, new List<string[]>(), "json", new List<string[]>());
            if (response.IsSuccessStatusCode)
            {
                var allorders = Newtonsoft.Json.JsonConvert.DeserializeObject<BCCustomOrders>(response.Content);
                Console.WriteLine("Found: " + allorders.value.Count());
                var ordercount = allorders.value.Count();
                var cur = 0;

                foreach (var order in allorders.value)
                {
                    var orderId = order.id.ToString();

                    var deleteUrl = $"api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/customSalesOrders({orderId})";

                    conn.Delete(deleteUrl, new List<string[]>(), "json", new List<string[]>());
                    cur++;
                    deletedCount++;
                }
            }

            return deletedCount;
        }

        public RestfulResponse CreateCustomSalesOrder(Models.Requests.BCCustomOrder root)
        {

            // Unlike the other custom-order URLs in this class, this one starts with "/api".
            var resourceString = "/api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders";
            var jsonbody = JsonConvert.SerializeObject(root, Newtonsoft.Json.Formatting.None,
                            new Newtonsoft.Json.JsonSerializerSettings
                            {
                                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                            }
                );


            // The repair runs on the serialized JSON text, so it rewrites matching sequences in
            // every string field of the order at once.
            jsonbody = RemoveWronglyEncodedCharacters(jsonbody);


            var content = new StringContent(jsonbody, Encoding.UTF8, "application/json");



            var response = conn.Post(resourceString, new List<string[]>(), "json", content, new List<string[]>());
            // The sent body is attached to the response so callers can log or inspect exactly what
            // was posted.
            response.RequestBody = jsonbody;

            return response;

        }

        /// <summary>
        /// Replaces wrongly encoded characters
        /// Ã¸ - ø
        /// Ã¥ - å
        /// Ã¦ - æ
        /// Ã© - e
        /// Ã - Ø  - Must stay-after the first one
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private string RemoveWronglyEncodedCharacters(string json)
        {
            // Each replacement works on the output of the previous one, so the order of these
            // calls decides what text each later call can still match.
            json = json.Replace("Ã¸", "ø");
            json = json.Replace("Ã¥", "å");
            json = json.Replace("Ã¦", "æ");
            json = json.Replace("Ã©", "e");

            // This replacement handles the lead character left standing alone once the four pair
            // replacements above have run.
            json = json.Replace("Ã", "Ø");


            return json;
        }

        public RestfulResponse CountCustomSalesOrders()
        {
            
            // The $count segment asks the API for the number of records instead of the records
            // themselves, and the raw response is handed back to the caller unparsed.
            var resourceString = "/api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders/$count";


            var response = conn.Get(resourceString, new List<string[]>(), "json", null);

            return response;


        }

        public BCCustomOrders GetAllBCCustomOrders()
        {
            var resourceString = "/api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/customSalesOrders";
            // The status code is not checked, so an error body is passed to the deserializer just
            // like a normal reply.
            var response = conn.Get(resourceString, new List<string[]>(), "json", null);
            var res = JsonConvert.DeserializeObject<BCCustomOrders>(response.Content);

            return res;
        }

        public BcSalesOrders GetAllSalesOrders()
        {
            // $select limits each returned order to number and externalDocumentNumber, so every
            // other property of the deserialized orders keeps its default value.
            var resourceString = "/api/v2.0/companies(" + conn.GetCompanyGuid() + ")/salesOrders?$select=number,externalDocumentNumber";
            var response = conn.Get(resourceString, new List<string[]>(), "json", null);
            var res = JsonConvert.DeserializeObject<BcSalesOrders>(response.Content);

            return res;
        }
        #endregion

        #region BCOrders

        /// <summary>
        /// Returns a BC Order from its resource string in the return uri
        /// </summary>
        /// <returns></returns>
        public BcSalesOrder GetOrderByResourceString(string resource)
        {
            // The resource string is passed through unchanged, so the caller must supply a path
            // that conn.Get accepts, for example one taken from a location returned by an earlier
            // request.
            var resourceString = resource;
            var response = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
            var res = JsonConvert.DeserializeObject<BcSalesOrder>(response.Content);
            return res;
        }


        /// <summary>
        /// Looks up a sales order with its lines by its order number.
        /// </summary>
        /// <param name="orderno"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public BcSalesOrder GetBcSalesOrderByOrderNo(string orderno)
        {
            // $expand=salesOrderLines brings the lines back inside the same reply, so no second
            // request is needed to get them.
            string resourceString = $"/api/v2.0/companies({conn.GetCompanyGuid()})/salesOrders?$filter=number eq '{EscapeODataValue(orderno)}'&$expand=salesOrderLines";
            var response = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
            var orders = JsonConvert.DeserializeObject<BcSalesOrders>(response.Content);

            // When several orders share the number, the first one in the reply is returned; when
            // none match, the method throws instead of returning null.
            if (orders.value.Count > 0)
            {
                var order = orders.value.First();
                return order;
            }
            throw new Exception("Order not found: " + orderno);
        }


        #endregion

        #region Warehouse Operations

        public BCWarehouseReceipts GetWarehouseReciept()
        {
            // No filter is applied, so every warehouse receipt in the company is returned in a
            // single reply.
            var resourceString = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() + ")/warehouseReceipts";


            var response = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
            var res = JsonConvert.DeserializeObject<BCWarehouseReceipts>(response.Content);

            return res;


        }

        public BCWarehouseShipments GetWarehouseShipmentFromSalesEntityOrdernumber(string salesEntityOrderNumber)
        {
            var resourceString = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/warehouseShipments?$filter=salesEntityOrderNo eq '{EscapeODataValue(salesEntityOrderNumber)}'";


            var response = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
            var res = JsonConvert.DeserializeObject<BCWarehouseShipments>(response.Content);

            return res;


        }


        public BCMigrationSalesOrders? GetMigrationSalesOrder(string ordernumber)
        {
            // Returns the deserialized collection as it is, which may hold zero, one or several
            // matching migration orders.
            var resourceString = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/migrationSalesOrders?$filter=number eq '{EscapeODataValue(ordernumber)}'";
            var response = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
            var res = JsonConvert.DeserializeObject<BCMigrationSalesOrders>(response.Content);
            return res;
        }

        public BCMigrationSalesOrders?GetReleasedMigrationSalesOrder()
        {
            // The filter value 'released' is a fixed literal, so it is not passed through
            // EscapeODataValue.
            var resourceString = "/api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() + ")/migrationSalesOrders?$filter=status eq 'released' ";
            var response = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
            var res = JsonConvert.DeserializeObject<BCMigrationSalesOrders>(response.Content);
            return res;
        }


        public BCWarehouseReceipts GetWarehouseRecieptByID(string bcid)
        {
            // Addressing a receipt by key returns a single object, not an object inside a "value"
            // array; bcid is not escaped because it sits in key parentheses rather than a quoted
            // filter.
            var resourceString = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/warehouseReceipts({bcid})?$expand=warehouseReceiptLines";

            var response = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
            if (response.IsSuccessStatusCode)
            {
                var wrapper = new BCWarehouseReceipts();
                // The single object is deserialized directly and wrapped in a one-element array,
                // so callers can read it the same way as the result of a list query.
                var res = JsonConvert.DeserializeObject<Value>(response.Content);
                wrapper.value = new Value[1] { res };
                return wrapper;
            }
            else
            {
                // Any non-success status lands here, not only a not-found reply.
                throw new Exception("Warehouse receipt (PO) not found");
            }



        }




        public BCWarehouseShipments GetOrderByID(string bcid)
        {
            // The nested $expand brings back the sales comment lines of each shipment line,
            // together with the header's own comment lines, in one request.
            var resourceString = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/warehouseShipments({bcid})?$expand=flexCommentLines,salesCommentLines,warehouseShipmentLines($expand=salesCommentLines)";
            var response = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
            if (response.IsSuccessStatusCode)
            {
                var wrapper = new BCWarehouseShipments();
                var res = JsonConvert.DeserializeObject<BCWarehouseShipment>(response.Content);
                // Wrapped in a one-element list, the same way as the receipt lookup above, so the
                // return type matches the collection queries.
                wrapper.value = new List<BCWarehouseShipment>() { res };


                return wrapper;
            }
            else
            {
                // Every non-success status is reported as WarehouseDocumentNotFound, including
                // errors unrelated to a missing document.
                throw new WarehouseDocumentNotFound("Warehouse shipment (SO) not found");
            }
        }

        #endregion

        #region Patching

        public RestfulResponse PatchElementOnCustomOrder(string element, string value, string id, string remark, string email, string contact, string gln, string shiptoname, string shiptoemail, string shiptophone)
        {
            var customOrderResourceString = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/customSalesOrders({id})";
            // Each null argument is sent as an empty string, so every listed field is written on
            // every patch. value goes to status and gln goes to ean.
            var value_transformed = new
            {
                status = value ?? "",
                remark = remark ?? "", //A value must always be sent when patching, so the remark is never cleared.
                email = email ?? "",
                ean = gln ?? "",
                contact = contact ?? "",
                shipToName = shiptoname ?? "",
                shipToEmail = shiptoemail ?? "",
            };
            var json = JsonConvert.SerializeObject(value_transformed);


            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = conn.Patch(customOrderResourceString, new List<string[]>(), "json", content, new List<string[]>());
            return response;
        }

        #endregion




        #region Done Work
        /// <summary>
        /// Runs in three steps: it checks the input, patches every shipment line, and then finishes
        /// the header. resp only gathers the line responses, which are attached to the returned
        /// post response.
        /// </summary>
        public RestfulResponse CreateWarehouseShipmentReceipt(BCWarehouseShipment root, string hqordernumber)
        {
            var resp = new RestfulResponse();
            if (root.orderNo == null)
            {
                Logging.GetInstance().LogError("Orderno is null", root.orderNo);
                throw new Exception("Ordernumber is null");
            }



            // The header is found by the HQ order number together with root.pickNote. This lookup
            // throws when zero or several shipments match, and it runs before the check on the
            // lines below.
            var headerId = LookupWarehouseShipmentReceiptFromOrderNo(hqordernumber, root.pickNote).id;
            if (root.warehouseShipmentLines == null)
            {
                Logging.GetInstance().LogError("Order " + root.orderNo + " has no orderlines", root.orderNo);
                throw new Exception("Order " + root.orderNo + " has no orderlines");
            }

            // Update lines

            var updatecount = 0;
            foreach (var warehouseShipmentLine in root.warehouseShipmentLines)
            {
                var lineResourceString = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/warehouseShipmentLines({warehouseShipmentLine.id})";
                // Each line's confirmed quantity, qtyConf, is written to qtyToShipToReturn on the
                // server line with the same id.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    qtyToShipToReturn = warehouseShipmentLine.qtyConf,
                });

                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = conn.Patch(lineResourceString, new List<string[]>(), "json", content, new List<string[]>());
                if (!response.IsSuccessStatusCode)
                {
                    // The loop stops at the first failed patch. Lines patched before it stay
                    // changed on the server, and the header is never finished.
                    throw new OrderLinesNotPostedException("Not all lines on this order was posted correctly. Handling is aborted, and awiting the retry cycle", response);
                }
                resp.SubResponses.Add(response);
                if (response.IsSuccessStatusCode)
                {
                    // Because a failed patch has already thrown, updatecount equals the number of
                    // lines handled, for example "3 lines of 3" once all three lines are patched.
                    updatecount++;
                    Logging.GetInstance().LogInformation("Order " + root.orderNo + " Line is updated: " + response.HttpStatusCode.ToString(), root.orderNo);
                }
            }




            #region post


            // The bound action setStatusToFinished is called on the header id found above and
            // sends no body.
            var posturl = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/warehouseShipmentUpdates({headerId})/Microsoft.NAV.setStatusToFinished";
            var response2 = conn.Post(posturl, new List<string[]>(), "json", null, new List<string[]>());

            // The line responses are copied onto the post response, so the caller gets both steps
            // in a single object.
            response2.SubResponses = resp.SubResponses;
            if (response2.IsSuccessStatusCode)
            {
                response2.BrokerMessage = $"Order {root.orderNo} was posted, and {updatecount} lines of {root.warehouseShipmentLines.Count} were upodated";
                Logging.GetInstance().LogInformation("Order " + root.orderNo + " Post action: " + response2.HttpStatusCode.ToString() + " | " + response2.HttpStatusMessage, root.orderNo);
            }
            else
            {
                response2.BrokerMessage = $"Order {root.orderNo} was NOT posted.  and {updatecount} lines of {root.warehouseShipmentLines.Count} were upodated. Post action: " + response2.HttpStatusCode.ToString() + " | " + response2.HttpStatusMessage;
                // The content is lowercased before the check, so "Deadlocked" is matched as well.
                // The two exception types let callers tell a deadlock apart from any other posting
                // failure.
                if (response2.Content.ToLower().Contains("deadlocked"))
                {
                    throw new DeadlockException("Order " + root.orderNo + " could not be posted due to deadlock on SalesTable: " + response2.Content, response2);

                }
                else
                {
                    throw new OrderNotPostedException("Order " + root.orderNo + " could not be posted: " + response2.Content, response2);

                }

            }



            #endregion


            return response2;

        }

        #endregion


        #region Lookups

        /// <summary>
        /// Looks up and returns all warehouse shipments on the BC instance
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public BCWarehouseShipments GetAllWarehouseShipments()
        {
            var lookupUrl = $"/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() + ")/warehouseShipments/?$expand=warehouseShipmentLines";
            var response = conn.Get(lookupUrl, new List<string[]>(), "json", new List<string[]>());
            var lookuup = JsonConvert.DeserializeObject<BCWarehouseShipments>(response.Content);

            // Throws when the body does not deserialize or has no value array. An empty array is
            // still returned normally.
            if (lookuup != null && (lookuup.value != null))
            {
                return lookuup;
            }
            else
            {
                throw new Exception("Unkown error occured in LookupWarehouseShipmentReceiptFromOrderNo in OrderFactory. lookupurl: " + lookupUrl);
            }
        }

        /// <summary>
        /// Will look up a warehouse shipment doc by ordernumber.
        /// Fails if no docs found or multiple docs found.
        /// </summary>
        /// <param name="orderno"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public BCWarehouseShipment LookupWarehouseShipmentReceiptFromOrderNo(string orderno, string whsdocid)
        {
            // Both the order number and the pick note must match, so one HQ order with several
            // pick notes can still resolve to exactly one shipment.
            var lookupUrl = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/warehouseShipments/?$filter=orderNo eq '{EscapeODataValue(orderno)}' and pickNote eq '{EscapeODataValue(whsdocid)}'&$expand=warehouseShipmentLines";
            var response = conn.Get(lookupUrl, new List<string[]>(), "json", new List<string[]>());
            var lookuup = JsonConvert.DeserializeObject<BCWarehouseShipments>(response.Content);

            if (lookuup != null && (lookuup.value != null))
            {
                // Only an exact match of one is accepted: zero matches and several matches each
                // throw with their own message.
                if (lookuup.value.Count == 1)
                {
                    return lookuup.value[0];
                }
                else if (lookuup.value.Count == 0)
                {
                    throw new Exception("Warehouseshipment for HQ orderno " + orderno + " not found");
                }
                else if (lookuup.value.Count > 1)
                {
                    throw new Exception($"More than 1 Warehouseshipment for HQ orderno {orderno} was found. {lookuup.value.Count} whs docs was found. Please adjust");
                }
            }
            else
            {
                throw new Exception("Unkown error occured in LookupWarehouseShipmentReceiptFromOrderNo in OrderFactory. lookupurl: " + lookupUrl);
            }
            return null;
        }

        

        /// <summary>
        /// Filters on pickNote alone. One match is returned and zero matches throw
        /// WarehouseDocumentNotFound, while more than one match falls through to the null return at
        /// the end.
        /// </summary>
        public BCWarehouseShipment LookupWarehouseShipmentReceiptFromWHSDocNo( string warehouseShipmentDocNumber)
        {
            var lookupUrl = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/warehouseShipments/?$filter=pickNote eq '{EscapeODataValue(warehouseShipmentDocNumber)}'&$expand=warehouseShipmentLines";
            var response = conn.Get(lookupUrl, new List<string[]>(), "json", new List<string[]>());
            var lookuup = JsonConvert.DeserializeObject<BCWarehouseShipments>(response.Content);

            if (lookuup != null && (lookuup.value != null))
            {
                if (lookuup.value.Count == 1)
                {
                    return lookuup.value[0];
                }
                else if (lookuup.value.Count == 0)
                {
                    throw new WarehouseDocumentNotFound("Warehouseshipment for WHS doc " + warehouseShipmentDocNumber + " not found");
                }
            }
            else
            {
                throw new Exception("Unkown error occured in LookupWarehouseShipmentReceiptFromOrderNo in OrderFactory. lookupurl: " + lookupUrl);
            }
            return null;
        }
        #endregion

    }
}
