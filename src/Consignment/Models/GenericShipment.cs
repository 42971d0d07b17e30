/*
 * Holds one shipment in a carrier-neutral form: order references, sender, receiver and return
 * addresses, and a list of parcels with weight and dimensions as doubles.
 */
using System.Collections.Generic;

namespace ValsaTor.Consignment.Models
{
    public class GenericShipment
    {
        public GenericShipment()
        { }
        public string? Ordernumber { get; set; }
        public string? CustomerNumber { get; set; }
        public string? ExternalDocumentNumber { get; set; }
        public string? YourRef { get; set; }
        public string? PrintLocation { get; set; }

        public GenericShipmentAddress Sender { get; set; }
        public GenericShipmentAddress Receiver { get; set; }
        public GenericShipmentAddress ReturnAddress { get; set; }
        /// <summary>
        /// Parcel measures are doubles here while the Consignor line model uses int?, so moving
        /// values between the two needs a conversion.
        /// </summary>
        public List<GenericShipmentParcel> Parcels { get; set; }
    }

    public class GenericShipmentParcel
    {
        public double Weight { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class GenericShipmentAddress
    {
        public string? Name { get; set; }
        public string? Street { get; set; }
        public string? PostalCode { get; set; }
        public string? City { get; set; }
        /// <summary>
        /// CountryCode is the only address member not marked nullable.
        /// </summary>
        public string CountryCode { get; set; }
        public string? Phone { get; set; }
        public string? Email { get; set; }
    }
}
