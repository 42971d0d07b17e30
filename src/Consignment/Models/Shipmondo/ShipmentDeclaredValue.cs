/*
 * A declared value for a shipment: a decimal amount plus its currency code.
 */
namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentDeclaredValue
    {
        public ShipmentDeclaredValue() { }
        public decimal amount { get; set; }
        public string currency_code { get; set; }
    }
}
