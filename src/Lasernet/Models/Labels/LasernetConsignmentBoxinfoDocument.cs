/*
 * String-only record of receiver, order number, box id and box number, with no validation.
 */
namespace ValsaTor.Lasernet.Models.Labels
{
    public class LasernetConsignmentBoxInfoDocument
    {
        public string Receiver { get; set; }
        public string Ordernumber { get; set; }
        public string BoxId { get; set; }
        public string BoxNumber { get; set; }
    }
}
