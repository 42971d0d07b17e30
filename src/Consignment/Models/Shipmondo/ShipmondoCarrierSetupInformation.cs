/*
 * Maps a carrier setup document for Json.NET: a carrier code and name with an array of products.
 * Each product lists country combinations. Each combination holds agreement flags, customer
 * numbers, field lists for the shipment, its parcels and dangerous goods, package types,
 * incoterms, and available and required services. Every property has a JsonProperty name, so the
 * C# names can change without altering the JSON keys.
 */
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmondoCarrierSetupInformation
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "products")]
        public ShipmondoCarrierSetupProduct[] Products { get; set; }

        /// <summary>
        /// A product nested inside the carrier. ServicePointProduct is a plain bool, so a missing
        /// key reads as false.
        /// </summary>
        public class ShipmondoCarrierSetupProduct
        {
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }
            [JsonProperty(PropertyName = "code")]
            public string Code { get; set; }
            [JsonProperty(PropertyName = "service_point_product")]
            public bool ServicePointProduct { get; set; }
            /// <summary>
            /// This key is written with a capital C, unlike the other snake_case keys. Json.NET
            /// writes it exactly as given, and when reading it also accepts a key that differs only
            /// in case.
            /// </summary>
            [JsonProperty(PropertyName = "Country_Combinations")]
            public ShipmondoCarrierSetupCountryCombination[] CountryCombinations { get; set; }
        }

        /// <summary>
        /// One sender and receiver country pair for a product. The bool flags default to false when
        /// their keys are absent, and the string arrays stay null rather than empty.
        /// </summary>
        public class ShipmondoCarrierSetupCountryCombination
        {
            [JsonProperty(PropertyName = "sender_country_code")]
            public string SenderCountryCode { get; set; }
            [JsonProperty(PropertyName = "receiver_country_code")]
            public string ReceiverCountryCode { get; set; }
            [JsonProperty(PropertyName = "shipmondo_agreement_available")]
            public bool ShipmondoAgreementAvailable { get; set; }
            [JsonProperty(PropertyName = "own_agreement_available")]
            public bool OwnAgreementAvailable { get; set; }
            [JsonProperty(PropertyName = "available_customer_numbers")]
            public string[] AvailableCustomerNumbers { get; set; }
            [JsonProperty(PropertyName = "customs_declaration_required")]
            public bool CustomsDeclarationRequired { get; set; }
            /// <summary>
            /// RequiredFields, OptionalFields and their parcel and dangerous-goods counterparts are
            /// plain string arrays with one field name per entry.
            /// </summary>
            [JsonProperty(PropertyName = "required_fields")]
            public string[] RequiredFields { get; set; }
            [JsonProperty(PropertyName = "optional_fields")]
            public string[] OptionalFields { get; set; }
            [JsonProperty(PropertyName = "required_parcel_fields")]
            public string[] RequiredParcelFields { get; set; }
            [JsonProperty(PropertyName = "optional_parcel_fields")]
            public string[] OptionalParcelFields { get; set; }
            [JsonProperty(PropertyName = "optional_dg_fields")]
            public string[] OptionalDgFields { get; set; }
            [JsonProperty(PropertyName = "package_types")]
            public ShipmondoCarrierSetupPackageTypes[] PackageTypes { get; set; }
            [JsonProperty(PropertyName = "allowed_incoterms")]
            public string[] AllowedIncoterms { get; set; }
            [JsonProperty(PropertyName = "available_services")]
            public ShipmondoCarrierSetupAvailableServices[] AvailableServices { get; set; }
            [JsonProperty(PropertyName = "required_services")]
            public ShipmondoCarrierSetupRequiredServices[] RequiredServices { get; set; }
        }

        /// <summary>
        /// A package type given as a code and description pair.
        /// </summary>
        public class ShipmondoCarrierSetupPackageTypes
        {
            [JsonProperty(PropertyName = "code")]
            public string Code { get; set; }
            [JsonProperty(PropertyName = "description")]
            public string Description { get; set; }
        }

        /// <summary>
        /// A service offered for this combination. Each service lists its own required and optional
        /// field names and says whether an own agreement is needed.
        /// </summary>
        public class ShipmondoCarrierSetupAvailableServices
        {
            [JsonProperty(PropertyName = "code")]
            public string Code { get; set; }
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }
            [JsonProperty(PropertyName = "required_fields")]
            public string[] RequiredFields { get; set; }
            [JsonProperty(PropertyName = "optional_fields")]
            public string[] OptionalFields { get; set; }
            [JsonProperty(PropertyName = "own_agreement_required")]
            public bool OwnAgreementRequired { get; set; }
        }

        public class ShipmondoCarrierSetupRequiredServices
        {
            [JsonProperty(PropertyName = "code")]
            public string Code { get; set; }
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }
            [JsonProperty(PropertyName = "required_fields")]
            public string[] RequiredFields { get; set; }
            /// <summary>
            /// OptionalFields is object[], unlike the string[] in the available-services class.
            /// Json.NET fills it with whatever element types the JSON holds, so callers must check
            /// each element before use.
            /// </summary>
            [JsonProperty(PropertyName = "optional_fields")]
            public object[] OptionalFields { get; set; }
            [JsonProperty(PropertyName = "own_agreement_required")]
            public bool OwnAgreementRequired { get; set; }
            /// <summary>
            /// Note is nullable and stays null when the key is absent.
            /// </summary>
            [JsonProperty(PropertyName = "note")]
            public string? Note { get; set; }
        }
    }
}
