namespace ValsaTor.Helpers
{
    /// <summary>
    /// Enum definition for the different company codes that represent the various entities or divisions within a corporate structure. 
    /// This enum helps in identifying the specific company associated with a transaction, operation, or data record, allowing for proper segregation and management of financial and operational data across different business units.
    /// </summary>
    public enum CompanyCode
    {        
        /// <summary>
        /// SelbeVel is 0 and the default for an unset field. Values are implicit, so inserting a
        /// company shifts every later code.
        /// </summary>
        SelbeVel,
        PritelinNO,
        PritelinUK,
        PritelinExport,
        PritelinDK
        
    }
}
