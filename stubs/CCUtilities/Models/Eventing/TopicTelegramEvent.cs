// Stand-in for CCUtilities.Models.Eventing.TopicTelegramEvent<T> (company helper library): an event
// to publish, with the topic route it goes out on, the content type of its body and its data.
namespace CCUtilities.Models.Eventing
{
    public class TopicTelegramEvent<T>
    {
        public TopicRoute OutboundRoute { get; set; }

        public string ContentType { get; set; }

        public T Data { get; set; }
    }
}
