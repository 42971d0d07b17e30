namespace ValsaTor.Helpers
{
    /// <summary>
    /// Enum definition for the different types of messages that can be processed in the Business Central integration. 
    /// This enum helps in identifying the nature of the message being processed, which is crucial for correctly handling and routing messages based on their type. For example, a message could be an item update, a customer update, a sales order, or an unknown type that requires further investigation.
    /// </summary>
    public enum BcMessageType
    {
        /// <summary>
        /// Values are implicit. Unknown sits at 3, so later members such as PurchaseOrder depend on
        /// declaration order; append new types at the end.
        /// </summary>
        Item,
        Customer,
        SalesOrder,
        Unknown,
        PurchaseOrder,
        bcApportRequest,
        PostedSalesInvoice,
        Invoice

    }
}
