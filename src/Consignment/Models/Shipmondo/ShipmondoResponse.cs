/*
 * Mirrors a carrier product description as plain snake_case properties with no serializer
 * attributes. It holds availability and agreement flags, country codes, transit time, field lists
 * and incoterms, plus a nested carrier, destination country, services and weight intervals.
 * Several members are typed object or object[], so their contents arrive in whatever form the
 * deserializer gives untyped values and must be inspected before use.
 */
namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmondoResponse
    {
        public string code { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public bool available { get; set; }
        public bool own_agreement_available { get; set; }
        public object[] available_customer_numbers { get; set; }
        public bool customs_declaration_required { get; set; }
        public bool service_point_available { get; set; }
        public bool service_point_required { get; set; }
        public string sender_country_code { get; set; }
        public string receiver_country_code { get; set; }
        public string expected_transit_time { get; set; }
        public object required_fields { get; set; }
        public object optional_fields { get; set; }
        /// <summary>
        /// required_parcel_fields is declared string, so it holds a single JSON string. The
        /// neighbouring field lists are object and accept any shape.
        /// </summary>
        public string required_parcel_fields { get; set; }
        public object optional_parcel_fields { get; set; }
        public string delivery_location_type { get; set; }
        public object[] allowed_incoterms { get; set; }
        public Carrier carrier { get; set; }
        public Destination_Country destination_country { get; set; }
        public Available_Services[] available_services { get; set; }
        public Required_Services[] required_services { get; set; }
        public Weight_Intervals[] weight_intervals { get; set; }
        public object[] ta_weight_intervals { get; set; }

        public class Carrier
        {
            public int id { get; set; }
            public string code { get; set; }
            public string name { get; set; }
        }

        /// <summary>
        /// Repeats customs_declaration_required at country level, next to the flag on the response
        /// itself.
        /// </summary>
        public class Destination_Country
        {
            public string code { get; set; }
            public string name { get; set; }
            public bool customs_declaration_required { get; set; }
        }

        /// <summary>
        /// Available_Services and Required_Services share code, id, name and the field members.
        /// Only the first has own_agreement_required, and only the second has a note.
        /// </summary>
        public class Available_Services
        {
            public string code { get; set; }
            public int id { get; set; }
            public string name { get; set; }
            public string required_fields { get; set; }
            public object optional_fields { get; set; }
            public bool own_agreement_required { get; set; }
        }

        public class Required_Services
        {
            public string code { get; set; }
            public int id { get; set; }
            public string name { get; set; }
            public string required_fields { get; set; }
            public object optional_fields { get; set; }
            public string note { get; set; }
        }

        /// <summary>
        /// A weight band with whole-number lower and upper bounds and a text description.
        /// </summary>
        public class Weight_Intervals
        {
            public int from_weight { get; set; }
            public int to_weight { get; set; }
            public string description { get; set; }
        }
    }
}
