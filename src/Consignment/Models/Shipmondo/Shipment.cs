/*
 * Request body for creating a Shipmondo shipment, serialised with Newtonsoft.Json. Most property
 * names are already the snake_case JSON keys, and only LabelOverlay is renamed through
 * JsonProperty. Required and ShipmondoFieldValidation attributes mark the fields to check before
 * sending, and id, customer_number and pkg_no are dropped from the JSON when they hold their
 * default or null. Parties, parcels, printing and customs each sit in their own nested object.
 */
using ValsaTor.Consignment.Models.Attributes;
using ValsaTor.Consignment.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class Shipment
    {
        /// <summary>
        /// Both flags are set to false explicitly, which matches the bool default, so a new
        /// shipment starts without its own agreement and without status-code replacement.
        /// </summary>
        public Shipment()
        {
            this.own_agreement = false;
            this.replace_http_status_code = false;
        }

        /// <summary>
        /// DefaultValueHandling.Ignore leaves out id when it is 0, so a new shipment is sent
        /// without an id key.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int id { get; set; }

        public bool test_mode { get; set; }

        [Required]
        public bool own_agreement { get; set; }

        /// <summary>
        /// customer_number and pkg_no are left out when null, while other null strings such as
        /// label_format are still written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string customer_number { get; set; }

        public string label_format { get; set; }

        /// <summary>
        /// This field carries both the standard Required marker and the custom validation, and the
        /// custom attribute gets the JSON key, a message, the value kind and true as its last
        /// argument.
        /// </summary>
        [Required]
        [ShipmondoFieldValidation("product_code", "Product Code is missing", ShipmondoFieldValidationAttributeValueType.String, true)]
        public string product_code { get; set; }

        [Required]
        public string service_codes { get; set; }

        /// <summary>
        /// price is nullable and has no ignore setting, so an unset price is sent as JSON null.
        /// </summary>
        public decimal? price { get; set; }

        [ShipmondoFieldValidation("reference", "Reference is missing", ShipmondoFieldValidationAttributeValueType.String, true)]
        public string reference { get; set; }
        public string additional_reference { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string pkg_no { get; set; }

        public bool automatic_select_service_point { get; set; }
        public string contents { get; set; }
        public string term_of_trade { get; set; }
        public string origin_shipment_id { get; set; }

        [Required]
        [ShipmondoFieldValidation("sender", "Sender is missing", ShipmondoFieldValidationAttributeValueType.Object, true)]
        public ShipmentSender sender { get; set; }

        [Required]
        [ShipmondoFieldValidation("receiver", "Receiver is missing", ShipmondoFieldValidationAttributeValueType.Object, true)]
        public ShipmentReceiver receiver { get; set; }
        public ShipmentPickup pick_up { get; set; }
        public ShipmentBillTo bill_to { get; set; }
        public ShipmentServicePoint service_point { get; set; }
        public ShipmentReturnTo return_to { get; set; }

        /// <summary>
        /// JsonProperty maps the Pascal-case property to the label_overlay key, unlike the other
        /// properties, which keep their own names.
        /// </summary>
        [JsonProperty(PropertyName = "label_overlay")]
        public ShipmentLabelOverlay LabelOverlay { get; set; }

        [Required]
        [ShipmondoFieldValidation("parcels", "Parcels is missing", ShipmondoFieldValidationAttributeValueType.Object, true)]
        public List<ShipmentParcel> parcels { get; set; }
        public bool print { get; set; }
        public ShipmentPrintAt print_at { get; set; }
        public ShipmentSendLabel send_label { get; set; }

        /// <summary>
        /// pallet_exchange and customs use the custom validation with false as the last argument,
        /// and neither is marked Required.
        /// </summary>
        [ShipmondoFieldValidation("pallets_exchange", "Pallets Exchange is missing", ShipmondoFieldValidationAttributeValueType.Object, false)]
        public ShipmentPalletExchange pallet_exchange { get; set; }

        [ShipmondoFieldValidation("customs", "Customs is missing", ShipmondoFieldValidationAttributeValueType.Object, false)]
        public ShipmentCustoms customs { get; set; }

        public bool replace_http_status_code { get; set; }
    }

    /// <summary>
    /// Optional text printed around the barcode on the label, serialised under lower-case keys.
    /// </summary>
    public class ShipmentLabelOverlay
    {
        /// <summary>
        /// På stregkoden i bunden kan der tilføjes supplerende oplysninger. Dette kunne f.eks. være lokalitet.
        /// </summary>
        [JsonProperty(PropertyName = "barcode")]
        public string Barcode { get; set; }

        /// <summary>
        ///  Denne text (højre for stregkoden) vil blive vist på smslabels nederste linje. Der er plads til ca. 20 tegn.
        ///  ** max 20 tegn
        /// </summary>
        [JsonProperty(PropertyName = "left_text")]
        public string LeftText { get; set; }

        /// <summary>
        /// Denne text (venstre for stregkoden) vil blive vist på smslabels nederste linje. Der er plads til ca. 20 tegn.
        /// ** max 20 tegn
        /// </summary>
        [JsonProperty(PropertyName = "right_text")]
        public string RightText { get; set; }
    }
}
