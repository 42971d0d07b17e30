namespace ValsaTor.POS.Models
{
    /// <summary>
    /// The ERP's answer to a posted POS sales transaction.
    /// </summary>
    public class BcOrderResponseDdD
    {
        public string id { get; set; }
    }
}
