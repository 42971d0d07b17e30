using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using ValsaTor.Eventing;
using ValsaTor.Inventory;
using Xunit;

namespace ValsaTor.Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// INV-1 (inventory DoAvailabilitySync): each changed SKU is published once, trimmed and in a
        /// stable order, to the fanout exchange of the availability event, correlated by the run.
        /// </summary>
        [Fact]
        public void AvailabilityChanges_ArePublishedOncePerSkuWithTheRunAsCorrelation()
        {
            var sent = new List<RabbitMqPublishEnvelope>();
            Func<WolverineRabbitMqEventingBroker> factory = () => new WolverineRabbitMqEventingBroker((envelope, token) => { sent.Add(envelope); return Task.CompletedTask; });
            var broker = (InventoryBroker)typeof(InventoryBroker).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(Func<WolverineRabbitMqEventingBroker>) }).Invoke(new object[] { factory });
            Guid run = Guid.NewGuid();

            typeof(InventoryBroker).GetMethod("PublishAvailabilityChangedEvents", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(broker, new object[] { new[] { " b-2", "A-1", "a-1", "", "B-2" }, run, new DateTime(2026, 12, 1, 8, 0, 0, DateTimeKind.Utc) });

            Assert.Equal(new[] { "A-1", "b-2" }, sent.Select(e => (string)JObject.Parse(Encoding.UTF8.GetString(e.Body))["Sku"]));
            Assert.All(sent, e => Assert.Equal(("LorraBex.Events.BcItemAvailabilityChanged", "fanout", run.ToString()), (e.Exchange, e.ExchangeType, e.BasicProperties.CorrelationId)));
        }
    }
}
