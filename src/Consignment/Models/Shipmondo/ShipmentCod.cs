/*
 * Cash-on-delivery data: a whole-number amount, its currency code and an account number.
 */
namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentCod
    {
        public ShipmentCod() { }
        public int amount { get; set; }
        public string currency_code { get; set; }
        public string account_number { get; set; }
    }
}
