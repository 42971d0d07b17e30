using System;

namespace ValsaTor.Models
{
    /// <summary>
    /// Holds one parcel's shipping data together with the recipient's address and contact details.
    /// </summary>
    public class ShippingInfo
    {
        public string? SourceTable { get; set; }
        /// <summary>
        /// Together with SourceTable, this identifies the row the data was read from.
        /// </summary>
        public int SourceRowID { get; set; }
        public string? OrderNumber { get; set; }
        public string? YourRef { get; set; } // Your Ref. is the Webshop initials (if not there already) and the webshop order number

        public string? ParcelNumber { get; set; }
        public string? Carrier { get; set; }

        /// <summary>
        /// This is the path of the file the data belongs to. No format is enforced here.
        /// </summary>
        public string? FilenameAndPath { get; set; }
        public string? Name1 { get; set; } // Shipto Name1
        public string? Name2 { get; set; } // Shipto Name2
        public string? Name3 { get; set; } // Shipto Name3
        public string? Street { get; set; } // Shipto Street
        public string? PostalCode { get; set; } // Shipto Postalcode
        public string? City { get; set; } // Shipto City
        public string? EmailAddress { get; set; } //Shipto email address
        public string? ContactPerson { get; set; } //Shipto contact person
        public string? MobileNo { get; set; } //Shipto mobile number. Must be valid danish mobile number (without spaces, must start with “3536” and be followed by 8 more digits).

        /// <summary>
        /// This is a 64-bit id, matching the long order ids used by the handler.
        /// </summary>
        public Int64 ParcelId { get; set; } // Parcelid is the internal identify link connecting the collectionshopping system to the picking and shipping system

        public Int64 ParcelsTotal { get; set; } // Number of total parcels the order is distributed accross, 0 only applies if 1 ParcelId exist for the OrderId

    }
}
