namespace ValsaTor.BC.Models.Requests.Order
{
    /// <summary>
    /// A sales order as it is posted to the ERP's standard salesOrders API. No mapper fills it
    /// yet (SubShopOrderMapper returns null).
    /// </summary>
    public class BcOrder
    {
    }
}
