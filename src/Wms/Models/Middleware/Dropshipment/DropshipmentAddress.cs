/*
 * Holds one drop-shipment address as a plain value object. There is no parameterless constructor,
 * so every instance is built through the one constructor with all ten values supplied.
 */
using ValsaTor.Wms.Models.Middleware.Dropshipment.Enums;

namespace ValsaTor.Wms.Models.Middleware.Dropshipment
{
    /// <summary>
    /// One sender or return address of a drop-shipment customer, as a row of the
    /// DropshipCustomerAddress table.
    /// </summary>
    public class DropshipmentAddress
    {
        /// <summary>
        /// Parameters are assigned one to one and nothing is validated, so null strings and an
        /// inactive address pass through unchanged.
        /// </summary>
        public DropshipmentAddress(int id, int dropshipmentCustomerId, DropshipmentAddressType addressType, string name, string address1, string address2, string zipcode, string city, string country, bool active)
        {
            Id = id;
            DropshipmentCustomerId = dropshipmentCustomerId;
            AddressType = addressType;
            Name = name;
            Address1 = address1;
            Address2 = address2;
            Zipcode = zipcode;
            City = city;
            Country = country;
            Active = active;
        }

        public int Id { get; set; }
        public int DropshipmentCustomerId { get; set; }
        public DropshipmentAddressType AddressType { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Zipcode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// Active is kept alongside the address; this class does not filter on it.
        /// </summary>
        public bool Active { get; set; }
    }
}
