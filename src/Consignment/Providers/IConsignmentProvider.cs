using ValsaTor.BC.Models.Requests;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Consignment.Models;
using ValsaTor.Wms.FromApport.T48;
using System.Threading.Tasks;

namespace ValsaTor.Consignment.Providers
{
    /// <summary>
    /// Interface definition for a consignment provider, which is responsible for processing consignments based on the provided data. The main method in
    /// this interface is <see cref="ProcessConsignment(CsvData, BoxNumberShippedHeader, BCWarehouseShipment, ConsignmentProviderData)"/>, which takes the necessary information
    /// to process a consignment and returns a task that can be awaited until the consignment processing is complete. This interface allows for different
    /// implementations of consignment providers to be used interchangeably, promoting flexibility and adaptability in how consignments are managed and processed.
    /// </summary>
    public interface IConsignmentProvider
    {
        /// <summary>
        /// Takes the parsed CSV data, the shipped box header, the ERP warehouse shipment and the
        /// provider settings together. It returns no result, so outcomes must be reported through
        /// those objects or by exceptions.
        /// </summary>
        Task ProcessConsignment(CsvData csvData, BoxNumberShippedHeader boxNumberShippedHeader, BCWarehouseShipment warehouseShipment, ConsignmentProviderData consignmentProviderData);
    }
}
