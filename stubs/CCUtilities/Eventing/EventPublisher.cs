// Stand-in for CCUtilities.Eventing.EventPublisher (company helper library): publishes a telegram's
// data as JSON to the topic exchange of its outbound route on the RabbitMQ connection it is given,
// declaring the exchange first and waiting for the broker's confirmation.
using CCUtilities.Models.Eventing;
using Newtonsoft.Json;
using RabbitMQ.Client;
using System.Text;

namespace CCUtilities.Eventing
{
    public class EventPublisher
    {
        private readonly IConnection connection;
        private IChannel channel;

        public EventPublisher(IConnection connection)
        {
            this.connection = connection;
        }

        public async Task PublishAsync<TTelegram, TData>(TTelegram telegram) where TTelegram : TopicTelegramEvent<TData>
        {
            channel ??= await connection.CreateChannelAsync(new CreateChannelOptions(publisherConfirmationsEnabled: true, publisherConfirmationTrackingEnabled: true));

            TopicRoute route = telegram.OutboundRoute;
            await channel.ExchangeDeclareAsync(route.Exchange, ExchangeType.Topic, durable: route.Durable);

            var properties = new BasicProperties
            {
                ContentType = telegram.ContentType,
                DeliveryMode = route.Durable ? DeliveryModes.Persistent : DeliveryModes.Transient,
            };
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(telegram.Data));
            await channel.BasicPublishAsync(route.Exchange, route.RoutingKey, false, properties, body);
        }
    }
}
