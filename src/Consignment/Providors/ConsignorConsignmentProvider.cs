/*
 * Implements the consignment provider interface without acting on any input. The constructor
 * discards its development flag, and processing ends at once without touching the CSV data, the
 * shipment or the provider data.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Consignment.Models;
using ValsaTor.Consignment.Providers;
using ValsaTor.Exceptions;
using ValsaTor.Wms.FromApport.T48;
using System;
using System.Threading.Tasks;

namespace ValsaTor.Consignment.Providors
{
    [Obsolete("This provider is not functional and should not be used.")]
    public class ConsignorConsignmentProvider : IConsignmentProvider
    {
        public ConsignorConsignmentProvider(bool isDevelopment)
        {
        }

        [Obsolete("This method is not implemented, does nothing and should not be used.")]
        public Task ProcessConsignment(CsvData csvData, BoxNumberShippedHeader boxNumberShippedHeader, BCWarehouseShipment warehouseShipment, ConsignmentProviderData consignmentProviderData)
        {
            // The task is already completed, so awaiting callers continue immediately.
            return Task.CompletedTask;
        }
    }
}
