/*
 * Carries everything needed for one RabbitMQ publish: exchange and its type, routing key,
 * mandatory flag, properties and body bytes.
 */
using RabbitMQ.Client;

namespace ValsaTor.Eventing;

public sealed record RabbitMqPublishEnvelope(
    string Exchange,
    string ExchangeType,
    string RoutingKey,
    bool Mandatory,
    BasicProperties BasicProperties,
    byte[] Body);
