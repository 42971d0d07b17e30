/*
 * Turns a warehouse shipment into an outbound sales-order header for the warehouse system, and
 * maps that system's pick confirmation back onto the shipment lines. ToApport checks its arguments
 * and reads customer segment, municipality, sub-segment and dropship data from SQL tables. It
 * fills the header fields with fallbacks and builds detail lines from the shipment lines and the
 * box-marketing items. Only then does it evaluate the priority and max-weight rule sets against a
 * PrioOrder built from the finished header. Along the way it writes assembly relation rows,
 * box-marketing log entries, item-journal postings and log rows, and it can send a mapping error
 * mail. FromApport drops box-marketing details by their record-id prefix, sums confirmed
 * quantities per material, and hands them out over the original lines in list order.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Common.Models;
using ValsaTor.Exceptions;
using ValsaTor.Helpers;
using ValsaTor.Order;
using ValsaTor.Order.Models;
using ValsaTor.Wms;
using FromApportT4 = ValsaTor.Wms.FromApport.T4;
using ValsaTor.Wms.Models.BC;
using ValsaTor.Wms.Models.MW;
using ValsaTor.Wms.Models.Middleware.Dropshipment;
using ValsaTor.Wms.Models.Middleware.Dropshipment.Enums;
using ValsaTor.Wms.ToApport.T4;
using CCUtilities.Helpers;
using CCUtilities.Logging;
using CCUtilities.Logging.Events;
using CCUtilities.Models.ApportPrio;
using CCUtilities.RulesEngine;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ValsaTor.Wms_v2.Mappers
{
    /// <summary>
    /// Holds no instance state; each call gets its inputs from arguments and reaches the database,
    /// the value-mapping lists and the logger through static helpers.
    /// </summary>
    public static class ApportWarehouseShipmentMapper
    {
        /// <summary>
        /// Written into the header's Type field as an invariant-culture string, so the value never
        /// picks up culture-specific digits.
        /// </summary>
        private const int DefaultType = 4;
        /// <summary>
        /// Sent as Typename next to DefaultType on every header that ToApport builds.
        /// </summary>
        private const string DefaultTypename = "Ordrestamdata";

        /// <summary>
        /// Builds the complete outbound header for one shipment. The caller's
        /// warehouseShipmentLines list may be appended to (see docsOutSide). The method throws
        /// WarehouseDocumentContainsDecimalValues when any requested quantity is fractional.
        /// Priority and MaxWeight depend on Deliverytype and Deliveryroute, so they are computed
        /// last, from the finished header.
        /// </summary>
        public static SalesOrderInformationHeader ToApport(
            BCWarehouseShipment warehouseShipment,
            string orderNumber,
            List<RuleSetCollection<PrioOrder, PriorityBucket>> prioRuleSets,
            List<RuleSetCollection<PrioOrder, MaxWeightBucket>> maxWeightRuleSets,
            List<RuleSetCollection<PrioOrder, ApportOrderTypeDefinition>> orderTypeRuleSets,
            string clientState,
            string salesEntityClientState)
        {
            // The reference arguments must be non-null. The three strings checked next must also
            // be non-empty: ThrowIfNullOrEmpty throws ArgumentNullException for null and
            // ArgumentException for an empty string.
            ArgumentNullException.ThrowIfNull(warehouseShipment);
            ArgumentNullException.ThrowIfNull(prioRuleSets);
            ArgumentNullException.ThrowIfNull(maxWeightRuleSets);
            ArgumentNullException.ThrowIfNull(orderTypeRuleSets);
            ArgumentException.ThrowIfNullOrEmpty(orderNumber);
            ArgumentException.ThrowIfNullOrEmpty(clientState);
            ArgumentException.ThrowIfNullOrEmpty(salesEntityClientState);


            // Fetched on every call from the shared mapping factory. MapDeliveryType looks entries
            // up in it, first by an AGENT_SERVICE key and then by country code.
            MappingList apportDeliveryTypes = ValueMappingFactory.GetInstance().GetMappingLists().GetMappingList("ApportDeliveryTypes");

            // Comes from the customer master table and falls back to "B2C" when no row matches.
            // The same string feeds Deliveryroute, the delivery-note flag and, through
            // DocumentToPrioOrder, the Segment enum that the rule sets use.
            string segment = GetCustomerSegment(
                warehouseShipment.salesEntityCustNo,
                warehouseShipment.countryCode,
                salesEntityClientState);

            // Priority starts as the "99" placeholder, which MapPriority replaces further down.
            // Order receives orderNumber, which the guard above has already made non-empty.
            // Orderresp takes salesEntityYourReference unless it is blank or whitespace; in that
            // case it takes salesEntityExternalDocumentNo, so a reference of "  " yields the
            // external document number. The header-level ReductionPermitted stays "1" whatever
            // autoReduce says; only the detail lines follow autoReduce.
            var to = new SalesOrderInformationHeader
            {
                Type = DefaultType.ToString(CultureInfo.InvariantCulture),
                Typename = DefaultTypename,
                Created = DateTime.UtcNow,

                MaterialsubstSpecified = true,
                Materialsubst = false,

                Priority = "99",
                Deliverytype = MapDeliveryType(warehouseShipment.deliveryType, warehouseShipment.deliverySubType, warehouseShipment.countryCode, apportDeliveryTypes),
                Ordertype = MapOrdertype(orderTypeRuleSets, warehouseShipment, salesEntityClientState),

                Order = string.IsNullOrEmpty(orderNumber) ? warehouseShipment.orderNo ?? "" : orderNumber,
                Picknote = warehouseShipment.pickNote ?? "",
                CustomerOrder = warehouseShipment.orderNo ?? "",
                Orderresp = string.IsNullOrWhiteSpace(warehouseShipment.salesEntityYourReference)
                    ? warehouseShipment.salesEntityExternalDocumentNo ?? ""
                    : warehouseShipment.salesEntityYourReference,

                Customer = warehouseShipment.salesEntityCustNo ?? "",
                CustomerDelivery = warehouseShipment.salesEntityCustNo ?? "",
                Customername = GetCustomerName(warehouseShipment),
                Address1 = GetAddress1(warehouseShipment),
                Address2 = GetAddress2(warehouseShipment),
                Address3 = "",
                Street = GetStreet(warehouseShipment),
                Zipcode = warehouseShipment.zipCode ?? "",
                City = warehouseShipment.city ?? "",
                Countrycode = warehouseShipment.countryCode ?? "",

                Contact = GetContact(warehouseShipment),
                Email = GetEmail(warehouseShipment),
                PhoneNo = warehouseShipment.salesEntityShipToPhoneNo ?? "",

                Deliveryroute = segment,

                DropPointName = warehouseShipment.salesEntityServicePointName ?? "",
                DropPointAddress1 = warehouseShipment.salesEntityServicePointAddress ?? "",
                DropPointAddress2 = "",
                DropPointZipcode = warehouseShipment.salesEntityServicePointPostcode ?? "",
                DropPointCity = warehouseShipment.salesEntityServicePointCity ?? "",
                DropPointCountry = warehouseShipment.salesEntityServicePointCountry ?? "",
                DropPointCostNo = warehouseShipment.salesEntityServicePoint ?? "",

                ReductionPermittedSpecified = true,
                ReductionPermitted = "1",

                Printdeliverynote = "1"
            };

            // Compared in upper case, so "b2c" also turns off the printed delivery note.
            // GetCustomerSegment returns row values as strings and never returns null, so ToUpper
            // is safe here.
            if (segment.ToUpper() == "B2C")
            {
                to.Printdeliverynote = "0";
            }

            // CustomField1 becomes "<ShortName> / <createdBy>", where the short name comes from
            // the static client-state entry whose key equals salesEntityClientState.
            string shortname = StaticVariables.Clientstates.Where(x => x.Key == salesEntityClientState).FirstOrDefault().Value.ShortName;
            to.CustomField1 = shortname + " / " + warehouseShipment.salesEntityCreatedBy;

            // deliveryDate is parsed with the current culture. When it parses to a date D, both
            // Deliverydate and Pickdate become D minus one day.
            to.PickdateSpecified = true;
            if (DateTime.TryParse(warehouseShipment.deliveryDate, out var dDate1))
            {
                dDate1 = dDate1.AddDays(-1);
                to.Deliverydate = dDate1;
                to.Pickdate = dDate1;
            }
            else
            {
                // When deliveryDate does not parse, Deliverydate becomes the current UTC time
                // minus one day and Pickdate one day earlier than that, which is now minus two
                // days.
                to.Deliverydate = DateTime.UtcNow.AddDays(-1);
                to.Pickdate = to.Deliverydate.AddDays(-1);
            }

            // This is a case-sensitive comparison on the raw delivery type. It overrides the
            // Pickdate set above with one five days before Deliverydate: with a parsed date D,
            // Pickdate moves from D−1 to D−6.
            if(warehouseShipment.deliveryType == "ZONE5")
            {
                to.Pickdate = to.Deliverydate.AddDays(-5);
            }

            // "Unknown-deliverytype" is the value MapDeliveryType returns when neither lookup key
            // matches. The mail is only a notification: mapping continues and the header goes out
            // carrying this value.
            if (to.Deliverytype == "Unknown-deliverytype")
            {
                SendDeliveryMappingErrorMail(
                    warehouseShipment.orderNo,
                    warehouseShipment.deliveryType,
                    warehouseShipment.deliverySubType,
                    warehouseShipment.countryCode,
                    warehouseShipment.customerName);
            }

            //Indbydte order B2G (segment B2G) eller ZONE5 på erne -> printes pakkeseddel
            if (warehouseShipment.salesEntityCustomerSegment.ToUpper() == "B2G" || warehouseShipment.deliveryType == "ZONE5")
            {
                // Uses the shipment's own salesEntityCustomerSegment field, not the segment read
                // from the database, so the two can disagree on B2G.
                to.Printcontentlabel = "1";
                to.PrintcontentlabelSpecified = true;
            }

            // The ORDERINFO lines are run through GetDeliveryNoteText. Any non-null comment list,
            // even an empty one, adds exactly one header-information entry with an empty
            // Deliveryinfo.
            if (warehouseShipment.salesCommentLines != null)
            {
                List<SalesCommentLine> lines = warehouseShipment.salesCommentLines.Where(x => x.code == "ORDERINFO").ToList();
                GetDeliveryNoteText(lines);

                var line = new SalesOrderInformationHeaderInformation
                {
                    Deliveryinfo = ""
                };
                to.Headerinformation.Add(line);

                // FLEXDELIVE comments are joined in lineNo order into MessageToCarrier. The
                // flexCommentLines block below runs afterwards and can overwrite this value.
                var flexDeliverInstructionSalesCommentLines = warehouseShipment.salesCommentLines.Where(x => x.code == "FLEXDELIVE").ToList();
                if (flexDeliverInstructionSalesCommentLines.Any())
                {
                    to.MessageToCarrier = GetConcatText(flexDeliverInstructionSalesCommentLines);
                }
            }

            if (warehouseShipment.flexCommentLines != null)
            {
                if (warehouseShipment.flexCommentLines.Count > 0)
                {
                    // Only the first flex comment is used. Its text replaces any FLEXDELIVE text
                    // set above, and a null comment clears MessageToCarrier to "".
                    var lines = warehouseShipment.flexCommentLines.FirstOrDefault();
                    if (lines != null)
                    {
                        to.MessageToCarrier = lines.comment ?? "";
                    }
                }
            }

            // The lookup is tried on salesEntityCustNo first and then on customer. When it fails,
            // dsCustomer stays null, so each detail's Info falls back to "" further down.
            if (TryGetDropshipmentCustomer(warehouseShipment, clientState, out var dsCustomer))
            {
                // The address list can hold null entries, because GetDropshipmentAddress returns
                // null when no row is found or the query fails; hence the null-conditional filter.
                var address = dsCustomer.AddressList.FirstOrDefault(x => x?.AddressType == DropshipmentAddressType.Sender);
                var returnaddress = dsCustomer.AddressList.FirstOrDefault(x => x?.AddressType == DropshipmentAddressType.Return);

                // If a dropship customer exists but has no sender address, the DropShipping fields
                // are left as the header initialised them and the shipment's own sender fields are
                // not used.
                if (address != null)
                {
                    to.DropShippingName = address.Name ?? "";
                    to.DropShippingAddress1 = address.Address1 ?? "";
                    to.DropShippingAddress2 = address.Address2 ?? "";
                    to.DropShippingZipcode = address.Zipcode ?? "";
                    to.DropShippingCity = address.City ?? "";
                    to.DropShippingCountry = address.Country ?? "";
                }
            }
            else
            {
                // Without a dropship customer, the sender block on the shipment supplies the
                // drop-shipping address field by field, with null turned into "".
                to.DropShippingName = warehouseShipment.senderName ?? "";
                to.DropShippingAddress1 = warehouseShipment.senderAddress1 ?? "";
                to.DropShippingAddress2 = warehouseShipment.senderAddress2 ?? "";
                to.DropShippingZipcode = warehouseShipment.senderZipCode ?? "";
                to.DropShippingCity = warehouseShipment.senderCity ?? "";
                to.DropShippingCountry = warehouseShipment.senderCountryCode ?? "";
            }

            // Matched case-insensitively against "true". The extra line is appended to the
            // caller's own list, so it stays there after this method returns, even when the
            // decimal check below throws. Its line number 999999 also raises lastLineNo, so the
            // first box-marketing line becomes 1009999.
            if (!string.IsNullOrEmpty(warehouseShipment.docsOutSide) && warehouseShipment.docsOutSide.ToLower() == "true")
            {
                warehouseShipment.warehouseShipmentLines.Add(new WarehouseShipmentLine()
                {
                    material = "0907350",
                    qtyReq = 1,
                    warehouseShipmentNo = warehouseShipment.orderNo,
                    warehouseShipmentLineNo = 999999,
                    desc = "outside envelope",
                });
            }

            // lastLineNo ends as the highest shipment line number, and box-marketing line numbers
            // are counted on from it.
            int lastLineNo = 0;
            // Collects the raw, unnormalised material numbers of all lines and passes them to the
            // box-marketing handler.
            List<string> materialListinItems = new List<string>();
            // A quantity counts as fractional when its remainder modulo 1 is positive: 2.5 % 1 is
            // 0.5, so 2.5 rejects the order, while 3 % 1 is 0 and passes.
            bool decimalValues = warehouseShipment.warehouseShipmentLines.Any(l => l.qtyReq % 1 > 0);

            // The order is rejected before any assembly relation, promotional log entry or
            // inventory journal posting is written.
            if (decimalValues)
            {
                // Thrown before the detail loop runs, so the header built so far is discarded.
                throw new WarehouseDocumentContainsDecimalValues($"Ordernumber:{orderNumber} contains lines with decimal values. Please cancel the order in BC and correct the lines. This has not been sent to Apport");
            }

            // Every ordinary detail line carries the shipment's autoReduce choice as "1" or "0".
            // Assembly lines override it to "0" below.
            string reductionPermitted = "0";
            if(warehouseShipment.autoReduce)
            {
                reductionPermitted = "1";
            }

            foreach (WarehouseShipmentLine whsLine in warehouseShipment.warehouseShipmentLines)
            {
                // Keeps the running maximum of the line numbers seen so far, whatever order the
                // lines come in.
                if (whsLine.warehouseShipmentLineNo > lastLineNo) { lastLineNo = whsLine.warehouseShipmentLineNo; }

                string recId = $"WS-{whsLine.warehouseShipmentLineNo}";

                // The material goes through ApportHelper.GetAutostoreItemnumber before it is sent,
                // and Info carries the dropship customer's static comment when there is one.
                var detail = new SalesOrderInformationDetail
                {
                    Orderitem = whsLine.warehouseShipmentLineNo.ToString(),
                    Material = ApportHelper.GetAutostoreItemnumber(whsLine.material ?? ""),
                    Qtyreq = Convert.ToDecimal(whsLine.qtyReq),
                    Desc = whsLine.desc ?? "",
                    Batch = "",
                    Info = dsCustomer?.StaticApportComment ?? "",
                    ReductionPermitted = reductionPermitted,
                    ReductionPermittedSpecified = to.ReductionPermittedSpecified,
                };

                if(whsLine.assemblyOrderLineNo > 0)
                {
                    int bomLine = whsLine.assemblyOrderLineNo/100;
                    int orderitem = whsLine.warehouseShipmentLineNo + bomLine;

                    detail.Orderitem = orderitem.ToString();
                    recId = $"WS-{whsLine.warehouseShipmentLineNo}-{bomLine}";
                    detail.ReductionPermitted = "0";
                } 

                detail.ErpRecId = recId;

                // Lines in unit "RM" replace Info, including any dropship comment, with the marker
                // text plus the normalised material, and flag the whole header's Info with the
                // same marker.
                if(whsLine.unitOfMeasureCode == "RM")
                {
                    detail.Info = "STOFKLIP: " + detail.Material;
                    to.Info = "STOFKLIP";
                }                        

                // Writes an assembly relation row only for lines that have an assembly order
                // number. The row is keyed on the header's Order value, and insert errors are
                // swallowed inside the method.
                InsertAssemblyLineItem(whsLine, to.Order);                        

                // The raw material is stored here, not the normalised Material on the detail.
                materialListinItems.Add(whsLine.material);

                to.Detail.Add(detail);
            }

            //Insert boxmarketing
            List<BoxMarketingItem> boxMarketingItems = BoxmarketingHandler.GetBoxmarketingItems(warehouseShipment, to.Customer, clientState, warehouseShipment.customer, orderNumber, materialListinItems);
            // Adds the items from the second handler overload to those of the first, and all of
            // them are emitted in that order.
            boxMarketingItems.AddRange(BoxmarketingHandler.GetBoxmarketingItems(warehouseShipment, materialListinItems));
            // One journal factory per call, bound to clientState, serves all the inventory
            // postings in the loop.
            var bcItemsFactory = new BC.ItemFactory(clientState);
            foreach (BoxMarketingItem bmItem in boxMarketingItems)
            {
                // Each box-marketing line adds 10000 to the previous number. With a highest
                // shipment line of 30000, the items get 40000, 50000 and so on.
                lastLineNo += 10000;
                // The "BOXMITEM-" record-id prefix is what RemoveBoxmarketingItems matches when
                // the confirmation comes back, so these lines never get mapped onto shipment
                // lines.
                var detail = new SalesOrderInformationDetail
                {
                    Orderitem = lastLineNo.ToString(),
                    ErpRecId = $"BOXMITEM-{lastLineNo}",
                    Material = bmItem.Itemnumber ?? "",
                    Qtyreq = Convert.ToDecimal(bmItem.Qty),
                    Desc = bmItem.Description ?? "",
                    Batch = "",
                    Info = "",
                    ReductionPermitted = "1",
                    ReductionPermittedSpecified = true,
                };

                to.Detail.Add(detail);

                // Logs each added item against the order, the customer and the shipment's
                // customerRef.
                BoxmarketingHandler.AddToLog(bmItem, to.Order, to.Customer, warehouseShipment.customerRef);

                //Remove from inventory if boxmarketing item is with inventory.
                if (bmItem.Itemnumber != "95")//envelope with no inventory
                {
                    // Posts a fixed quantity of −1 at location CWH, dated with today's local date
                    // in yyyy-MM-dd form. It is posted for each item except the one excluded
                    // above, whatever bmItem.Qty is.
                    BCItemJournal bCItemJournal = new BCItemJournal
                    {
                        diffType = 1,
                        info = "Boxmarketing item added to order " + to.Order,
                        itemNo = bmItem.Itemnumber,
                        locationCode = "CWH",
                        postingDate = DateTime.Now.ToString("yyyy-MM-dd"),
                        quantity = -1
                    };
                    bcItemsFactory.UpdateItemJournal(bCItemJournal);
                }
            }
            

            // Built only after all header fields are set, because it reads the final Deliverytype,
            // Deliveryroute and Customer and runs its own database lookups.
            PrioOrder document = DocumentToPrioOrder(to, warehouseShipment.countryCode, salesEntityClientState);

            // Replaces the "99" placeholder with the rule result, which can itself be "99" when no
            // rule applies.
            to.Priority = MapPriority(document, prioRuleSets);

            // An empty string means the sub type carries no weight limit. Any other string is a
            // number, or "18" as the fallback.
            var maxWeightString = MapWeight(document, maxWeightRuleSets, warehouseShipment.deliverySubType);
            to.MaxWeightSpecified = true;

            // For exempt sub types MaxWeightSpecified goes back to false and an event records the
            // routing inputs. The sub-segment is logged as its numeric value, or -1 when there is
            // none.
            if (string.IsNullOrWhiteSpace(maxWeightString))
            {
                to.MaxWeightSpecified = false;
                Logging.GetInstance().LogCustomEvent(new LoggingEventBase("ApportMaxWeightNotEvaluated", new Dictionary<string, string>
                {
                    { "DeliveryType", to.Deliverytype },
                    { "CountryCode", warehouseShipment.countryCode },
                    { "Segment", segment },
                    { "SubSegment", document.SubSegment.HasValue ? ((int)document.SubSegment.Value).ToString() : "-1" },
                }));
            }
            else
            {
                // Parsed with the current culture, which is the same culture MapWeight used to
                // format it. An unparsable string gives 18.
                to.MaxWeight = decimal.TryParse(maxWeightString, out var maxWeight) ? maxWeight : 18;
            }

            // Priority "99" means no rule applied. It is logged here as an event, on top of the
            // database row that MapPriority already wrote.
            if (to.Priority == "99")
            {
                Logging.GetInstance().LogCustomEvent(new LoggingEventBase("ApportPrio99", new Dictionary<string, string>
                {
                    { "DeliveryType", to.Deliverytype },
                    { "CountryCode", warehouseShipment.countryCode },
                    { "Segment", segment },
                    { "SubSegment", document.SubSegment.HasValue ? ((int)document.SubSegment.Value).ToString() : "-1" },
                }));
            }

            return to;
        }

        /// <summary>
        /// Returns a new shipment that holds orderNo, the confirmed pickNote and WhsDoc's own line
        /// objects, with qtyConf set on them. Because the line objects are shared and not copied,
        /// WhsDoc sees the same qtyConf values. InDocument's Detail list is replaced first.
        /// </summary>
        public static BCWarehouseShipment FromApport(FromApportT4.SalesOrderInformationHeader InDocument, BCWarehouseShipment WhsDoc) 
        {
            // Returns the same header object with its box-marketing details removed, so
            // box-marketing quantities never reach the shipment lines.
            InDocument = RemoveBoxmarketingItems(InDocument);

            BCWarehouseShipment whsdoc = new();
            whsdoc.warehouseShipmentLines = new List<WarehouseShipmentLine>();
            whsdoc.orderNo = WhsDoc.orderNo;
            whsdoc.pickNote = InDocument.Picknote;

            string whsJson1 = JsonConvert.SerializeObject(WhsDoc);

            Hashtable htWhsdoclines = new Hashtable();
            foreach (WarehouseShipmentLine wsl in WhsDoc.warehouseShipmentLines)
            { 
                string whsItemNumber1 = wsl.material.ToLower().Trim();
                if (!htWhsdoclines.ContainsKey(whsItemNumber1))
                {
                    htWhsdoclines.Add(whsItemNumber1, "");
                }
            }

            // Totals the confirmed quantity per lower-cased material across all details, parsed
            // with the invariant culture. Two details for "abc" confirming "2" and "3" give a pool
            // of 5 for "abc".
            Hashtable htWhsdocApport = new Hashtable();
            foreach (var l in InDocument.Detail)
            {
                if (!htWhsdocApport.ContainsKey(l.Material.ToLower()))
                {
                    double qtyConf = Convert.ToDouble(l.Qtyconf, CultureInfo.InvariantCulture);
                    htWhsdocApport.Add(l.Material.ToLower(), qtyConf);
                }
                else
                {
                    double qtyConf = Convert.ToDouble(l.Qtyconf, CultureInfo.InvariantCulture);
                    htWhsdocApport[l.Material.ToLower()] = (double)htWhsdocApport[l.Material.ToLower()] + qtyConf;
                }
            }

            // Hands each material's pool out to the shipment lines in list order. With a pool of
            // 5, a line asking for 3 gets 3 and leaves 2, a following line asking for 4 gets 2,
            // and any further line gets 0.
            foreach (WarehouseShipmentLine wsl in WhsDoc.warehouseShipmentLines)
            {
                string itemnumber = wsl.material.ToLower();

                // Lines with nothing outstanding are confirmed as 0 and skipped before the add
                // below, so they are missing from the returned document.
                if (wsl.qtyOutstanding == 0)
                {
                    wsl.qtyConf = 0;
                    continue;
                }
                // Lines whose material has no confirmation detail keep their existing qtyConf and
                // are still added.
                if (InDocument.Detail.Where(x => x.Material.ToLower() == itemnumber).FirstOrDefault() != null)
                {
                    double qtyReq = wsl.qtyReq;
                    // The cast is safe here: the existence check above uses the same lower-cased
                    // key under which the pool was filled.
                    double qtyInOrder = (double)htWhsdocApport[itemnumber];
                    if (qtyInOrder <= 0)
                    {
                        wsl.qtyConf = 0;
                    }
                    else
                    {
                        // Short pick: the line gets all that remains of the pool and the pool
                        // drops to 0.
                        if (qtyReq > qtyInOrder)
                        {
                            //tilfld
                            wsl.qtyConf = qtyInOrder;
                            htWhsdocApport[itemnumber] = 0.0;
                        }

                        // The pool covers more than this line needs: the line gets its full
                        // requested quantity and the rest stays in the pool for later lines with
                        // the same material.
                        if (qtyReq < qtyInOrder)
                        {
                            //opskrives
                            wsl.qtyConf = wsl.qtyReq;
                            htWhsdocApport[itemnumber] = qtyInOrder - qtyReq;
                        }

                        // Exact match: the line takes the whole pool and later lines with the same
                        // material get 0.
                        if (qtyReq == qtyInOrder)
                        {
                            //hvis samme antal i order og pluk, se s på antallet i wsl.qtyReq
                            wsl.qtyConf = qtyInOrder;
                            htWhsdocApport[itemnumber] = 0.0;
                        }
                    }
                }

                // A line with this material still takes its share of the pool above, but it is
                // left out of the returned line list.
                if (itemnumber != "090735")//tape 90 on whsdoc means that they picked 90m, which is too much
                { 
                    whsdoc.warehouseShipmentLines.Add(wsl);
                }
            }


            return whsdoc;
        }

        /// <summary>
        /// Filters on the Recid prefix, case-insensitively, that ToApport writes on box-marketing
        /// details. It replaces the header's Detail list in place and returns the same object.
        /// </summary>
        static FromApportT4.SalesOrderInformationHeader RemoveBoxmarketingItems(FromApportT4.SalesOrderInformationHeader InDocument)
        {
            List<FromApportT4.SalesOrderInformationDetail> newDetailList = new List<FromApportT4.SalesOrderInformationDetail>();
            foreach (FromApportT4.SalesOrderInformationDetail detail in InDocument.Detail)
            {
                if(!detail.Recid.ToUpper().StartsWith("BOXMITEM"))
                {
                    newDetailList.Add(detail);
                }
            }

            InDocument.Detail = newDetailList;

            return InDocument;
        }

        #region DocumentMappers

        /// <summary>
        /// For PARCELSHOP deliveries, in any case, address1 fills the customer-name field.
        /// Otherwise salesEntityCustName is used, or customerName when that is empty.
        /// </summary>
        private static string GetCustomerName(BCWarehouseShipment doc)
        {
            if (doc.deliverySubType?.ToUpper() == "PARCELSHOP")
            {
                return doc.address1 ?? "";
            }
            else
            {
                if (string.IsNullOrEmpty(doc.salesEntityCustName))
                {
                    return doc.customerName ?? "";
                }
                else
                {
                    return doc.salesEntityCustName ?? "";
                }
            }
        }

        private static string GetAddress1(BCWarehouseShipment doc)
        {
            return doc.address1 ?? "";
        }

        /// <summary>
        /// street2 supplies Address2, while Address1 comes from address1 and Street from street.
        /// </summary>
        private static string GetAddress2(BCWarehouseShipment doc)
        {
            return doc.street2 ?? "";
        }

        private static string GetStreet(BCWarehouseShipment doc)
        {
            return doc.street ?? "";
        }

        /// <summary>
        /// The contact falls back through the ship-to contact, then the sell-to contact, then the
        /// customer name, and ends as "" if all three are empty.
        /// </summary>
        private static string GetContact(BCWarehouseShipment doc)
        {
            var contact = doc.salesEntityShipToContact;

            if (string.IsNullOrEmpty(contact))
            {
                contact = doc.salesEntitySellToContact;
            }

            if (string.IsNullOrEmpty(contact))
            {
                contact = doc.salesEntityCustName;
            }
            return contact ?? "";
        }

        /// <summary>
        /// Ship-to email comes before sell-to email. Whitespace-only values count as present and
        /// are returned unchanged.
        /// </summary>
        private static string GetEmail(BCWarehouseShipment doc)
        {
            if (!string.IsNullOrEmpty(doc.salesEntityShipToEmail))
            {
                return doc.salesEntityShipToEmail;
            }

            if (!string.IsNullOrEmpty(doc.salesEntitySellToEmail))
            {
                return doc.salesEntitySellToEmail;
            }

            return "";
        }

        //f.eks. "PACSOFT" && "PARCELSHOP" = Mapping af  ShippingAgent Code ("PACSOFT") og ShippingAgent Service Code ("PARCELSHOP") = DK_PAKKESHOP
        private static string MapDeliveryType(
            string shippingAgent,
            string shippingAgentService,
            string countryCode,
            MappingList apportDeliveryTypes)
        {
            // Null parts concatenate as empty strings, so a null agent with service "x" produces
            // the key "_X".
            string CodeCombined = shippingAgent?.ToUpper() + "_" + shippingAgentService?.ToUpper();
            var deliveryType = apportDeliveryTypes.GetMapping(CodeCombined, string.Empty, true);

            if (!string.IsNullOrEmpty(deliveryType))
            {
                return deliveryType;
            }

            // Second attempt: the upper-cased country code alone, so a country-wide mapping can
            // cover any agent and service combination that has no entry of its own.
            deliveryType = apportDeliveryTypes.GetMapping(countryCode?.ToUpper() ?? "", string.Empty, true);
            if (!string.IsNullOrEmpty(deliveryType))
            {
                return deliveryType;
            }

            // This exact value is what ToApport checks before it sends the mapping error mail.
            return "Unknown-deliverytype";
        }

        /// <summary>
        /// Fallback order-type mapping, applied in order: pallet for ZONE5 in any case, then
        /// customs orders by country, then dropship, then the B2B, B2G and B2C segments, and ""
        /// when nothing matches. Up to a fixed cutoff moment, NO only becomes a customs order for
        /// segments other than B2G. After it, NO always does. Country codes are compared
        /// case-sensitively.
        /// </summary>
        private static string MapOrdertype(BCWarehouseShipment whsdoc)
        {
            if (whsdoc.deliveryType.ToUpper() == "ZONE5")
            {
                return "Palleordre";
            }

            if (DateTime.Now <= Convert.ToDateTime("2026-08-07"))
            {
                if (whsdoc.countryCode == "UK" || whsdoc.countryCode == "GB")
                {
                    return "Fortoldningsordre";
                }
                else if (whsdoc.salesEntityCustomerSegment.ToUpper() != "B2G" && (whsdoc.countryCode == "NO"))
                {
                    return "Fortoldningsordre";
                }
            }
            else
            {
                if (whsdoc.countryCode == "NO" || whsdoc.countryCode == "UK" || whsdoc.countryCode == "GB")
                {
                    return "Fortoldningsordre";
                }
            }

            if (whsdoc.salesEntityDropshipOrder == true)
            {
                return "Dropshipment";
            }

            if (whsdoc.salesEntityCustomerSegment.ToUpper() == "B2B")
            {
                return "B2Bordre";
            }

            if (whsdoc.salesEntityCustomerSegment.ToUpper() == "B2G")
            {
                return "B2Gordre";
            }

            if (whsdoc.salesEntityCustomerSegment.ToUpper() == "B2C")
            {
                return "B2Cordre";
            }

            return "";
        }

        /// <summary>
        /// Only the first rule set in the list is consulted, so an empty list goes straight to the
        /// fallback. The rule document always uses Segment.B2C and no sub-segment. A missing rule
        /// or a blank OrderType logs an event and delegates to the non-rule overload.
        /// </summary>
        private static string MapOrdertype(List<RuleSetCollection<PrioOrder, ApportOrderTypeDefinition>> orderTypeRuleSets, BCWarehouseShipment whsdoc, string bcinstance)
        {
            // Read from the database on every call, because the order-type rules can match on
            // municipality.
            var municipality = GetCustomerMunicipality(whsdoc.salesEntityCustNo, bcinstance);

            var document = new PrioOrder
            {
                DeliveryType = whsdoc.deliveryType,
                DeliverySubType = whsdoc.deliverySubType,
                BCInstance = bcinstance,
                DropshipCustomer = whsdoc.salesEntityDropshipOrder,
                CountryCode = whsdoc.countryCode,
                Segment = Segment.B2C,
                SubSegment = null,
                Municipality = municipality,
            };

            var rule = orderTypeRuleSets
                .FirstOrDefault()
                ?.EvaluateFirst(document);

            if (rule != null && !string.IsNullOrWhiteSpace(rule.OrderType))
            {
                return rule.OrderType;
            }

            Logging.GetInstance().LogCustomEvent(
                new LoggingEventBase(
                    "ApportOrderTypeMappingFallback",
                    new Dictionary<string, string>
                    {
                        { "DeliveryType", whsdoc.deliveryType },
                        { "DeliverySubType", whsdoc.deliverySubType },
                        { "CountryCode", whsdoc.countryCode },
                        { "DropshipOrder", whsdoc.salesEntityDropshipOrder.ToString() },
                        { "Segment", document.Segment.ToString() },
                        { "SubSegment", document.SubSegment?.ToString() ?? "" },
                    }));

            return MapOrdertype(whsdoc);
        }

        /// <summary>
        /// The query reports a customer as B2C when b2bDelivery is '40' and as its stored userType
        /// otherwise. Without exactly one row the default "B2C" is returned. A database null
        /// becomes "", which DocumentToPrioOrder later treats as B2C.
        /// </summary>
        private static string GetCustomerSegment(string customerNumber, string country, string clientState)
        {
            string usertype = "B2C";

            string query = @"SELECT TOP (1)
                      CASE WHEN b2bDelivery = '40' THEN 'B2C' ELSE userType END AS Usertype
                  FROM [DatahubMaster].[masterdb].[BcCustomers]
                  WHERE number = @customerNumber AND country = @country AND ClientState = @clientState";

            List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>
            {
                new System.Data.SqlClient.SqlParameter("@customerNumber", customerNumber ?? ""),
                new System.Data.SqlClient.SqlParameter("@country", country ?? ""),
                new System.Data.SqlClient.SqlParameter("@clientState", clientState ?? "")
            };

            DataTable res = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
            if (res.Rows.Count == 1)
            {
                return res.Rows[0][0].ToString();
            }

            return usertype;
        }

        /// <summary>
        /// Unlike GetCustomerSegment, this lookup does not filter on country, and it returns ""
        /// when no row is found.
        /// </summary>
        private static string GetCustomerMunicipality(string customerNumber, string clientState)
        {
            string query = @"SELECT TOP (1)
                      [municipality]
                  FROM [DatahubMaster].[masterdb].[BcCustomers]
                  WHERE number = @customerNumber AND clientState = @clientState";

            List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>
            {
                new System.Data.SqlClient.SqlParameter("@customerNumber", customerNumber ?? ""),
                new System.Data.SqlClient.SqlParameter("@clientState", clientState ?? "")
            };

            DataTable res = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
            if (res.Rows.Count == 1)
            {
                return res.Rows[0][0].ToString();
            }

            return "";
        }

        /// <summary>
        /// Builds the input for the priority and weight rules from the finished header. A null
        /// header gives an empty PrioOrder. An unparsable or empty Deliveryroute becomes B2C.
        /// Municipality is fetched only for B2G, and the sub-segment comes from the customer table.
        /// </summary>
        private static PrioOrder DocumentToPrioOrder(
            SalesOrderInformationHeader header,
            string countryCode,
            string salesEntityClientState)
        {
            if (header == null)
            {
                return new PrioOrder();
            }

            string deliveryType = header.Deliverytype ?? string.Empty;
            string segmentValue = header.Deliveryroute ?? string.Empty;

            // Pickup orders routed as "Retail" are treated as B2B, so Enum.TryParse sees "B2B"
            // instead of a name it might not parse.
            if (deliveryType == "Afhenter" &&
                segmentValue == "Retail")
            {
                segmentValue = nameof(Segment.B2B);
            }

            Segment segment = Segment.B2C;
            // The TryParse overload used here is case-sensitive, so "b2g" falls back to B2C while
            // "B2G" parses.
            if (!string.IsNullOrWhiteSpace(segmentValue) &&
                Enum.TryParse(segmentValue, out Segment parsedSegment))
            {
                segment = parsedSegment;
            }

            string municipality = string.Empty;
            if (segment == Segment.B2G)
            {
                municipality = GetCustomerMunicipality(header.Customer ?? string.Empty, salesEntityClientState);
            }

            int? subSegmentInt = null;

            // Any database or conversion error is swallowed and leaves the sub-segment null, so
            // rule evaluation still runs without it.
            try
            {
                var dt = SqlHelper.GetDataTableMsSql(
                    "SELECT TOP(1) subSegment FROM [DatahubMaster].[masterdb].[BcCustomers] WHERE number = @CustomerNum AND clientState = @ClientState AND subSegment IS NOT NULL AND subSegment > ''",
                    ConnectionManager.GetDatahubConnection(),
                    new List<System.Data.SqlClient.SqlParameter>
                    {
                        new System.Data.SqlClient.SqlParameter("@CustomerNum", header.Customer),
                        new System.Data.SqlClient.SqlParameter("@ClientState", salesEntityClientState)
                    });

                if (dt.Rows.Count > 0 && int.TryParse(dt.Rows[0]["subSegment"].ToString(), out int fromDb))
                    subSegmentInt = fromDb;
            }
            catch { }

            SubSegment? subSegment = null;
            // Only values defined in the SubSegment enum are kept; a stored number outside the
            // enum leaves SubSegment null.
            if (subSegmentInt.HasValue && Enum.IsDefined(typeof(SubSegment), subSegmentInt.Value))
            {
                subSegment = (SubSegment)subSegmentInt.Value;
            }

            return new PrioOrder
            {
                DeliveryType = deliveryType,
                CountryCode = countryCode ?? string.Empty,
                Segment = segment,
                SubSegment = subSegment,
                Municipality = municipality,
            };
        }

        /// <summary>
        /// B2C orders skip the rules and stay at "99". Other segments are evaluated against
        /// "CCApportPrio" unless the delivery type contains "LA_" (case-sensitive) without "dhl"
        /// (any case). So "LA_DHL" is evaluated and "LA_POST" is not. Rule errors are swallowed,
        /// which keeps "99".
        /// </summary>
        private static string MapPriority(PrioOrder order, List<RuleSetCollection<PrioOrder, PriorityBucket>> prioRuleSets)
        {
            string priority = "99";
            bool evaluated = false;

            if (order == null)
            {
                return priority;
            }

            if (order.Segment != Segment.B2C)
            {
                if (!order.DeliveryType.Contains("LA_") || order.DeliveryType.ToLowerInvariant().Contains("dhl"))
                {
                    var ruleSetCollection = prioRuleSets.FirstOrDefault(x => x.Name == "CCApportPrio");
                    try
                    {
                        priority = ruleSetCollection?.EvaluateFirst(order)?.Prio.ToString() ?? "99";
                    }
                    catch { }
                    evaluated = true;
                }
            }

            // A log row is written whenever the final result is "99", whether the rules were
            // skipped, found nothing or returned 99 themselves. The evaluated flag tells those
            // cases apart.
            if (priority == "99")
            {
                string segmentString = order.Segment.ToString();
                var subSegmentString = order.SubSegment.HasValue ? ((int)order.SubSegment.Value).ToString() : "-1";
                SqlHelper.ExecuteNonQueryMsSql("INSERT INTO [CCTools].Prio.[ApportPrioLog] " +
                        "([DeliveryType], [CountryCode], [Segment], [SubSegment], [Municipality], [Evaluated]) " +
                        "VALUES (@DeliveryType, @CountryCode, @Segment, @SubSegment, @Municipality, @Evaluated)", ConnectionManager.GetDatahubConnection(),
                new List<System.Data.SqlClient.SqlParameter>()
                {
                        new System.Data.SqlClient.SqlParameter("@DeliveryType", order.DeliveryType ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@CountryCode", order.CountryCode ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@Segment", segmentString),
                        new System.Data.SqlClient.SqlParameter("@SubSegment", subSegmentString),
                        new System.Data.SqlClient.SqlParameter("@Municipality", order.Municipality ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@Evaluated", evaluated)
                });
            }

            return priority;
        }

        /// <summary>
        /// Pallet, box-info and docs-on-box sub types return "", which ToApport reads as no weight
        /// limit. Otherwise the "CCMaxWeight" rule set decides. A missing rule set, no matching
        /// bucket or an exception each write a log row and return "18".
        /// </summary>
        private static string MapWeight(PrioOrder order, List<RuleSetCollection<PrioOrder, MaxWeightBucket>> maxWeightRuleSets, string deliverySubType)
        {
            // These sub types get no weight limit. A missing sub type is weighed by the rules.
            if (deliverySubType?.ToUpper() == "PALLET" || deliverySubType?.ToUpper() == "BOXINFO" || deliverySubType?.ToUpper() == "DOCSONBOX")
            {
                return "";
            }

            string maxWeight = "18";
            bool evaluated = false;
            var ruleSetCollection = maxWeightRuleSets.FirstOrDefault(x => x.Name == "CCMaxWeight");

            try
            {
                var bucket = ruleSetCollection?.EvaluateFirst(order);
                if (bucket == null)
                {
                    evaluated = true;
                    // Unlike MapPriority, this log writes SubSegment as its enum name and not its
                    // number, and it marks Evaluated as true on both fallback paths.
                    SqlHelper.ExecuteNonQueryMsSql("INSERT INTO [CCTools].Prio.[ApportMaxWeightLog] " +
                        "([DeliveryType], [CountryCode], [Segment], [SubSegment], [Municipality], [Evaluated]) " +
                        "VALUES (@DeliveryType, @CountryCode, @Segment, @SubSegment, @Municipality, @Evaluated)", ConnectionManager.GetDatahubConnection(),
                        new List<System.Data.SqlClient.SqlParameter>()
                        {
                        new System.Data.SqlClient.SqlParameter("@DeliveryType", order.DeliveryType ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@CountryCode", order.CountryCode ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@Segment", order.Segment.ToString()),
                        new System.Data.SqlClient.SqlParameter("@SubSegment", order.SubSegment?.ToString() ?? ""),
                        new System.Data.SqlClient.SqlParameter("@Municipality", order.Municipality ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@Evaluated", evaluated)
                        });
                    return maxWeight;
                }
                // Formatted with the current culture, which ToApport parses back with the same
                // culture.
                maxWeight = bucket.MaxWeight.ToString();
                maxWeight = string.IsNullOrWhiteSpace(maxWeight) ? "18" : maxWeight;
            }
            catch
            {
                evaluated = true;
                SqlHelper.ExecuteNonQueryMsSql("INSERT INTO [CCTools].Prio.[ApportMaxWeightLog] " +
                    "([DeliveryType], [CountryCode], [Segment], [SubSegment], [Municipality], [Evaluated]) " +
                    "VALUES (@DeliveryType, @CountryCode, @Segment, @SubSegment, @Municipality, @Evaluated)", ConnectionManager.GetDatahubConnection(),
                    new List<System.Data.SqlClient.SqlParameter>()
                    {
                        new System.Data.SqlClient.SqlParameter("@DeliveryType", order.DeliveryType ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@CountryCode", order.CountryCode ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@Segment", order.Segment.ToString()),
                        new System.Data.SqlClient.SqlParameter("@SubSegment", order.SubSegment?.ToString() ?? ""),
                        new System.Data.SqlClient.SqlParameter("@Municipality", order.Municipality ?? string.Empty),
                        new System.Data.SqlClient.SqlParameter("@Evaluated", evaluated)
                    });
                return "18";
            }

            return maxWeight;
        }

        #endregion

        #region DataBase

        /// <summary>
        /// Looks the dropship customer up first by salesEntityCustNo and then by customer, within
        /// the given client state, and takes the first row of whichever matches. The out value is
        /// null whenever false is returned, including when any query throws.
        /// </summary>
        private static bool TryGetDropshipmentCustomer(BCWarehouseShipment doc, string clientState, out DropshipmentCustomer dropshipmentCustomer)
        {
            dropshipmentCustomer = null;

            string query = "SELECT " +
                "[ID]," +
                "[AccountNumber]," +
                "[ClientState]," +
                "[Name]," +
                "[Email]," +
                "[NotifyEmail]," +
                "[Logo]," +
                "[DefaultDeliveryType]," +
                "[Active]," +
                "isnull([StaticApportComment],'') as StaticApportComment " +
                "FROM [ValsaTor].[shippingbroker].[DropshipCustomer] " +
                "WHERE AccountNumber = @accountNumber AND ClientState = @clientState";

            List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>
            {
                new System.Data.SqlClient.SqlParameter("@accountNumber", doc.salesEntityCustNo ?? ""),
                new System.Data.SqlClient.SqlParameter("@clientState", clientState ?? "")
            };

            try
            {
                DataTable res = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);

                if (res.Rows.Count > 0)
                {
                    var row = res.Rows[0];

                    // The ID in column 0 must be an int for these casts. Each address may come
                    // back null.
                    List<DropshipmentAddress> addresslist = new List<DropshipmentAddress>()
                {
                    GetDropshipmentAddress((int)row[0], DropshipmentAddressType.Sender),
                    GetDropshipmentAddress((int)row[0], DropshipmentAddressType.Return),
                };

                    dropshipmentCustomer = new DropshipmentCustomer(
                        row["ID"].ToString(),
                        row["AccountNumber"].ToString(),
                        row["ClientState"].ToString(),
                        row["Name"].ToString(),
                        row["Email"].ToString(),
                        row["NotifyEmail"].ToString(),
                        row["Logo"].ToString(),
                        row["DefaultDeliveryType"].ToString(),
                        Convert.ToBoolean(row["Active"]),
                        addresslist,
                        "",
                        row["StaticApportComment"].ToString());
                    return true;
                }

                // Second attempt with the shipment's customer number, using the same query and the
                // same row mapping.
                parameters = new List<System.Data.SqlClient.SqlParameter>
            {
                new System.Data.SqlClient.SqlParameter("@accountNumber", doc.customer ?? ""),
                new System.Data.SqlClient.SqlParameter("@clientState", clientState ?? "")
            };

                res = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);

                if (res.Rows.Count > 0)
                {
                    var row = res.Rows[0];

                    List<DropshipmentAddress> addresslist = new List<DropshipmentAddress>()
                {
                    GetDropshipmentAddress((int)row[0], DropshipmentAddressType.Sender),
                    GetDropshipmentAddress((int)row[0], DropshipmentAddressType.Return),
                };

                    dropshipmentCustomer = new DropshipmentCustomer(
                        row["ID"].ToString(),
                        row["AccountNumber"].ToString(),
                        row["ClientState"].ToString(),
                        row["Name"].ToString(),
                        row["Email"].ToString(),
                        row["NotifyEmail"].ToString(),
                        row["Logo"].ToString(),
                        row["DefaultDeliveryType"].ToString(),
                        Convert.ToBoolean(row["Active"]),
                        addresslist,
                        "",
                        row["StaticApportComment"].ToString());
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Reads one address of the given type. The numeric row indexes follow the column order of
        /// the SELECT, so the two must be changed together. It returns null when no row is found or
        /// the query fails.
        /// </summary>
        private static DropshipmentAddress GetDropshipmentAddress(int dropshipmentCustomerId, DropshipmentAddressType addressType)
        {
            string query = "SELECT " +
                "[ID]," +
                "DropshipCustomer_ID," +
                "[AddressType]," +
                "[Name]," +
                "[Address1]," +
                "[Address2]," +
                "[Zip]," +
                "[City]," +
                "[Country]," +
                "[Active] " +
                "FROM [ValsaTor].[shippingbroker].[DropshipCustomerAddress] " +
                "WHERE [DropshipCustomer_ID] = @id AND AddressType = @addressType";

            List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>
            {
                new System.Data.SqlClient.SqlParameter("@id", dropshipmentCustomerId),
                new System.Data.SqlClient.SqlParameter("@addressType", (int) addressType)
            };

            try
            {
                DataTable res = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);

                if (res.Rows.Count > 0)
                {
                    var row = res.Rows[0];

                    return new DropshipmentAddress(
                        (int)row[0],
                        (int)row[1],
                        (DropshipmentAddressType)row[2],
                        row[3].ToString(),
                        row[4].ToString(),
                        row[5].ToString(),
                        row[6].ToString(),
                        row[7].ToString(),
                        row[8].ToString(),
                        Convert.ToBoolean(row[9]));
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Records which component and parent item belong to the assembly order. Lines without an
        /// assembly order number are skipped. The data-area and customer-relation values are fixed.
        /// Insert failures are swallowed so the shipment mapping carries on.
        /// </summary>
        private static void InsertAssemblyLineItem(WarehouseShipmentLine line, string salesEntityOrderNo)
        {
            if (line == null ||  string.IsNullOrEmpty(line.assemblyOrderNo)) 
            {
                return;
            }

            string sqlStatement = @"
          INSERT INTO [ValsaTor].[msgbroker].[BomItemnumberRelation]
          ([DataAera]
              ,[CustomerRelation]
              ,[AssemblyOrderno]
              ,[BomlineItemnumber]
              ,[BomItemnumber]
              ,[Orderno]
              ,[SalesorderLinenumber]
              ,[BomlineItemnumberDescription]
              ,[BomItemnumberDescription]
              ,[WhsDocument])
              VALUES
              (
               @dataArea
              ,@customerRelation
              ,@assemblyOrderNo
              ,@bomlineItemnumber
              ,@bomItemnumber
              ,@orderno
              ,@salesOrderLineNo
              ,@bomlineItemDescription
              ,@bomItemDescription
              ,@whsDocument
              )";

            List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>
            {
                 new System.Data.SqlClient.SqlParameter("@dataArea", "AutoItem"),
                 new System.Data.SqlClient.SqlParameter("@customerRelation", "All"),
                 new System.Data.SqlClient.SqlParameter("@assemblyOrderNo", line.assemblyOrderNo ?? ""),
                 new System.Data.SqlClient.SqlParameter("@bomlineItemnumber", line.material ?? ""),
                 new System.Data.SqlClient.SqlParameter("@bomItemnumber", line.parentItemNo ?? ""),
                 new System.Data.SqlClient.SqlParameter("@orderno", salesEntityOrderNo ?? ""), //in BC, we can see the salesorder number in fieldname "Source No." in warehouseshipment
                 new System.Data.SqlClient.SqlParameter("@salesOrderLineNo", line.salesOrderLineNo),
                 new System.Data.SqlClient.SqlParameter("@bomlineItemDescription", line.desc ?? ""),
                 new System.Data.SqlClient.SqlParameter("@bomItemDescription", line.parentItemDesc ?? ""),
                 new System.Data.SqlClient.SqlParameter("@whsDocument", line.warehouseShipmentNo ?? ""),
            };

            try
            {
                SqlHelper.ExecuteNonQueryMsSql(sqlStatement, ConnectionManager.GetDatahubConnection(), parameters);
            }
            catch 
            {
                      
            }
        }
        #endregion

        /// <summary>
        /// Joins the comments in lineNo order, each followed by a space. It marks every 1000th
        /// character with a separator and splits there into at most three 1000-character slots. A
        /// 2500-character text fills slots of 1000, 1000 and 500 characters; anything beyond 3000
        /// characters is dropped.
        /// </summary>
        private static string[] GetDeliveryNoteText(List<SalesCommentLine> lines)
        {
            string[] noteText = new string[3] { "", "", "" };

            if (lines == null || lines.Count == 0)
            {
                return noteText;
            }

            string messages = "";

            lines = lines.OrderBy(x => x.lineNo).ToList();

            foreach (SalesCommentLine scl in lines)
            {
                messages = messages + scl.comment + " ";
            }

            string[] tmparr = string.Join(string.Empty, messages.Select((x, i) => i > 0 && i % 1000 == 0 ? $"||{x}" : x.ToString())).Split("||");

            if (tmparr.Length > 0)
            {
                noteText[0] = tmparr[0];
            }

            if (tmparr.Length > 1)
            {
                noteText[1] = tmparr[1];
            }

            if (tmparr.Length > 2)
            {
                noteText[2] = tmparr[2];
            }

            return noteText;
        }

        /// <summary>
        /// Uses the same lineNo ordering and trailing spaces as GetDeliveryNoteText and inserts the
        /// same "||" markers, but does not split. A 1500-character text therefore comes back as
        /// 1502 characters with "||" before its 1001st character.
        /// </summary>
        private static string GetConcatText(List<SalesCommentLine> lines)
        {
            if (lines == null || lines.Count == 0)
            {
                return "";
            }

            string messages = "";

            lines = lines.OrderBy(x => x.lineNo).ToList();

            foreach (SalesCommentLine scl in lines)
            {
                messages = messages + scl.comment + " ";
            }

            return string.Join(string.Empty, messages.Select((x, i) => i > 0 && i % 1000 == 0 ? $"||{x}" : x.ToString()));
        }

        /// <summary>
        /// The subject carries the order number, and the body lists the agent, service, country and
        /// company values as HTML.
        /// </summary>
        private static void SendDeliveryMappingErrorMail(string orderNumber, string shippingAgentCode, string shippingAgentServiceCode, string shipToCountry, string bcCompany)
        {
            string subject = "Mapping Error: BC > Apport - " + orderNumber;
            string body = $@"<html>
                             <body>
                                 <div>
                                     <div style=""display:inline"">Shipping Agent:</div>
                                     <div style=""display:inline"">{shippingAgentCode}</div>
                                 </div>
                                 <div>
                                     <div style=""display:inline"">Shipping Agent Service:</div>
                                     <div style=""display:inline"">{shippingAgentServiceCode}</div>
                                 </div>
                                 <div>
                                     <div style=""display:inline"">ShipTo Country:</div>
                                     <div style=""display:inline"">{shipToCountry}</div>
                                 </div>
                                 <div>
                                     <div style=""display:inline"">BC Company:</div>
                                     <div style=""display:inline"">{bcCompany}</div>
                                 </div>
                             </body>
                             </html>";


            MailManager.SendMail(new List<string>() { "it@warehouse-alerts.example" }, subject, body);
        }

        /// <summary>
        /// Maps country names in several languages to two-letter codes, and both UK and GB map to
        /// GB. Null or empty input gives "". An unlisted two-letter value is returned upper-cased,
        /// so "pt" gives "PT", while a longer unlisted name such as "Portugal" gives "".
        /// </summary>
        private static string GetIsoCodeFromCountryName(string countryName)
        {
            if (string.IsNullOrEmpty(countryName))
            {
                return "";
            }

            return countryName.ToUpperInvariant() switch
            {
                "DENMARK" or "DANMARK" or "DK" => "DK",
                "SVERIGE" or "SE" or "SWEDEN" => "SE",
                "NO" or "NORWAY" or "NORGE" => "NO",
                "FINLAND" or "FI" or "SUOMI" => "FI",
                "GERMANY" or "DE" or "DEUTSCHLAND" => "DE",
                "NL" or "NETHERLANDS" or "NEDERLAND" => "NL",
                "BELGIUM" or "BE" or "BELGIË" or "BELGIQUE" => "BE",
                "FR" or "FRANCE" => "FR",
                "UK" or "GB" or "UNITED KINGDOM" => "GB",
                "US" or "UNITED STATES" or "USA" => "US",
                "PL" or "POLAND" or "POLSKA" => "PL",
                "ES" or "ESPAÑA" or "SPAIN" => "ES",
                "IT" or "ITALIA" or "ITALY" => "IT",
                "AUSTRIA" or "AT" or "ÖSTERREICH" => "AT",
                "SCHWEIZ" or "CH" or "SUISSE" or "SWITZERLAND" => "CH",
                _ => countryName.Length == 2 ? countryName.ToUpperInvariant() : "",
            };
        }
    }
}
