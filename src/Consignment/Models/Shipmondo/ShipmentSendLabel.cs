/*
 * Three plain strings, none validated: a recipient name, an email address and a label format.
 */
namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentSendLabel
    {
        public ShipmentSendLabel() { }
        
        public string name { get; set; }
        public string email { get; set; }
        public string label_format { get; set; }
    }
}
