namespace ValsaTor.Consignment.Models.ConsignorAPI.Enums
{
    /// <summary>
    /// Enum definition for ConsignorAPI shipment connection kinds, which specify the type of connection between a shipment and its child shipments, such as a child shipment being a comeback shipment, a group member, a bulksplit sub-shipment, or a lead member shipment. 
    /// These connection kinds help in organizing and managing the relationships between shipments, ensuring that related shipments are properly tracked and processed together.
    /// </summary>
    public enum ConsignorAPIShipmentConnectionKind : int
    {
        /// <summary>
        /// The value describes the child shipment's role relative to its parent, and 0 means the
        /// role is not set. The integers are explicit, so they must stay stable.
        /// </summary>
        eSckUnknown = 0,
        eSckChildIsComeback = 1,
        eSckChildIsGroupMember = 2,
        eSckChildIsBulksplitSub = 3,
        eSckChildIsLeadMember = 4,
    }
}
