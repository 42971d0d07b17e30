/*
 * Defines the carrier-neutral result that every service point lookup fills, plus the classes
 * Json.NET maps a Postnord service point reply onto. CarrierServicePointLocations carries a
 * request summary, the raw reply and the list of mapped locations. CarrierServicePointLocation
 * holds the six fields each carrier mapping copies. The Postnord classes follow the reply's
 * nesting, from servicePointInformationResponse to servicePoints to their addresses, and their
 * property names follow the JSON keys.
 */
#nullable disable
using System.Collections.Generic;

namespace shippinhTest.Models
{
    public class CarrierServicePointLocations
    {
        /// <summary>
        /// InDoc is the short request summary written by the lookups (the endpoint, sometimes with
        /// one pair, and the Postnord key masked); OutDoc is the unparsed reply body.
        /// </summary>
        public string InDoc { get; set; }
        public string OutDoc { get; set; }

        /// <summary>
        /// Initialised here so lookups can Add straight away; nothing in the lookups clears it, so
        /// repeated lookups on one object append to the same list.
        /// </summary>
        public List<CarrierServicePointLocation> servicePointLocations { get; set; } = new List<CarrierServicePointLocation>();
    }
    public class CarrierServicePointLocation
    {
        /// <summary>
        /// Every field is text, even where a carrier reports numbers; the GLS mapping converts its
        /// numeric shop number and zip code with ToString.
        /// </summary>
        public string ServicepointID { get; set; }
        public string ServicePointName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }



    public class PostnordServicePoints
    {
        public Servicepointinformationresponse servicePointInformationResponse { get; set; }
    }

    public class Servicepointinformationresponse
    {
        public Customersupport[] customerSupports { get; set; }
        /// <summary>
        /// The array each Postnord lookup iterates; it must be present in the reply for the mapping
        /// to run.
        /// </summary>
        public Servicepoint[] servicePoints { get; set; }
    }

    public class Customersupport
    {
        public string country { get; set; }
        public string customerSupportPhoneNo { get; set; }
    }

    public class Servicepoint
    {
        public string name { get; set; }
        public string servicePointId { get; set; }
        public string blomId { get; set; }
        public string validFrom { get; set; }
        public string validTo { get; set; }
        public string phoneNoToCashRegister { get; set; }
        /// <summary>
        /// Properties typed object accept any JSON value, which Json.NET keeps as its own token
        /// objects instead of a typed model.
        /// </summary>
        public object routingCode { get; set; }
        public object handlingOffice { get; set; }
        public object locationDetail { get; set; }
        /// <summary>
        /// Nullable, so a missing or null routeDistance in the reply still parses.
        /// </summary>
        public int? routeDistance { get; set; }
        public Pickup pickup { get; set; }
        public Visitingaddress visitingAddress { get; set; }
        public Deliveryaddress deliveryAddress { get; set; }
        public Notificationarea notificationArea { get; set; }
        public Coordinate[] coordinates { get; set; }
        public Openinghours openingHours { get; set; }
        /// <summary>
        /// Inside this namespace the name Type refers to the class below, not to System.Type.
        /// </summary>
        public Type type { get; set; }
    }

    public class Pickup
    {
        public object cashOnDelivery { get; set; }
        public object[] heavyGoodsProducts { get; set; }
        public Product[] products { get; set; }
    }

    public class Product
    {
        public string name { get; set; }
        public Timeslots timeSlots { get; set; }
    }

    public class Timeslots
    {
        public object[] availableForPickupEarlyCollect { get; set; }
        public Availableforpickupstandard[] availableForPickupStandard { get; set; }
    }

    public class Availableforpickupstandard
    {
        public object earliestTime { get; set; }
        public string day { get; set; }
    }

    public class Visitingaddress
    {
        public string countryCode { get; set; }
        public string city { get; set; }
        public string streetName { get; set; }
        public string streetNumber { get; set; }
        public string postalCode { get; set; }
        public object additionalDescription { get; set; }
    }

    /// <summary>
    /// The address the mappings read for country, postal code, city and the street name and number
    /// they join into Address.
    /// </summary>
    public class Deliveryaddress
    {
        public string countryCode { get; set; }
        public string city { get; set; }
        public string streetName { get; set; }
        public string streetNumber { get; set; }
        public string postalCode { get; set; }
        public object additionalDescription { get; set; }
    }

    public class Notificationarea
    {
        public string[] postalCodes { get; set; }
    }

    public class Openinghours
    {
        public Postalservice[] postalServices { get; set; }
        public object[] specialDates { get; set; }
    }

    public class Postalservice
    {
        public string closeDay { get; set; }
        public string closeTime { get; set; }
        public string openDay { get; set; }
        public string openTime { get; set; }
    }

    public class Type
    {
        public int groupTypeId { get; set; }
        public string groupTypeName { get; set; }
        public int typeId { get; set; }
        public string typeName { get; set; }
        public object boxType { get; set; }
    }

    public class Coordinate
    {
        public string countryCode { get; set; }
        /// <summary>
        /// Coordinates are parsed as float.
        /// </summary>
        public float northing { get; set; }
        public float easting { get; set; }
        public string srId { get; set; }
    }
}
