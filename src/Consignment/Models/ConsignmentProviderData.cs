/*
 * Holds the shipping-provider setup for a client and the flat product rows used to look up carrier
 * products. Each parameterised constructor sets Provider and fills only the fields that provider
 * reads, so a Shipmondo instance carries carrier and product codes, a Lasernet instance a document
 * type, and a ConsignorAPI instance a nested block of numeric IDs and views. The remaining
 * properties are plain settable values that none of the constructors touch.
 */
using ValsaTor.Consignment.Models.Enums;
using ValsaTor.Consignment.Models.Providers;
using System.Collections.Generic;

namespace ValsaTor.Consignment.Models
{
    public class ConsignmentProviderData
    {
        public ConsignmentProviderData()
        {
            // With no arguments the provider becomes Consignor, and every other property keeps its
            // type default, so ID is 0, Active is false and all strings are null.
            this.Provider = ConsignmentProvider.Consignor;
        }

        public ConsignmentProviderData(string carrierCode, string productCode)
        {
            // Only the Shipmondo-specific codes are filled here, and CarrierCode on this class
            // stays null unless it is set separately.
            this.Provider = ConsignmentProvider.Shipmondo;
            this.ShipmondoCarrierCode = carrierCode;
            this.ShipmondoProductCode = productCode;
        }

        public ConsignmentProviderData(LasernetConsignmentProviderDocumentType documentType)
        {
            this.Provider = ConsignmentProvider.Lasernet;
            this.LasernetDocumentType = documentType;
        }

        public ConsignmentProviderData(ConsignmentProviderDataConsignorAPIData data)
        {
            this.Provider = ConsignmentProvider.ConsignorAPI;
            this.ConsignorAPIData = data;
        }

        public int ID { get; set; }
        public string CarrierCode { get; set; }
        public string ClientState { get; set; }
        public string KlientAlias { get; set; }
        public ConsignmentProvider Provider { get; set; }
        public string ShipmondoCarrierCode { get; set; }
        public string ShipmondoProductCode { get; set; }
        public LasernetConsignmentProviderDocumentType LasernetDocumentType { get; set; }
        public ConsignmentProviderDataConsignorAPIData ConsignorAPIData { get; set; }
        public string BCDeliveryType { get; set; }
        public string BCDeliverySubType { get; set; }
        /// <summary>
        /// No constructor sets Active, so each new instance starts out inactive until a caller sets
        /// it to true.
        /// </summary>
        public bool Active { get; set; }
    }

    public class ConsignmentProviderDataConsignorAPIData
    {
        public ConsignmentProviderDataConsignorAPIData()
        {

        }

        public int ActorID { get; set; }
        public int CarrierCSID { get; set; }
        public int SubCarrierCSID { get; set; }
        /// <summary>
        /// StackCSID and GoodsTypeID are nullable, so "not set" can be told apart from 0, which the
        /// other integer IDs cannot do.
        /// </summary>
        public int? StackCSID { get; set; }
        public int ProductCSID { get; set; }
        public int? GoodsTypeID { get; set; }
        public string AddressView { get; set; }
        public int AddressFallbackGroupID { get; set; }
        public string MessageView { get; set; }
        public string DetailView { get; set; }
        /// <summary>
        /// ReferencesToAdd and ServicesToAdd are not created by the empty constructor, so they stay
        /// null until assigned, and readers must allow for that.
        /// </summary>
        public Dictionary<string, int[]> ReferencesToAdd { get; set; }
        public int[] ServicesToAdd { get; set; }
    }
    /// <summary>
    /// One row per carrier product and route, with the country codes and the required or available
    /// services held as plain strings.
    /// </summary>
    public class ShipmondoProductRow
    {
        public string CarrierCode { get; set; }
        public string CarrierName { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string SenderCountryCode { get; set; }
        public string DestinationCountryCode { get; set; }
        public bool OwnAgreement { get; set; }
        public bool CustomsRequired { get; set; }
        public bool ServicePointRequired { get; set; }
        public string RequiredServices { get; set; }
        public string AvailableServices { get; set; }

        // Kombinationsnøgle til opslag (evt. hvis dtos skulle have dubletter)
        public string CompositeKey { get; set; }
    }
}
