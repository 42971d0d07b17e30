/*
 * Carries a customs declaration: trade terms, three invoice texts and a list of goods. Each good
 * has a quantity, an origin country, content, a commodity code, a decimal unit value and a
 * whole-number unit weight.
 */
using System.Collections.Generic;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentCustoms
    {
        /// <summary>
        /// Presets export_reason to "other" and term_of_trade to "DAP", so a declaration has both
        /// even if the caller sets neither. goods is left null until assigned.
        /// </summary>
        public ShipmentCustoms()
        {
            export_reason = "other";
            term_of_trade = "DAP";
        }

        public string export_reason { get; set; }
        public string term_of_trade { get; set; }
        public string currency_code { get; set; }
        public string billed_to_custom_invoice_text { get; set; }
        public string sender_custom_invoice_text { get; set; }
        public string receiver_custom_invoice_text { get; set; }
        public List<ShipmentCustomsGood> goods { get; set; }
    }

    public class ShipmentCustomsGood 
    {
        public ShipmentCustomsGood() { }
        public int quantity { get; set; }
        public string country_code { get; set; }
        public string content { get; set; }
        public string commodity_code { get; set; }
        public decimal unit_value { get; set; }
        public int unit_weight { get; set; }
    }
}
