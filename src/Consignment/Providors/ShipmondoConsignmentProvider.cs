/*
 * Builds shipment requests for a shipping service from order CSV data and checks them against
 * carrier/product rules read from SQL tables. It submits them through RequestWrapper and records
 * the returned shipment id, package number and price as detail rows. ProcessConsignment drives the
 * main path: settings lookup, shipment assembly by the Generate* helpers, reflection-based
 * validation driven by ShipmondoFieldValidationAttribute markers, remote creation, then a
 * detail-row insert that creates the parent shipment row the first time an order number is seen.
 * PrintLabel and CreateConsolidation take a shipment that is already built; consolidation maps
 * each returned parcel back to stored detail rows through its internal reference. Settings are
 * cached only after EnableCaching has been called, and the helpers rethrow their failures as
 * ConsignmentErrorException carrying an error document with source, message and details.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Consignment.Models;
using ValsaTor.Consignment.Models.Attributes;
using ValsaTor.Consignment.Models.Enums;
using ValsaTor.Consignment.Models.Shipmondo;
using ValsaTor.Consignment.Providers;
using ValsaTor.Exceptions;
using ValsaTor.Helpers;
using ValsaTor.Lasernet.Models.Labels;
using ValsaTor.Wms.FromApport.T48;
using LanriNia.Helpers;
using LanriNia.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace ValsaTor.Consignment.Providors
{
    /// <summary>
    /// Consignment provider whose instance state is one request wrapper, an optional cache service
    /// and a caching switch that starts out false.
    /// </summary>
    public class ShipmondoConsignmentProvider : IConsignmentProvider
    {
        /// <summary>
        /// Created once in the constructor and reused for every remote call this instance makes
        /// (create, reprint, retrieve).
        /// </summary>
        private ShipmondoRequestWrapper RequestWrapper { get; set; }
        /// <summary>
        /// Assigned only by GetCurrentShipmondoProductRow, which stores its result here instead of
        /// returning it.
        /// </summary>
        private ShipmondoProductRow CurrentShipmondoProductRow { get; set; }
        private Dictionary<string, ShipmondoFieldValidationAttribute> PropertyNamesToValidate { get; set; }
        /// <summary>
        /// Consulted only inside GetShipmondoShipmentSettings, and only when CachingEnabled is
        /// true, so it may be any cache implementation the caller supplies.
        /// </summary>
        private ICacheService CacheService { get; set; }
        /// <summary>
        /// Defaults to false; EnableCaching is the only code that changes it, and nothing sets it
        /// back.
        /// </summary>
        private bool CachingEnabled { get; set; }

        /// <summary>
        /// Stores the cache service without using it; lookups and inserts happen later and only if
        /// EnableCaching is called first.
        /// </summary>
        public ShipmondoConsignmentProvider(ICacheService cacheService)
        {
            RequestWrapper = new ShipmondoRequestWrapper();
            CacheService = cacheService;

        }

        /// <summary>
        /// Returns the same instance so construction and enabling can be chained, for example new
        /// ShipmondoConsignmentProvider(cache).EnableCaching().
        /// </summary>
        public ShipmondoConsignmentProvider EnableCaching()
        {
            CachingEnabled = true;
            return this;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task, so any exception is thrown
        /// straight to the caller rather than through a faulted task. The order matters: settings
        /// are loaded first because both shipment generation (service codes, service point) and
        /// validation depend on them, and validation runs before CreateShipment so a shipment that
        /// fails the carrier rules is never sent or recorded.
        /// </summary>
        public Task ProcessConsignment(CsvData csvData, BoxNumberShippedHeader boxNumberShippedHeader, BCWarehouseShipment warehouseShipment, ConsignmentProviderData providerData)
        {
            // Carrier and product come from providerData, the receiver country from the CSV; the
            // sender country is left to the parameter default "DK". A missing settings row
            // surfaces here as a ConsignmentErrorException.
            ShipmondoShipmentSettings shipmentSettings = GetShipmondoShipmentSettings(providerData.ShipmondoCarrierCode, providerData.ShipmondoProductCode, csvData.CountryCode);

            Shipment shipment = GenerateShipment(csvData, shipmentSettings);

            //Validate that shipment settings match carriers requirements
            if (!TryValidateShipment(shipment, shipmentSettings, out List<ShipmondoFieldValidationEntry> validationEntries))
            {
                // Collects every failed field rather than stopping at the first one: each entry's
                // ValidationMessage becomes one line of ErrorDetails, so two missing fields give a
                // two-line detail text.
                LasernetConsignmentErrorDocument errorData = new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo PrintLabel",
                    ErrorMessage = "Error occured when validating shipment",
                    ErrorID = new Guid()
                };
                StringBuilder stringBuilder = new StringBuilder();
                foreach (ShipmondoFieldValidationEntry entry in validationEntries)
                {
                    stringBuilder.AppendLine(entry.ValidationMessage);
                }
                errorData.ErrorDetails = stringBuilder.ToString();
                throw new ConsignmentErrorException(errorData);
            }

            // The returned shipment supplies id, pkg_no and price for the detail row. Weight is
            // re-read from the CSV in kilograms with invariant culture, so "1.25" is stored as
            // 1.25, while the parcel sent to the service holds grams. The row is tagged with the
            // createdBy value "LabelBroker".
            Shipment shipmondoShipment = RequestWrapper.CreateShipment(shipment);

            //Insert shipment/parcel/service information in DB 
            InsertShipmentDbEntryDetails(csvData.OrderNumber, csvData.KasseID, shipmondoShipment.id, shipmentSettings.CarrierCode,
                shipmentSettings.ProductCode, shipmondoShipment.pkg_no, decimal.Parse(csvData.Weight, CultureInfo.InvariantCulture), shipmondoShipment.price, ShipmentType.Shipment, "LabelBroker");

            // The boolean inside the task is always true; failures are reported only by
            // exceptions.
            return Task.FromResult(true);

        }

        /// <summary>
        /// Unlike ProcessConsignment, this does no validation, so the caller must supply a shipment
        /// that already meets the carrier rules. The shipment must hold at least one parcel,
        /// because the stored weight is taken from parcels[0] only.
        /// </summary>
        public bool PrintLabel(Shipment shipment, ShipmondoShipmentSettings settings, string ordernumber, string boxId, ShipmentType shipmentType, string createdBy)
        {
            Shipment shipmondoShipment = RequestWrapper.CreateShipment(shipment);

            // Casting to decimal before dividing keeps the fraction: a parcel weight of 1250 grams
            // becomes 1.25 kg, whereas integer division would give 1.
            InsertShipmentDbEntryDetails(ordernumber, boxId, shipmondoShipment.id, settings.CarrierCode,
               settings.ProductCode, shipmondoShipment.pkg_no, (decimal)shipment.parcels[0].weight / 1000, shipmondoShipment.price, shipmentType, createdBy);

            return true;
        }

        /// <summary>
        /// Creates one consolidation shipment and then reconciles the database per returned parcel.
        /// Each parcel's internal_reference names a consolidation row; the detail rows linked to it
        /// are pointed at the new shipment id and the parcel's package number, and then the
        /// consolidation row gets the shipment's pkg_no as booking number. Any count mismatch stops
        /// the loop with an error. Returns true only after every parcel has been reconciled.
        /// </summary>
        public bool CreateConsolidation(Shipment shipment, ShipmondoShipmentSettings settings)
        {
            try
            {
                Shipment shipmondoShipment = RequestWrapper.CreateShipment(shipment);

                foreach (var parcel in shipmondoShipment.parcels)
                {
                    // Finds the non-deleted detail rows joined to this parcel's consolidation
                    // reference; the array length is the exact number of rows the following update
                    // is expected to change.
                    int[] shipmentIds = GetShipmentIdsByConsolidationReference(parcel.internal_reference);

                    //update shipment entries with consolidation booking number
                    if (UpdateShipmentDbEntries(shipmondoShipment.id, settings.CarrierCode, settings.ProductCode, parcel.pkg_no, shipmondoShipment.price, ShipmentType.Consolidation, shipmentIds) != shipmentIds.Length)
                    {
                        // Raised when the update touched a different number of rows than were
                        // found, for example three linked ids but only two rows updated because
                        // one was flagged deleted between the select and the update.
                        throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                        {
                            ErrorID = Guid.NewGuid(),
                            ErrorSource = "Shipmondo CreateConsolidation",
                            ErrorMessage = "Error occured when creating consolidation shipment, see details for more information",
                            ErrorDetails = "Difference found between shipment entries to update versus the updated entries amount, contact IT."
                        });
                    }

                    //update consolidation entry
                    if (UpdateConsolidationDbEntries(shipmondoShipment.id, settings.CarrierCode, settings.ProductCode, shipmondoShipment.pkg_no, parcel.pkg_no, parcel.internal_reference) != 1)
                    {
                        // Exactly one consolidation row must match the reference: zero means no
                        // non-deleted row carries it, and two or more means the reference is not
                        // unique.
                        throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                        {
                            ErrorID = Guid.NewGuid(),
                            ErrorSource = "Shipmondo CreateConsolidation",
                            ErrorMessage = "Error occured when creating consolidation shipment, see details for more information",
                            ErrorDetails = "Difference found between consolidation entries to update versus the updated entries amount, contact IT."
                        });
                    }
                }

                return true;
            }
            catch (ConsignmentErrorException)
            {
                // Lets error documents already built by the helpers or the checks above pass
                // through unchanged instead of being wrapped a second time under the generic
                // message.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as an exception from CreateShipment or a null parcels
                // list, is wrapped here with its message as the details.
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo CreateConsolidation",
                    ErrorMessage = "Error occured when creating consolidation, contact IT immediately",
                    ErrorID = Guid.NewGuid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Asks the service to print the label of an existing shipment again on the named printer.
        /// It uses the same host and 10x19_zpl label format as GeneratePrintAt, so a reprint comes
        /// out in the layout of the first print. The result is whatever the wrapper reports.
        /// </summary>
        public bool ReprintLabel(int shipmondoShipmentId, string printerName)
        {
            //Print label
            ShipmondoPrintJob printJob = new ShipmondoPrintJob
            {
                DocumentId = shipmondoShipmentId,
                DocumentType = "shipment",
                HostName = "printserver01.example",
                PrinterName = printerName,
                LabelFormat = "10x19_zpl"
            };

            return RequestWrapper.ReprintShipment(printJob);
        }

        /// <summary>
        /// Passes the shipment id to the wrapper and returns the label bytes unchanged; no
        /// conversion or caching happens here.
        /// </summary>
        public byte[] RetrieveLabel(int shipmondoShipmentId)
        {
            return RequestWrapper.RetrieveLabel(shipmondoShipmentId);
        }

        /// <summary>
        /// Assembles the request from CSV data and settings. test_mode is false, so the service
        /// treats it as a real shipment. Only the required services are put into service_codes;
        /// optional services are not added here. Each sub-builder wraps its own failures, so the
        /// error source names the part that broke.
        /// </summary>
        private Shipment GenerateShipment(CsvData csvData, ShipmondoShipmentSettings settings)
        {
            Shipment shipment = new Shipment();
            shipment.test_mode = false;
            shipment.own_agreement = settings.OwnAgreement;
            shipment.product_code = settings.ProductCode;
            // Joins codes with commas: codes "A" and "B" give "A,B," and the Trim below removes
            // the trailing comma to leave "A,B"; with no required services the result is an empty
            // string.
            string serviceCodes = "";
            foreach(var s in settings.RequiredServices)
            {
                serviceCodes += $"{s.ServiceCode},";
            }
            serviceCodes = serviceCodes.Trim(',');
            shipment.service_codes = serviceCodes;
            shipment.reference = csvData.OrderNumber;

            shipment.sender = GenerateSender(csvData);
            shipment.receiver = GenerateReceiver(csvData);

            // A service point is attached only when the settings demand it; in that case
            // GetRequiredFields has also added service_point_id, so a blank drop point number
            // fails validation.
            if(settings.ServicePointRequired)
            {
                shipment.service_point = GenerateServicePoint(csvData);
            }

            shipment.parcels = GenerateParcels(csvData);
            // Printing is requested as part of creation, with the printer chosen by
            // GeneratePrintAt.
            shipment.print = true;
            shipment.print_at = GeneratePrintAt(csvData);
            shipment.customs = GenerateCustoms(csvData);
            shipment.LabelOverlay = GenerateLabelOverlay(csvData);

            return shipment;
        }

        /// <summary>
        /// Maps the shipper columns of the CSV onto the sender; a null csvData raises an exception
        /// inside the try and is reported with source "Shipmondo GenerateSender".
        /// </summary>
        private ShipmentSender GenerateSender(CsvData csvData)
        {
            try
            {
                return new ShipmentSender
                {
                    name = csvData.ShipperName1,
                    address1 = csvData.ShipperAddress1,
                    zipcode = csvData.ShipperPostCode,
                    city = csvData.ShipperCity,
                    country_code = csvData.ShipperCountry,
                };
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GenerateSender",
                    ErrorMessage = "Error occured when generating sender information",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Maps the receiver columns; Name2 fills the second address line and PhoneNo is sent as
        /// the mobile number.
        /// </summary>
        private ShipmentReceiver GenerateReceiver(CsvData csvData)
        {
            try
            {
                return new ShipmentReceiver
                {
                    name = csvData.Name1,
                    address1 = csvData.Street,
                    address2 = csvData.Name2,
                    zipcode = csvData.PostalCode,
                    city = csvData.City,
                    country_code = csvData.CountryCode,
                    email = csvData.EmailAddress,
                    mobile = csvData.PhoneNo
                };
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GenerateReceiver",
                    ErrorMessage = "Error occured when generating receiver information",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Only the drop point number is sent; whether it is present is checked later by
        /// validation, not here.
        /// </summary>
        private ShipmentServicePoint GenerateServicePoint(CsvData csvData)
        {
            try
            {
                return new ShipmentServicePoint
                {
                    id = csvData.DropPointNo
                };
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GenerateServicePoint",
                    ErrorMessage = "Error occured when generating service point information",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// quantity is fixed at 1, so the loop always yields exactly one parcel carrying the whole
        /// CSV weight.
        /// </summary>
        private List<ShipmentParcel> GenerateParcels(CsvData csvData)
        {
            try
            {
                int quantity = 1;
                List<ShipmentParcel> parcels = new List<ShipmentParcel>();
                for (int i = 0; i < quantity; i++)
                {
                    ShipmentParcel parcel = new ShipmentParcel();

                    // The CSV weight is in kilograms (as stored with the shipment) and the parcel
                    // weight in grams, so "1.250" and "1.25" both become 1250.
                    int weightInt = (int)Math.Round(decimal.Parse(csvData.Weight, CultureInfo.InvariantCulture) * 1000);

                    parcel.quantity = 1;
                    // Math.Round uses banker's rounding by default, so 1.0005 kg gives 1000.5 and
                    // rounds to 1000 g, while 1.0015 kg gives 1001.5 and rounds to 1002 g.
                    parcel.weight = weightInt;
                    parcel.volume = Convert.ToDecimal(csvData.Volume);

                    parcels.Add(parcel);
                }
                return parcels;
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GenerateParcels",
                    ErrorMessage = "Error occured when generating parcel information",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// The printer name is the second column of the first row returned by
        /// PrinterHelper.GetCCPrinters for the CSV printer value; an empty table makes Rows[0]
        /// throw, which is reported as a printer information error.
        /// </summary>
        private ShipmentPrintAt GeneratePrintAt(CsvData csvData)
        {
            try
            {
                return new ShipmentPrintAt
                {
                    printer_name = PrinterHelper.GetCCPrinters("PrinterSFNumber", csvData.Printer).Rows[0][1].ToString(),
                    host_name = "printserver01.example",
                    label_format = "10x19_zpl"
                };
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GeneratePrintAt",
                    ErrorMessage = "Error occured when generating printer information",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Customs data is attached to every shipment; its goods list comes from GenerateGoods.
        /// </summary>
        private ShipmentCustoms GenerateCustoms(CsvData csvData)
        {
            try
            {
                return new ShipmentCustoms
                {
                    goods = GenerateGoods(csvData)
                };
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GenerateCustoms",
                    ErrorMessage = "Error occured when generating customs information",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Returns a new empty list and does not read csvData, so the customs block always carries
        /// no goods.
        /// </summary>
        private List<ShipmentCustomsGood> GenerateGoods(CsvData csvData)
        {
            try
            {
                List<ShipmentCustomsGood> goods = new List<ShipmentCustomsGood>();

                return goods;
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GenerateGoods",
                    ErrorMessage = "Error occured when generating goods for customs information",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// SortingCode becomes the overlay barcode and the Hazardous text is printed on the right
        /// side of the label.
        /// </summary>
        private ShipmentLabelOverlay GenerateLabelOverlay(CsvData csvData)
        {
            try
            {
                return new ShipmentLabelOverlay
                {
                    Barcode = csvData.SortingCode,
                    RightText = csvData.Hazardous
                };
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GenerateLabelOverlay",
                    ErrorMessage = "Error occured when generating label overlay",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Marked Obsolete, so any call produces a compiler warning. It reads a mapping table with
        /// TOP(1) ordered by OwnAgreement descending, so when rows with and without an own
        /// agreement both exist the own-agreement row wins.
        /// </summary>
        [Obsolete]
        private void GetCurrentShipmondoProductRow(CsvData csvData, ConsignmentProviderData providerData)
        {
            try
            {
                DBFacade dbFacade = new DBFacade(false);
                string query = @"SELECT TOP(1) [OwnAgreement]
                                 ,[CustomsRequired]
                                 ,[ServicePointRequired]
                                 ,[RequiredServices]
                           FROM [DatahubConfig].[MappingSheet].[ShipmondoProducts]
                           WHERE [CarrierCode] = @carrierCode
                           AND [ProductCode] = @productCode
                           AND [SenderCountryCode] = @senderCountryCode
                           AND [DestinationCountryCode] = @destinationCountryCode
                           ORDER BY OwnAgreement DESC";
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@carrierCode", providerData.ShipmondoCarrierCode));
                parameters.Add(new SqlParameter("@productCode", providerData.ShipmondoProductCode));
                parameters.Add(new SqlParameter("@senderCountryCode", csvData.ShipperCountry));
                parameters.Add(new SqlParameter("@destinationCountryCode", csvData.CountryCode));
                DataTable dataTable = dbFacade.GetDataTable(query, parameters);

                // Zero rows throws a plain exception that the catch below turns into a
                // ConsignmentErrorException, so callers only ever see the wrapped form.
                if (dataTable.Rows.Count > 0)
                {
                    DataRow row = dataTable.Rows[0];
                    CurrentShipmondoProductRow = new ShipmondoProductRow
                    {
                        CarrierCode = providerData.ShipmondoCarrierCode,
                        ProductCode = providerData.ShipmondoProductCode,
                        OwnAgreement = row.Field<bool>("OwnAgreement"),
                        CustomsRequired = row.Field<bool>("CustomsRequired"),
                        RequiredServices = row.Field<string>("RequiredServices")
                    };
                }
                else
                {
                    throw new Exception("No results were found");
                }
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GetShipmondoProduct",
                    ErrorMessage = "Error occured when retrieving Shipmondo carrier/product information",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Returns the settings for carrier, product and route, with required fields, required
        /// parcel fields and services split into required and optional lists. Several tables are
        /// read in turn; only the first row of the main query is used. The sender country defaults
        /// to "DK" and is passed to the product and service queries.
        /// </summary>
        public ShipmondoShipmentSettings GetShipmondoShipmentSettings(string shipmondoCarrierCode, string shipmondoProductCode, string receiverCountryCode, string senderCountryCode = "DK")
        {
            try
            {
                // The key holds the literal DK in the sender position: carrier C1, product P1 and
                // receiver SE give "C1_P1_DK_SE".
                string cacheKey = $"{shipmondoCarrierCode}_{shipmondoProductCode}_DK_{receiverCountryCode}";
                if (CachingEnabled)
                {
                    if (CacheService.TryGetValue(cacheKey, out object cacheHit))
                    {
                        // The cached object goes through the ShipmondoShipmentSettings constructor
                        // that takes an instance, instead of the cached reference being handed
                        // back directly.
                        return new((ShipmondoShipmentSettings)cacheHit);
                    }
                }

                string query = @"SELECT [OwnAgreement]
                                  ,[CustomsRequired]
                                  ,[ServicePointRequired]
                              FROM [MiraRix].[Shipmondo].[CarrierProducts]
                              WHERE [CarrierCode] = @carrierCode
                              AND [ProductCode] = @productCode
                              AND [SenderCountryCode] = @senderCountryCode
                              AND [ReceiverCountryCode] = @receiverCountryCode";
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@carrierCode", shipmondoCarrierCode));
                parameters.Add(new SqlParameter("@productCode", shipmondoProductCode));
                parameters.Add(new SqlParameter("@senderCountryCode", senderCountryCode));
                parameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
                DataTable dataTable = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);

                if (dataTable.Rows.Count > 0)
                {
                    DataRow row = dataTable.Rows[0];
                    ShipmondoShipmentSettings settings = new ShipmondoShipmentSettings
                    {

                        CarrierCode = shipmondoCarrierCode,
                        ProductCode = shipmondoProductCode,
                        OwnAgreement = row.Field<bool>("OwnAgreement"),
                        CustomsRequired = row.Field<bool>("CustomsRequired"),
                        ServicePointRequired = row.Field<bool>("ServicePointRequired")
                    };
                    // The field lookups filter on carrier, product and receiver country but not on
                    // sender country, and ServicePointRequired decides whether service_point_id is
                    // added.
                    settings.RequiredFields = GetRequiredFields(shipmondoCarrierCode, shipmondoProductCode, receiverCountryCode, settings.ServicePointRequired);
                    settings.RequiredParcelFields = GetRequiredParcelFields(shipmondoCarrierCode, shipmondoProductCode, receiverCountryCode);

                    string servicesQuery = @"SELECT [ServiceCode]
                                          ,[ServiceName]
                                          ,[ServiceRequired]
                                          ,[RelatedShipmentFields]
                                      FROM [MiraRix].[Shipmondo].[CarrierProductServices]
                                      WHERE [CarrierCode] = @carrierCode
                                      AND [ProductCode] = @productCode
                                      AND [SenderCountryCode] = @senderCountryCode
                                      AND [ReceiverCountryCode] = @receiverCountryCode
                                      --AND [ServiceRequired] = 1";

                    List<SqlParameter> servicesParamters = new List<SqlParameter>();
                    servicesParamters.Add(new SqlParameter("@carrierCode", shipmondoCarrierCode));
                    servicesParamters.Add(new SqlParameter("@productCode", shipmondoProductCode));
                    servicesParamters.Add(new SqlParameter("@senderCountryCode", senderCountryCode));
                    servicesParamters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
                    DataTable servicesDataTable = SqlHelper.GetDataTableMsSql(servicesQuery, ConnectionManager.GetDatahubConnection(), servicesParamters);

                    if (servicesDataTable.Rows.Count > 0)
                    {
                        foreach (DataRow servicesRow in servicesDataTable.Rows)
                        {
                            // The ServiceRequired flag decides the list: required services always
                            // become service codes and validation fields, optional ones only take
                            // effect when marked Selected.
                            if (servicesRow.Field<bool>("ServiceRequired"))
                            {
                                ShipmondoShipmentSettingsRequiredService requiredService = new ShipmondoShipmentSettingsRequiredService();
                                requiredService.ServiceCode = servicesRow.Field<string>("ServiceCode");
                                requiredService.ServiceName = servicesRow.Field<string>("ServiceName");
                                string relatedFields = servicesRow.Field<string>("RelatedShipmentFields");
                                // RelatedShipmentFields is comma separated, so "email,mobile"
                                // yields two field names. A null column value makes Split throw,
                                // and the whole lookup fails as a settings error.
                                requiredService.RequiredFields = relatedFields.Split(',');
                                settings.RequiredServices.Add(requiredService);
                            }
                            else
                            {
                                ShipmondoShipmentSettingsOptionalService optionalService = new ShipmondoShipmentSettingsOptionalService();
                                optionalService.ServiceCode = servicesRow.Field<string>("ServiceCode");
                                optionalService.ServiceName = servicesRow.Field<string>("ServiceName");
                                string relatedFields = servicesRow.Field<string>("RelatedShipmentFields");
                                optionalService.RequiredFields = relatedFields.Split(',');
                                settings.OptionalServices.Add(optionalService);
                            }
                        }
                    }

                    if (CachingEnabled)
                    {
                        // Inserted only after the settings are complete and only on the success
                        // path, so a failed lookup is never cached; 1800 is passed as the lifetime
                        // argument of InsertValue.
                        CacheService.InsertValue(cacheKey, new ShipmondoShipmentSettings(settings), 1800);
                    }

                    return settings;
                }
                else
                {
                    // No matching product row fails the whole lookup and becomes a
                    // ConsignmentErrorException through the catch below.
                    throw new Exception("No results were found");
                }
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GetShipmondoShipmentSettings",
                    ErrorMessage = "Error occured when retrieving Shipmondo carrier/product settings",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Collects field names flagged FieldRequired = 1 for the route. It has no catch of its
        /// own, so database errors surface through the catch in GetShipmondoShipmentSettings.
        /// </summary>
        private List<string> GetRequiredFields(string shipmondoCarrierCode, string shipmondoProductCode, string receiverCountryCode, bool servicePointRequired = false)
        {
            List<string> requiredFields = new List<string>();

            string fieldsQuery = @"SELECT [FieldName]
                           FROM   [MiraRix].[Shipmondo].[CarrierProductFields]
                           WHERE  [CarrierCode] = @carrierCode
                              AND [ProductCode] = @productCode
                              AND [ReceiverCountryCode] = @receiverCountryCode
                              AND [FieldRequired] = 1";

            List<SqlParameter> fieldParameters = new List<SqlParameter>();
            fieldParameters.Add(new SqlParameter("@carrierCode", shipmondoCarrierCode));
            fieldParameters.Add(new SqlParameter("@productCode", shipmondoProductCode));
            fieldParameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
            DataTable fieldsTable = SqlHelper.GetDataTableMsSql(fieldsQuery, ConnectionManager.GetDatahubConnection(), fieldParameters);

            if (fieldsTable.Rows.Count > 0)
            {
                foreach (DataRow fieldsRow in fieldsTable.Rows)
                {
                    requiredFields.Add(fieldsRow.Field<string>("FieldName"));
                }
            }

            //If servicepoint is required, add the service_point_id to the list manually.
            //This cannot be added through the database itself as it is not connected to a shipmondo service code
            if (servicePointRequired)
            {
                requiredFields.Add("service_point_id");
            }

            return requiredFields;
        }

        /// <summary>
        /// Same pattern as GetRequiredFields for the parcel-level table; the result feeds
        /// settings.RequiredParcelFields, which validation merges with the other field lists.
        /// </summary>
        private List<string> GetRequiredParcelFields(string shipmondoCarrierCode, string shipmondoProductCode, string receiverCountryCode)
        {
            List<string> requiredFields = new List<string>();

            string fieldsQuery = @"SELECT [ParcelFieldName]
                           FROM   [MiraRix].[Shipmondo].[CarrierProductParcelFields]
                           WHERE  [CarrierCode] = @carrierCode
                              AND [ProductCode] = @productCode
                              AND [ReceiverCountryCode] = @receiverCountryCode
                              AND [ParcelFieldRequired] = 1";

            List<SqlParameter> fieldParameters = new List<SqlParameter>();
            fieldParameters.Add(new SqlParameter("@carrierCode", shipmondoCarrierCode));
            fieldParameters.Add(new SqlParameter("@productCode", shipmondoProductCode));
            fieldParameters.Add(new SqlParameter("@receiverCountryCode", receiverCountryCode));
            DataTable fieldsTable = SqlHelper.GetDataTableMsSql(fieldsQuery, ConnectionManager.GetDatahubConnection(), fieldParameters);

            if (fieldsTable.Rows.Count > 0)
            {
                foreach (DataRow fieldsRow in fieldsTable.Rows)
                {
                    requiredFields.Add(fieldsRow.Field<string>("ParcelFieldName"));
                }
            }

            return requiredFields;
        }

        /// <summary>
        /// Builds one list of required field names and then walks the shipment object graph
        /// checking every property that carries a ShipmondoFieldValidationAttribute. It returns
        /// true exactly when no entry was collected. Names are matched against the attribute's
        /// FieldName, not the C# property name.
        /// </summary>
        public bool TryValidateShipment(Shipment shipment, ShipmondoShipmentSettings settings, out List<ShipmondoFieldValidationEntry> validationEntries)
        {
            try
            {
                validationEntries = new List<ShipmondoFieldValidationEntry>();
                List<string> requiredFields = new List<string>();
                // Fields of every required service are added, and fields of optional services only
                // when Selected is true; the Contains checks keep each name once.
                foreach (var service in settings.RequiredServices)
                {
                    foreach (var field in service.RequiredFields)
                    {
                        if (!requiredFields.Contains(field))
                        {
                            requiredFields.Add(field);
                        }
                    }
                }

                foreach (var service in settings.OptionalServices.Where(x => x.Selected))
                {
                    foreach (var field in service.RequiredFields)
                    {
                        if (!requiredFields.Contains(field))
                        {
                            requiredFields.Add(field);
                        }
                    }
                }

                // Merges route fields, parcel fields and service fields without duplicates: [name,
                // zipcode] plus [weight] plus [email, mobile] gives five names.
                List<string> allRequiredFields = new List<string>().Concat(settings.RequiredFields).Concat(settings.RequiredParcelFields).Concat(requiredFields).Distinct().ToList();
                // Shared across the whole recursive walk so an object already checked is not
                // walked again, which also stops reference cycles from recursing forever.
                var visitedObjects = new HashSet<object>();
                ValidateShipmentProperties(shipment, validationEntries, allRequiredFields, visitedObjects);

                if (validationEntries.Count == 0)
                {
                    //Valid
                    return true;
                }
                else
                {
                    //Invalid
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo ValidateShipment",
                    ErrorMessage = "Error occured when trying to validate shipment",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        //Uses recursive validation to go through all fields in shipment class and nested classes to see if they contain the required values
        private void ValidateShipmentProperties(object obj, List<ShipmondoFieldValidationEntry> validationEntries, List<string> requiredFields, HashSet<object> visitedObjects)
        {
            // Membership uses the objects' own equality, so an object equal to one already visited
            // is skipped as well.
            if (visitedObjects.Contains(obj))
                return;

            visitedObjects.Add(obj);

            // Only public instance properties are examined; fields and non-public properties are
            // never validated.
            foreach (PropertyInfo prop in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // Any enumerable property except string is treated as a collection whose items are
                // validated one by one.
                if (prop.PropertyType.GetInterfaces().Contains(typeof(System.Collections.IEnumerable)) &&
                    prop.PropertyType != typeof(string))
                {
                    object value = prop.GetValue(obj);
                    if (value == null)
                    {
                        // A null collection is replaced by one default instance of its first
                        // generic argument, so a null parcel list is still checked and its
                        // required parcel fields are reported as missing. A non-generic collection
                        // type has no generic argument and makes this index throw, which
                        // TryValidateShipment wraps.
                        value = Activator.CreateInstance(prop.PropertyType.GetGenericArguments()[0]);
                        ValidateShipmentProperties(value, validationEntries, requiredFields, visitedObjects);
                        continue;
                    }
                    // Null items are skipped; each other item is walked as a separate object.
                    foreach (object item in (System.Collections.IEnumerable)prop.GetValue(obj, null))
                    {
                        if (item != null)
                        {
                            ValidateShipmentProperties(item, validationEntries, requiredFields, visitedObjects);
                        }
                    }
                }
                else
                {
                    // Scalar or nested-object branch: the value is checked against the attribute
                    // and then descended into if it is a complex object.
                    object value = prop.GetValue(obj);

                    if (value == null && prop.PropertyType != typeof(string))
                    {
                        // A null non-string property becomes a fresh default instance so its
                        // nested required fields get reported instead of silently skipped. For a
                        // nullable value type such as int? this call yields null again, and a type
                        // without a parameterless constructor throws.
                        value = Activator.CreateInstance(prop.PropertyType);
                    }

                    ShipmondoFieldValidationAttribute validationAttribute = prop.GetCustomAttribute<ShipmondoFieldValidationAttribute>();

                    if (validationAttribute != null)
                    {
                        // A field is checked when the attribute says it is always required or when
                        // its FieldName is in the merged list; fields not required for this route
                        // are ignored even if empty.
                        if (validationAttribute.AlwaysRequired || requiredFields.Contains(validationAttribute.FieldName))
                        {
                            if (!TryValidateShipmentField(validationAttribute, value, out ShipmondoFieldValidationEntry validationEntry))
                            {
                                validationEntries.Add(validationEntry);
                            }
                        }
                    }

                    // Recurses only into complex objects: strings, numbers, decimal and DateTime
                    // have their own type codes, and a null value gives TypeCode.Empty, so neither
                    // is descended into.
                    if (Convert.GetTypeCode(value) == TypeCode.Object)
                    {
                        ValidateShipmentProperties(value, validationEntries, requiredFields, visitedObjects);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the entry with the attribute's field name and message first, so a false result
        /// always comes with a ready message. Value types without a case in the switch are accepted
        /// without any check.
        /// </summary>
        private bool TryValidateShipmentField(ShipmondoFieldValidationAttribute validationAttribute, object value, out ShipmondoFieldValidationEntry validationEntry)
        {
            validationEntry = new ShipmondoFieldValidationEntry();
            validationEntry.FieldName = validationAttribute.FieldName;
            validationEntry.ValidationMessage = validationAttribute.ValidationErrorMessage;

            switch (validationAttribute.ValueType)
            {
                case ShipmondoFieldValidationAttributeValueType.Object:
                    if (value == null)
                    {
                        return false;
                    }
                    break;
                case ShipmondoFieldValidationAttributeValueType.String:
                    if (string.IsNullOrWhiteSpace(value?.ToString()))
                    {
                        return false;
                    }
                    break;
                case ShipmondoFieldValidationAttributeValueType.Int:
                    // Convert.ToInt32 turns null into 0, so a missing int fails as well as 0 or a
                    // negative; a non-numeric string throws, and TryValidateShipment wraps it.
                    if (Convert.ToInt32(value) <= 0)
                    {
                        return false;
                    }
                    break;
                case ShipmondoFieldValidationAttributeValueType.Decimal:
                    try
                    {
                        // The unboxing cast succeeds only for a boxed decimal: a boxed int or
                        // double, or null, throws and lands in the catch below. A decimal of 0 or
                        // less fails with the attribute's normal message.
                        if ((decimal)value <= 0.0M)
                        {
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        // The format failure replaces the attribute's message, so for a field
                        // named weight the text becomes "weight is not in decimal format."
                        validationEntry.ValidationMessage = validationAttribute.FieldName + " is not in decimal format.";
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Resolves the parent shipment row by order number, creating it when missing, then inserts
        /// one detail row and returns its new ID from OUTPUT INSERTED. Callers pass weight in
        /// kilograms. The shipment type is stored as its enum name, for example "Consolidation".
        /// </summary>
        public int InsertShipmentDbEntryDetails(string ordernumber, string boxId, int? shipmondoShipmentId, string shipmondoCarrierCode,
            string shipmondoProductCode, string parcelNumber, decimal weight, decimal? price, ShipmentType shipmentType, string createdBy)
        {
            try
            {
                int shipmentReferenceId = GetShipmentDbEntryID(ordernumber);

                string query = @"INSERT INTO [MiraRix].[consignment].[ShipmentDetails]
                                       ([Shipments_ID]
                                       ,[BoxID]
                                       ,[ShipmondoShipmentID]
                                       ,[ShipmondoCarrierCode]
                                       ,[ShipmondoProductCode]
                                       ,[ShipmondoLabelPrice]
                                       ,[ParcelNumber]
                                       ,[Weight]
                                       ,[ShipmentType]
                                       ,[CreatedBy])
                                       OUTPUT INSERTED.[ID]
                                       VALUES
                                       (@shipmentReferenceId
                                       ,@boxId
                                       ,@shipmondoShipmentId
                                       ,@shipmondoCarrierCode
                                       ,@shipmondoProductCode
                                       ,@shipmondoLabelPrice 
                                       ,@parcelNumber
                                       ,@weight
                                       ,@shipmentType 
                                       ,@createdBy )";

                List<SqlParameter> parameters = new List<SqlParameter>
                {
                    new SqlParameter("@shipmentReferenceId", shipmentReferenceId),
                    new SqlParameter("@boxId", boxId),
                    new SqlParameter("@shipmondoShipmentId", (object)shipmondoShipmentId ?? DBNull.Value),
                    new SqlParameter("@shipmondoCarrierCode", shipmondoCarrierCode ?? (object)DBNull.Value),
                    new SqlParameter("@shipmondoProductCode", shipmondoProductCode ?? (object)DBNull.Value),
                    new SqlParameter("@shipmondoLabelPrice", (object)price ?? DBNull.Value),
                    new SqlParameter("@parcelNumber", !string.IsNullOrWhiteSpace(parcelNumber) ? parcelNumber : (object)DBNull.Value),
                    new SqlParameter("@weight", weight),
                    new SqlParameter("@shipmentType", shipmentType.ToString()),
                    new SqlParameter("@createdBy", createdBy)
                };

                // A null scalar converts to 0, and that is caught by the check below along with
                // any non-positive ID.
                int result = Convert.ToInt32(SqlHelper.ExecuteScalarMsSql(query, ConnectionManager.GetDatahubConnection(), parameters));

                if (result <= 0)
                {
                    throw new Exception("No shipment db entry detail was inserted");
                }

                return result;
            }
            catch (ConsignmentErrorException)
            {
                // Errors already wrapped by GetShipmentDbEntryID or CreateShipmentDbEntry keep
                // their own source and message.
                throw;
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    Ordernumber = ordernumber,
                    ErrorID = Guid.NewGuid(),
                    ErrorSource = "Shipmondo InsertShipmentDbEntryDetails",
                    ErrorMessage = "Error occurred during shipment details insertion, contact IT immediately",
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Get-or-create: returns the ID of the first shipment row with this order number, or
        /// inserts a new row when there is none.
        /// </summary>
        private int GetShipmentDbEntryID(string ordernumber)
        {
            try
            {
                DBFacade dbFacade = new DBFacade(false);
                string query = "SELECT [ID] FROM [MiraRix].[consignment].[Shipments] WHERE [Ordernumber] = @ordernumber";
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@ordernumber", ordernumber));

                DataTable dataTable = dbFacade.GetDataTable(query, parameters);
                if (dataTable.Rows.Count > 0)
                {
                    return Convert.ToInt32(dataTable.Rows[0][0]);
                }
                else
                {
                    return CreateShipmentDbEntry(ordernumber);
                }
            }
            catch (ConsignmentErrorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    Ordernumber = ordernumber,
                    ErrorID = Guid.NewGuid(),
                    ErrorSource = "Shipmondo GetShipmentDbEntryID",
                    ErrorMessage = "Error occurred when trying to retrieve shipment db ID, contact IT immediately",
                    ErrorDetails = ex.Message
                });
            }
        }

        private int CreateShipmentDbEntry(string ordernumber)
        {
            try
            {
                DBFacade dbFacade = new DBFacade(false);
                string query = @"INSERT INTO [MiraRix].[consignment].[Shipments]
                                       ([Ordernumber])
                                       VALUES
                                       (@ordernumber)
                                        SELECT @@identity";
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@ordernumber", ordernumber));

                int result = dbFacade.ExecuteNonQueryReturnID(query, parameters, true);

                if (result == 0)
                {
                    throw new Exception("Could not create shipment DB entry");
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    Ordernumber = ordernumber,
                    ErrorID = Guid.NewGuid(),
                    ErrorSource = "Shipmondo CreateShipmentDbEntry",
                    ErrorMessage = "Error occurred during shipment db creation, contact IT immediately",
                    ErrorDetails = ex.Message
                });
            }
        }


        private int UpdateShipmentDbEntries(int shipmondoShipmentId, string shipmondoCarrierCode, string shipmondoProductCode, string parcelNumber, decimal? price, ShipmentType shipmentType, params int[] shipmentIds)
        {
            int result = 0;
            try
            {
                string whereQuery = "= @id";

                // The list is built from the integers themselves: ids 12, 15 and 20 give "IN
                // (12,15,20)". With an empty array the "= @id" form stays but no @id parameter is
                // added, so the statement fails and is reported as an update error.
                if (shipmentIds.Length > 1)
                {
                    string ids = "";
                    foreach (int i in shipmentIds)
                    {
                        ids += $"{i},";
                    }
                    ids = ids.TrimEnd(',');
                    whereQuery = "IN (" + ids + ")";
                }

                string query = @"UPDATE [MiraRix].[Consignment].[ShipmentDetails]
                            SET  [ShipmondoShipmentID] = @shipmondoShipmentId
                                ,[ShipmondoCarrierCode] = @shipmondoCarrierCode
                                ,[ShipmondoProductCode] = @shipmondoProductCode
                                ,[ParcelNumber] = @parcelNumber
                                ,[ShipmentType] = @shipmentType
                                ,[ModifiedDate] = GETDATE()
                                --,[ShipmondoLabelPrice] = @price
                            WHERE [ID] " + whereQuery +
                            $@"
                            AND [IsDeleted] = 0";

                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@shipmondoShipmentId", shipmondoShipmentId));
                parameters.Add(new SqlParameter("@shipmondoCarrierCode", shipmondoCarrierCode));
                parameters.Add(new SqlParameter("@shipmondoProductCode", shipmondoProductCode));
                parameters.Add(new SqlParameter("@parcelNumber", parcelNumber));
                parameters.Add(new SqlParameter("@shipmentType", shipmentType.ToString()));

                // Binding @id only in the single-id case matches the "= @id" form chosen above.
                if (shipmentIds.Length == 1)
                {
                    parameters.Add(new SqlParameter("@id", shipmentIds[0]));
                }

                // Returns the value from SqlHelper.ExecuteNonQueryMsSql, which the caller reads as
                // the number of detail rows changed.
                result = SqlHelper.ExecuteNonQueryMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);

                return result;
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo UpdateShipmentDbEntries",
                    ErrorMessage = "Error occured when updating shipment DB entries, contact IT immediately",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Marks the consolidation row with this reference as processed and stores the
        /// consolidation shipment id, carrier, product, booking number and parcel number on it.
        /// Deleted rows are not touched, and the caller expects exactly one row changed.
        /// </summary>
        private int UpdateConsolidationDbEntries(int shipmondoShipmentId, string shipmondoCarrierCode, string shipmondoProductCode, string bookingNumber, string parcelNumber, string consolidationReference)
        {
            try
            {
                string whereQuery = "= @reference"; //Reference is a GUID

                string query = @"UPDATE [MiraRix].[Consignment].[ShipmentConsolidations]
                               SET [ShipmondoShipmentID] = @shipmondoShipmentId
                                  ,[ShipmondoCarrierCode] = @shipmondoCarrierCode
                                  ,[ShipmondoProductCode] = @shipmondoProductCode
                                  ,[BookingNumber] = @bookingNumber
                                  ,[ParcelNumber] = @parcelNumber
                                  ,[IsProcessed] = 1
                                  ,[ModifiedDate] = GETDATE()
                             WHERE [Reference] " + whereQuery +
                                $@"
                             AND [IsDeleted] = 0";

                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@shipmondoShipmentId", shipmondoShipmentId));
                parameters.Add(new SqlParameter("@shipmondoCarrierCode", shipmondoCarrierCode));
                parameters.Add(new SqlParameter("@shipmondoProductCode", shipmondoProductCode));
                parameters.Add(new SqlParameter("@bookingNumber", bookingNumber));
                parameters.Add(new SqlParameter("@parcelNumber", parcelNumber));
                parameters.Add(new SqlParameter("@reference", consolidationReference));

                return SqlHelper.ExecuteNonQueryMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo UpdateConsolidationDbEntries",
                    ErrorMessage = "Error occured when updating consolidation DB entries, contact IT immediately",
                    ErrorID = new Guid(),
                    ErrorDetails = ex.Message
                });
            }
        }

        /// <summary>
        /// Follows detail rows through the consolidation-detail link table to the consolidation
        /// with this reference and returns the IDs of the non-deleted details. No match gives an
        /// empty array.
        /// </summary>
        private int[] GetShipmentIdsByConsolidationReference(string consolidationReference)
        {
            try
            {
                string whereQuery = "= @reference";

                string query = @"SELECT sd.[ID]
                            FROM [MiraRix].[Consignment].[ShipmentDetails] sd
                            JOIN [MiraRix].[Consignment].[ShipmentConsolidationDetails] scd ON scd.[ShipmentDetails_ID] = sd.[ID]
                            JOIN [MiraRix].[Consignment].[ShipmentConsolidations] sc ON sc.[ID] = scd.[ShipmentConsolidations_ID]
                            WHERE sc.[Reference] " + whereQuery +
                                $@"
                            AND sd.[IsDeleted] = 0";

                DataTable dataTable = new DataTable();

                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@reference", consolidationReference));

                dataTable = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);

                List<int> shipmentIds = new List<int>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Field<int> requires a non-null integer ID; any other column type makes it
                    // throw, which the catch below wraps.
                    shipmentIds.Add(dr.Field<int>("ID"));
                }

                return shipmentIds.ToArray();
            }
            catch (Exception ex)
            {
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument
                {
                    ErrorSource = "Shipmondo GetShipmentIdsByConsolidationReferences",
                    ErrorMessage = "Error occured when retrieving consolidation IDs",
                    ErrorID = Guid.NewGuid(),
                    ErrorDetails = ex.Message
                });
            }
        }
    }
}
