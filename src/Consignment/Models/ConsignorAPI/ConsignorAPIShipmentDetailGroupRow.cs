/*
 * Holds the details of one row, whose LineNo is kept as a string rather than a number.
 */
using System.Collections.Generic;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentDetailGroupRow
    {
        public string LineNo { get; set; }

        public List<ConsignorAPIShipmentDetail> Details { get; set; }
    }
}
