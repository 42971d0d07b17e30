namespace ValsaTor.Consignment.Models.ConsignorAPI.Enums
{
    /// <summary>
    /// The kind of a handling event on a ConsignorAPI shipment. The code names no member; a value
    /// read from the API is kept as its number.
    /// </summary>
    public enum ConsignorAPIConsignorEventKind : int
    {
    }
}
