/*
 * Holds one amount of a shipment as a kind, a currency code and a whole-number Value, each named
 * by its property name alone.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentAmount
    {
        public ConsignorAPIShipmentAmountKind Kind { get; set; }
        public string CurrencyCode { get; set; }
        public int Value { get; set; }
    };
}
