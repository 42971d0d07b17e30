/*
 * String properties describing a pickup for one order and box; CalculatedPickupType is only stored
 * here, since nothing in the class computes it.
 */
namespace ValsaTor.Lasernet.Models.Labels
{
    public class LasernetConsignmentPickupDocument
    {
        public LasernetConsignmentPickupDocument()
        {
        }

        public string Ordernumber { get; set; }
        public string Attention { get; set; }
        public string MobileNumber { get; set; }
        public string BoxNumber { get; set; }
        public string CalculatedPickupType { get; set; }
    }
}
