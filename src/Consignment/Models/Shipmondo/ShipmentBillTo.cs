/*
 * Describes the party billed for a shipment as an address record with contact, tax and
 * customer-number fields. name, address1, zipcode, city and country_code carry [Required], so
 * DataAnnotations validation rejects them when null or empty. Every other property is optional and
 * may stay null.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentBillTo
    {
        public ShipmentBillTo() {}

        [Required]
        public string name { get; set; }
        public string attention { get; set; }
        [Required]
        public string address1 { get; set; }
        public string address2 { get; set; }
        [Required]
        public string zipcode { get; set; }
        [Required]
        public string city { get; set; }
        public string vat_id { get; set; }
        [Required]
        public string country_code { get; set; }
        public string telephone { get; set; }
        public string mobile { get; set; }
        public string email { get; set; }
        public string customer_number { get; set; }
    }
}
