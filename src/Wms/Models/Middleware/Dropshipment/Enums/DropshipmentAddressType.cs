using System;

namespace ValsaTor.Wms.Models.Middleware.Dropshipment.Enums
{
    /// <summary>
    /// Enum definition for the different types of addresses that can be used in the dropshipment process. 
    /// This enum helps in specifying whether the address is the sender's address or the return address, allowing for appropriate handling and processing of shipments based on the address type.
    /// </summary>
    public enum DropshipmentAddressType
    {
        /// <summary>
        /// Starts at 1, leaving 0 undefined, so an unset address type does not read as Sender.
        /// </summary>
        Sender = 1,
        Return = 2
    }
}
