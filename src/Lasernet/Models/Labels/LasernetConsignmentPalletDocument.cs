/*
 * Order and box record with receiver and customer reference; all five string properties default to
 * null and nothing validates them.
 */
namespace ValsaTor.Lasernet.Models.Labels
{
    public class LasernetConsignmentPalletDocument
    {
        public string Receiver { get; set; }
        public string Ordernumber { get; set; }
        public string BoxId { get; set; }
        public string BoxNumber { get; set; }
        public string CustomerReference { get; set; }
    }
}
