/*
 * Describes one entry of the StaticVariables client state table; its ShortName becomes an archive
 * subfolder in catalogue delivery.
 */
namespace ValsaTor.Common.Models;

public class BCClientstate
{
    public string Clientstate { get; set; } = null!;
    public string ShortName { get; set; } = null!;
    public string CompanyName { get; set; } = null!;
    public bool IsProduction { get; set; }

    public bool HasPriCat { get; set; } = false;
    public string IcCustomerNumber { get; set; } = null!;

    public string CountryCode { get; set; } = null!;

    public int EntityNumber { get; set; } = 0;
}
