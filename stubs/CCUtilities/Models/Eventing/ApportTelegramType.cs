// Stand-in for CCUtilities.Models.Eventing.Apport.ApportTelegramType (company models library): the
// inbound Apport telegram types that FromApportHandler handles, numbered as the telegrams are.
namespace CCUtilities.Models.Eventing.Apport
{
    public enum ApportTelegramType
    {
        GoodReceptionInformation = 3,
        SalesOrderInformation = 4,
        LoosGainPosting = 5,
    }
}
