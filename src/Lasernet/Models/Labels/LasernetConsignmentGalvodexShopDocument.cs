/*
 * Settable string fields for a shop delivery, covering store, post code, recipient, order, phone
 * and box; the empty constructor acts like the default one, so every property starts null.
 */
namespace ValsaTor.Lasernet.Models.Labels
{
    public class LasernetConsignmentGalvodexShopDocument
    {
        public LasernetConsignmentGalvodexShopDocument() { }
        public string Store { get; set; }
        public string PostCode { get; set; }
        public string Attention {  get; set; }
        public string Ordernumber { get; set; }
        public string MobileNumber { get; set; }
        public string BoxNumber { get; set; }
    }
}
