namespace ValsaTor.BC.Models.Responses
{
    /// <summary>
    /// A sales quote of the ERP's standard salesQuotes API.
    /// </summary>
    public class BCSalesQuote
    {
        public string id { get; set; }
        public string number { get; set; }
    }
}
