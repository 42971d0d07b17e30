/*
 * Plain data holder for one campaign and its list of rules; every property has a default, so
 * strings and the rule list are never null on a new instance.
 */
using System;
using System.Collections.Generic;

namespace ValsaTor.Wms
{
    internal class BoxMarketingCampaign
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// Defaults of MinValue and MaxValue leave the date window unbounded.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.MinValue;
        public DateTime EndDate { get; set; } = DateTime.MaxValue;
        public bool Active { get; set; } = true;
        public DateTime CreatedDate { get; set; } = DateTime.Now;
        public DateTime ModifiedDate { get; set; } = DateTime.Now;
        public bool FulfillAllRules { get; set; } = false;
        public string ModifiedBy { get; set; } = string.Empty;
        public List<BoxMarketingCampaignRule> Rules { get; set; } = new List<BoxMarketingCampaignRule>();

    }
}
