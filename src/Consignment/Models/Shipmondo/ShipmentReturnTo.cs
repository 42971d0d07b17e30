/*
 * A return address with a name, attention, two address lines, zipcode, city, country code and
 * telephone. name, address1, zipcode, city and country_code carry [Required]; the rest may be
 * null.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentReturnTo
    {
        public ShipmentReturnTo() {}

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
        public string telephone { get; set; }
    }
}
