/*
 * Plain data holder pairing an order number with one box's identifiers.
 */
namespace ValsaTor.Lasernet.Models.Consignment;

public class LasernetConsignmentAssemblyDocument
{
    public string Ordernumber { get; set; }

    public string BoxId { get; set; }

    public string BoxNumber { get; set; }
}
