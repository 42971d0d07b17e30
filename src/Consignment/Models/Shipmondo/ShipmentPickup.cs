/*
 * A pickup address with contact details, instructions, a date, and from and to times, all held as
 * strings. name, address1, country_code, zipcode and city carry [Required]. The date and times are
 * unchecked text.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentPickup
    {
        public ShipmentPickup() {}
        
        [Required]
        public string name { get; set; }
        public string attention { get; set; }
        [Required]
        public string address1 { get; set; }
        public string address2 { get; set; }
        [Required]
        public string country_code { get; set; }
        [Required]
        public string zipcode { get; set; }
        [Required]
        public string city { get; set; }
        public string telephone { get; set; }
        public string instructions { get; set; }
        public string date { get; set; }
        public string from_time { get; set; }
        public string to_time { get; set; }
    }
}
