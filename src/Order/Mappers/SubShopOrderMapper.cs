/*
 * Holds the inbound order passed to its constructor; DoMapping returns null for every config, so
 * this mapper yields no order object.
 */
using ValsaTor.Order.Models;
using ValsaTor.BC.Models.Requests;
using ValsaTor.BC.Models.Requests.Order;
using ValsaTor.Order.Models.Inboound;

namespace ValsaTor.Order.Mappers
{
    class SubShopOrderMapper
    {
        private SubShopOrder Order { get; set; }

        public SubShopOrderMapper(SubShopOrder order)
        {
            Order = order;

        }

        public BcOrder DoMapping(OrderBrokerConfig config)
        {
            return null;
        }
    }
}
