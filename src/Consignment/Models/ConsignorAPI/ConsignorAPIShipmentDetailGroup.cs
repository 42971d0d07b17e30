/*
 * Groups details under one group kind, either per row through Rows or directly on the group
 * through Details; either list may be null.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;
using System.Collections.Generic;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentDetailGroup
    {
        public ConsignorAPIDetailGroupKind GroupID { get; set; }

        public List<ConsignorAPIShipmentDetailGroupRow> Rows { get; set; }

        public List<ConsignorAPIShipmentDetail> Details { get; set; }
    }
}
