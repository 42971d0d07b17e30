/*
 * Plain data holder for one campaign rule, tied to its campaign by CampaignId; every string
 * property defaults to a non-null value and the timestamps default to local time at construction.
 */
using System;
using static System.Collections.Specialized.BitVector32;

namespace ValsaTor.Wms
{
    internal class BoxMarketingCampaignRule
    {
        public int Id { get; set; }
        public int CampaignId { get; set; }
        public string RuleName { get; set; } = string.Empty;
        public string SelectionType { get; set; } = string.Empty; 
        public string SelectionSegment { get; set; } = string.Empty;
        public string Selection { get; set; } = string.Empty;
        public bool Active { get; set; } = true;
        public bool MinimumOneAutostoreItem { get; set; } = false;
        public bool OnlyAddItemIfInStock { get; set; } = false;
        public string Itemnumber { get; set; } = string.Empty;
        /// <summary>
        /// Quantity is a double defaulting to 1, so fractional quantities can be stored.
        /// </summary>
        public double Quantity { get; set; } = 1;
        public bool OneItemPerCustomernumber { get; set; } = false;
        public int OneItemPerCustomernumberResetDays { get; set; } = 0;
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public DateTime ModifiedAt { get; set; } = DateTime.Now;
        public string ModifiedBy { get; set; } = string.Empty;
        public string Itemtext { get; set; } = string.Empty;
        public bool LockToClientState { get; set; } = false;
        public string ClientState { get; set; } = string.Empty;
        /// <summary>
        /// Only this flag and Active default to true; every other bool starts false.
        /// </summary>
        public bool RemoveItemFromTracktrace { get; set; } = true;
        /// <summary>
        /// LanguageCode defaults to the literal "All" rather than an empty string.
        /// </summary>
        public string LanguageCode { get; set; } = "All";
        public int ItemBuffer { get; set; } = 0;

    }
}
