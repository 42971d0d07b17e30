/*
 * Pallet counts in three nullable fields, so a count that is never set stays null rather than 0.
 */
namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentPalletExchange
    {
        public ShipmentPalletExchange() { }

        public int? pallets1 { get; set; }
        public int? pallets2 { get; set; }
        public int? pallets4 { get; set; }
    }
}
