/*
 * Three unvalidated strings: a host name, a printer name and a label format.
 */
namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentPrintAt
    {
        public ShipmentPrintAt() { }
        
        public string host_name { get; set; }
        public string printer_name { get; set; }
        public string label_format { get; set; }
    }
}
