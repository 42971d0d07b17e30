/*
 * Holds an insurance type and a decimal amount, plus dot_type and dot_time as plain strings.
 */
namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentDfm
    {
        public ShipmentDfm() { }
        public string insurance_type { get; set; }
        public decimal insurance_amount { get; set; }
        public string dot_type { get; set; }
        public string dot_time { get; set; }
    }
}
