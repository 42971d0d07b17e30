// Stand-in for CCUtilities.Models.Eventing.TopicRoute and RouteDirection (company helper library):
// the topic exchange and routing key an event travels on.
namespace CCUtilities.Models.Eventing
{
    public class TopicRoute
    {
        public string Exchange { get; set; }

        public string RoutingKey { get; set; }

        public RouteDirection Direction { get; set; }

        public bool Durable { get; set; }
    }

    public enum RouteDirection
    {
        Outbound
    }
}
