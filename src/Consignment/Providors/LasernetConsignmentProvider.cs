/*
 * Builds a Lasernet label document for one consignment and sends it to a printer.
 * ProcessConsignment stores its four inputs in instance properties and then calls
 * GenerateDocument, which picks one Generate method by the provider data's document type. Each
 * Generate method reads its fields through the Get helpers, fills a document object, finds a
 * printer path whose key matches, and calls CreateLasernetDocument. The Get helpers take each
 * value from one input first and fall back to another, so any of the inputs may be null. Any
 * failure inside a Generate method is rethrown as a ConsignmentErrorException that carries the
 * original message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Consignment.Models;
using ValsaTor.Consignment.Models.Providers;
using ValsaTor.Consignment.Providers;
using ValsaTor.Exceptions;
using ValsaTor.Helpers;
using ValsaTor.Lasernet.Models.Consignment;
using ValsaTor.Lasernet.Models.Labels;
using ValsaTor.Wms.FromApport.T48;
using CCUtilities.Helpers;

namespace ValsaTor.Consignment.Providors
{
    public class LasernetConsignmentProvider : IConsignmentProvider
    {
        /// <summary>
        /// Created once in the constructor and shared by every Generate method to produce and send
        /// the document.
        /// </summary>
        private LasernetHelper LasernetHelper;
        /// <summary>
        /// The four Working properties are set only by ProcessConsignment and read by
        /// GenerateDocument and the Get helpers; they keep their values after a call returns, so a
        /// later GenerateDocument call reuses the last inputs.
        /// </summary>
        private CsvData WorkingCsvData { get; set; }
        private BoxNumberShippedHeader WorkingBoxNumberShippedHeader { get; set; }
        private BCWarehouseShipment WorkingWarehouseShipment { get; set; }
        private ConsignmentProviderData WorkingProviderData { get; set; }

        public LasernetConsignmentProvider()
        {
            LasernetHelper = new LasernetHelper();
        }

        /// <summary>
        /// Stores the inputs before generating because GenerateDocument and the Get helpers take no
        /// parameters and read only these properties.
        /// </summary>
        public async Task ProcessConsignment(CsvData csvData, BoxNumberShippedHeader boxNumberShippedHeader, BCWarehouseShipment warehouseShipment, ConsignmentProviderData consignmentProviderData)
        {
            WorkingCsvData = csvData;
            WorkingBoxNumberShippedHeader = boxNumberShippedHeader;
            WorkingWarehouseShipment = warehouseShipment;
            WorkingProviderData = consignmentProviderData;

            await GenerateDocument();
        }

        /// <summary>
        /// Requires WorkingProviderData to be set: it is read without a null check, so calling this
        /// before ProcessConsignment, or with null provider data, throws a NullReferenceException
        /// at the switch.
        /// </summary>
        public async Task GenerateDocument()
        {
            switch (WorkingProviderData.LasernetDocumentType)
            {
                // This error is thrown directly and is not wrapped by a Generate method's catch
                // block. A type value not listed in the switch returns without creating any
                // document.
                case LasernetConsignmentProviderDocumentType.None:
                    throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument()
                    {
                        ErrorID = Guid.NewGuid(),
                        ErrorSource = "Lasernet GenerateDocument",
                        ErrorMessage = "Label was specified to be Lasernet, but no/invalid document type was provided.",
                        ErrorDetails = ""
                    });
                case LasernetConsignmentProviderDocumentType.PickupLabel:
                    await GeneratePickup();
                    break;
                case LasernetConsignmentProviderDocumentType.GalvodexShopPickupLabel:
                    await GenerateGalvodexShop();
                    break;
                case LasernetConsignmentProviderDocumentType.PalletLabel:
                    await GeneratePallet();
                    break;
                case LasernetConsignmentProviderDocumentType.BoxInfoLabel:
                    await GenerateBoxInfo();
                    break;
                case LasernetConsignmentProviderDocumentType.AssemblyLabel:
                    await GenerateAssembly();
                    break;
            }
        }

        private async Task GeneratePickup()
        {
            // The Get helpers return already completed tasks, so each await finishes at once; a
            // null result becomes an empty string before it is placed in the document.
            try
            {
                string ordernumber = (await GetOrdernumber()) ?? "";
                string attention = (await GetAttention()) ?? "";
                string mobileNumber = (await GetMobileNumber()) ?? "";
                string boxNumber = (await GetBoxNumber()) ?? "";
                string printerKey = (await GetPrinterKey()) ?? "";

                LasernetConsignmentPickupDocument LasernetConsignmentPickupDocument = new LasernetConsignmentPickupDocument();
                LasernetConsignmentPickupDocument.Ordernumber = ordernumber;
                LasernetConsignmentPickupDocument.Attention = attention;
                LasernetConsignmentPickupDocument.MobileNumber = mobileNumber;
                LasernetConsignmentPickupDocument.BoxNumber = boxNumber;

                // An order number starting with an uppercase 'L' gives "LA" whatever the delivery
                // subtype; the test is case-sensitive, so "l123" falls through to the subtype
                // switch, while "L123" gives "LA".
                if (ordernumber.StartsWith('L'))
                {
                    LasernetConsignmentPickupDocument.CalculatedPickupType = "LA";
                }
                else
                {
                    // With no warehouse shipment, the switch value is null and the default case
                    // sets "CC".
                    switch (WorkingWarehouseShipment?.deliverySubType)
                    {
                        case "GALVODEXSHO":
                            LasernetConsignmentPickupDocument.CalculatedPickupType = "SI";
                            break;
                        case "PICKUPSHOP":
                            LasernetConsignmentPickupDocument.CalculatedPickupType = "SK";
                            break;
                        case "PICKUP":
                            // The shipment is non-null here because its subtype matched. For
                            // example, subtype "PICKUP" with a blank salesEntityOrderNo gives
                            // "CS", and with "SO1" it gives "CC".
                            if (string.IsNullOrWhiteSpace(WorkingWarehouseShipment.salesEntityOrderNo))
                            {
                                LasernetConsignmentPickupDocument.CalculatedPickupType = "CS";
                            }
                            else
                            {
                                LasernetConsignmentPickupDocument.CalculatedPickupType = "CC";
                            }
                            break;
                        default:
                            LasernetConsignmentPickupDocument.CalculatedPickupType = "CC";
                            break;
                    }
                }


                // Takes the first configured printer whose WarehouseFSNumber exactly equals the
                // key; if no printer matches, the null-conditional Path yields null.
                string printerPath = PrinterHelper.GetPrinters().FirstOrDefault(x => x.WarehouseFSNumber == printerKey)?.Path;

                // A missing match or a blank path stops before any document is created; this
                // message, including the key, ends up in ErrorDetails of the wrapped error.
                if (string.IsNullOrWhiteSpace(printerPath))
                {
                    throw new Exception("Document was not created, printer not found. Key was " + printerKey);
                }

                // A false return is treated as a failure and raised so the catch block reports it
                // like any other error.
                if (!LasernetHelper.CreateLasernetDocument("PickupLabel", printerPath, LasernetConsignmentPickupDocument, null, 1, false))
                {
                    throw new Exception("Document was not created");
                }
            }
            catch (Exception ex)
            {
                // Every exception from this method, including the printer and creation failures
                // thrown above, becomes a ConsignmentErrorException; only the inner message is
                // kept in ErrorDetails, so the original stack trace is dropped.
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument()
                {
                    ErrorID = Guid.NewGuid(),
                    ErrorSource = "Lasernet GeneratePickup",
                    ErrorMessage = "Error occured when generating Pickup document",
                    ErrorDetails = ex.Message ?? ""
                });
            }
        }

        private async Task GenerateGalvodexShop()
        {
            try
            {
                // For this label, the store comes from GetReceiver, which prefers the shipment's
                // address1 over the CSV Name1.
                string store = (await GetReceiver()) ?? "";
                // The post code prefers the shipment's zipCode over the CSV PostalCode and, unlike
                // the other fields, is not defaulted to an empty string, so it stays null when
                // both sources lack it.
                string postCode = WorkingWarehouseShipment?.zipCode ?? WorkingCsvData?.PostalCode;
                string ordernumber = (await GetOrdernumber()) ?? "";
                string attention = (await GetAttention()) ?? "";
                string mobileNumber = (await GetMobileNumber()) ?? "";
                string boxNumber = (await GetBoxNumber()) ?? "";
                string printerKey = (await GetPrinterKey()) ?? "";

                LasernetConsignmentGalvodexShopDocument LasernetConsignmentGalvodexShopDocument = new LasernetConsignmentGalvodexShopDocument();
                LasernetConsignmentGalvodexShopDocument.Store = store;
                LasernetConsignmentGalvodexShopDocument.PostCode = postCode;
                LasernetConsignmentGalvodexShopDocument.Ordernumber = ordernumber;
                LasernetConsignmentGalvodexShopDocument.Attention = attention;
                LasernetConsignmentGalvodexShopDocument.MobileNumber = mobileNumber;
                LasernetConsignmentGalvodexShopDocument.BoxNumber = boxNumber;

                string printerPath = PrinterHelper.GetPrinters().FirstOrDefault(x => x.WarehouseFSNumber == printerKey)?.Path;

                if (string.IsNullOrWhiteSpace(printerPath))
                {
                    throw new Exception("Document was not created, printer not found. Key was " + printerKey);
                }

                if (!LasernetHelper.CreateLasernetDocument("GalvodexShopPickupLabel", printerPath, LasernetConsignmentGalvodexShopDocument, null, 1, false))
                {
                    throw new Exception("Document was not created");
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure from this method the same way as the pickup label, with its
                // own source and message.
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument()
                {
                    ErrorID = Guid.NewGuid(),
                    ErrorSource = "Lasernet GenerateGalvodexShop",
                    ErrorMessage = "Error occured when generating GalvodexShop document",
                    ErrorDetails = ex.Message ?? ""
                });
            }
        }
        private async Task GeneratePallet()
        {
            try
            {
                string receiver = (await GetReceiver()) ?? "";
                string ordernumber = (await GetOrdernumber()) ?? "";
                string boxId = (await GetBoxId()) ?? "";
                string boxNumber = (await GetBoxNumber()) ?? "";

                // Stays empty when there is no warehouse shipment, so the pallet label then shows
                // no customer reference.
                string customerReference = "";

                string printerKey = (await GetPrinterKey()) ?? "";

                LasernetConsignmentPalletDocument LasernetConsignmentPalletDocument = new LasernetConsignmentPalletDocument();
                // With a shipment present, the receiver from GetReceiver is replaced completely by
                // the customer name and address built below.
                if (WorkingWarehouseShipment != null)
                {
                    // When salesEntityYourReference is blank, customerReference takes
                    // salesEntityExternalDocumentNo; otherwise salesEntityYourReference is used.
                    if (string.IsNullOrWhiteSpace(WorkingWarehouseShipment?.salesEntityYourReference))
                    {
                        if (string.IsNullOrWhiteSpace(WorkingWarehouseShipment?.salesEntityExternalDocumentNo))
                        {
                            customerReference = WorkingWarehouseShipment?.salesEntityExternalDocumentNo;
                        }
                        else
                        {
                            customerReference = WorkingWarehouseShipment?.salesEntityExternalDocumentNo;
                        }
                    }
                    else
                    {
                        customerReference = WorkingWarehouseShipment?.salesEntityYourReference;
                    }
                    // salesEntityCustName is used when present, with customerName as the fallback;
                    // for example "Acme" and address1 "Main St 1" give "Acme || Main St 1". A null
                    // name and a null address1 concatenate as empty strings, leaving " || ".
                    receiver = WorkingWarehouseShipment?.salesEntityCustName;
                    if (string.IsNullOrWhiteSpace(WorkingWarehouseShipment?.salesEntityCustName))
                    {
                        receiver = WorkingWarehouseShipment?.customerName;
                    }
                    receiver += " || ";
                    receiver += WorkingWarehouseShipment?.address1;
                }

                LasernetConsignmentPalletDocument.Receiver = receiver;
                LasernetConsignmentPalletDocument.Ordernumber = ordernumber;
                LasernetConsignmentPalletDocument.BoxId = boxId;
                LasernetConsignmentPalletDocument.BoxNumber = boxNumber;
                LasernetConsignmentPalletDocument.CustomerReference = customerReference;

                string printerPath = PrinterHelper.GetPrinters().FirstOrDefault(x => x.WarehouseFSNumber == printerKey)?.Path;

                if (string.IsNullOrWhiteSpace(printerPath))
                {
                    throw new Exception("Document was not created, printer not found. Key was " + printerKey);
                }

                // The pallet label is the only document here that gets a customer reference.
                if (!LasernetHelper.CreateLasernetDocument("PalletLabel", printerPath, LasernetConsignmentPalletDocument, null, 1, false))
                {
                    throw new Exception("Document was not created");
                }
            }
            catch (Exception ex)
            {
                // Wraps any pallet failure, including the printer lookup, with the message kept in
                // ErrorDetails.
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument()
                {
                    ErrorID = Guid.NewGuid(),
                    ErrorSource = "Lasernet GeneratePallet",
                    ErrorMessage = "Error occured when generating Pallet document",
                    ErrorDetails = ex.Message ?? ""
                });
            }
        }

        private async Task GenerateBoxInfo()
        {
            try
            {
                // The box info label uses GetReceiver as it is, unlike the pallet label, which
                // replaces it with a name and address when a shipment is present.
                string receiver = (await GetReceiver()) ?? "";
                string ordernumber = (await GetOrdernumber()) ?? "";
                string boxId = (await GetBoxId()) ?? "";
                string boxNumber = (await GetBoxNumber()) ?? "";

                string printerKey = (await GetPrinterKey()) ?? "";

                LasernetConsignmentBoxInfoDocument LasernetConsignmentBoxInfoDocument = new LasernetConsignmentBoxInfoDocument();
                LasernetConsignmentBoxInfoDocument.Receiver = receiver;
                LasernetConsignmentBoxInfoDocument.Ordernumber = ordernumber;
                LasernetConsignmentBoxInfoDocument.BoxId = boxId;
                LasernetConsignmentBoxInfoDocument.BoxNumber = boxNumber;

                string printerPath = PrinterHelper.GetPrinters().FirstOrDefault(x => x.WarehouseFSNumber == printerKey)?.Path;

                if (string.IsNullOrWhiteSpace(printerPath))
                {
                    throw new Exception("Document was not created, printer not found. Key was " + printerKey);
                }

                if (!LasernetHelper.CreateLasernetDocument("BoxInfoLabel", printerPath, LasernetConsignmentBoxInfoDocument, null, 1, false))
                {
                    throw new Exception("Document was not created");
                }
            }
            catch (Exception ex)
            {
                // Wraps any box info failure in the same error shape as the other labels.
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument()
                {
                    ErrorID = Guid.NewGuid(),
                    ErrorSource = "Lasernet GenerateBoxInfo",
                    ErrorMessage = "Error occured when generating BoxInfo document",
                    ErrorDetails = ex.Message ?? ""
                });
            }
        }

        private async Task GenerateAssembly()
        {
            try
            {
                string ordernumber = (await GetOrdernumber()) ?? "";
                string receiver = (await GetReceiver()) ?? "";
                string boxId = (await GetBoxId()) ?? "";
                string boxNumber = (await GetBoxNumber()) ?? "";

                string printerKey = (await GetPrinterKey()) ?? "";

                // The assembly label is filled only with order number, box id and box number.
                LasernetConsignmentAssemblyDocument LasernetConsignmentAssemblyDocument = new LasernetConsignmentAssemblyDocument();
                LasernetConsignmentAssemblyDocument.Ordernumber = ordernumber;
                LasernetConsignmentAssemblyDocument.BoxId = boxId;
                LasernetConsignmentAssemblyDocument.BoxNumber = boxNumber;

                string printerPath = PrinterHelper.GetPrinters().FirstOrDefault(x => x.WarehouseFSNumber == printerKey)?.Path;

                if (string.IsNullOrWhiteSpace(printerPath))
                {
                    throw new Exception("Document was not created, printer not found. Key was " + printerKey);
                }

                if (!LasernetHelper.CreateLasernetDocument("AssemblyLabel", printerPath, LasernetConsignmentAssemblyDocument, null, 1, false))
                {
                    throw new Exception("Document was not created");
                }
            }
            catch (Exception ex)
            {
                // Wraps any assembly failure in the same error shape as the other labels.
                throw new ConsignmentErrorException(new LasernetConsignmentErrorDocument()
                {
                    ErrorID = Guid.NewGuid(),
                    ErrorSource = "Lasernet GenerateAssembly",
                    ErrorMessage = "Error occured when generating Assembly document",
                    ErrorDetails = ex.Message ?? ""
                });
            }
        }

        public Task<string> GetOrdernumber()
        {
            // Prefers the CSV order number; otherwise it takes the Order of the header's first
            // Detail entry. The result is null when both inputs are missing or Detail is empty.
            return Task.FromResult(WorkingCsvData?.OrderNumber ?? WorkingBoxNumberShippedHeader?.Detail?.FirstOrDefault()?.Order);
        }

        public Task<string> GetBoxId()
        {
            // Prefers the CSV KasseID over the header's Boxid; null when both are absent.
            return Task.FromResult(WorkingCsvData?.KasseID ?? WorkingBoxNumberShippedHeader?.Boxid);
        }

        private Task<string> GetBoxNumber()
        {
            // Reads only the CSV data, so when only a box header is supplied the result is null
            // and the label shows an empty box number.
            return Task.FromResult(WorkingCsvData?.BoxInfo);
        }

        private Task<string> GetPrinterKey()
        {
            // Prefers the CSV Printer over the header's Shippinglocation. This value is matched
            // against printer WarehouseFSNumber values to choose where the label prints.
            return Task.FromResult(WorkingCsvData?.Printer ?? WorkingBoxNumberShippedHeader?.Shippinglocation);
        }

        private Task<string> GetReceiver()
        {
            // Unlike the order, box and printer lookups, this puts the warehouse shipment before
            // the CSV data, and it returns an address line, not a name, when a shipment is
            // present.
            return Task.FromResult(WorkingWarehouseShipment?.address1 ?? WorkingCsvData?.Name1);
        }
        private Task<string> GetAttention()
        {
            // Prefers the shipment's ship-to contact over the CSV ContactPerson.
            return Task.FromResult(WorkingWarehouseShipment?.salesEntityShipToContact ?? WorkingCsvData?.ContactPerson);
        }

        private Task<string> GetMobileNumber()
        {
            // Prefers the shipment's ship-to phone number over the CSV PhoneNo.
            return Task.FromResult(WorkingWarehouseShipment?.salesEntityShipToPhoneNo ?? WorkingCsvData?.PhoneNo);
        }
    }
}
