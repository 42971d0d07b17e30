/*
 * The sending party's address and contact data. name, address1, zipcode, city and country_code
 * carry [Required], so DataAnnotations validation rejects them when null or empty. attention,
 * address2, vat_id, email, mobile and telephone are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentSender
    {
        public ShipmentSender() {}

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
        [Required]
        public string country_code { get; set; }
        public string vat_id { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string telephone { get; set; }
    }
}
