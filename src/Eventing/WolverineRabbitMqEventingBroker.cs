/*
 * Publishes events to RabbitMQ as JSON with the type, correlation and Wolverine protocol headers
 * that Wolverine consumers read. CreatePublishEnvelope first turns each event into an envelope: it
 * serializes the payload, names it by its .NET type, and sets the AMQP properties and headers.
 * PublishAsync then either hands the envelope to an injected delegate, or declares the exchange on
 * a lazily opened, reused channel and publishes to it. The parameterless constructor takes its
 * connection from an environment connection string and falls back to SecretsConnector credentials.
 * DisposeAsync closes the channel and disposes the connection, including one handed in by a
 * caller.
 */
using RabbitMQ.Client;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using VaultConnector;

namespace ValsaTor.Eventing
{
    /// <summary>
    /// Publisher for the Wolverine/RabbitMQ transport.
    /// </summary>
    public sealed class WolverineRabbitMqEventingBroker : IAsyncDisposable
    {
        /// <summary>
        /// EventingBroker stamps this same value on its own telegrams.
        /// </summary>
        public const string ContentType = "application/json";
        public const string WolverineProtocolVersionHeader = "wolverine-protocol-version";
        /// <summary>
        /// The message type is written under both spellings, MessageType and message-type, so a
        /// consumer reading either header finds it.
        /// </summary>
        public const string MessageTypeHeader = "MessageType";
        public const string MessageTypeHeaderKebab = "message-type";
        /// <summary>
        /// This variable is checked first; the colon form is read only when this one is missing or
        /// whitespace.
        /// </summary>
        private const string AspireRabbitMqConnectionStringEnvironmentVariable = "ConnectionStrings__rmq-debug";
        private const string AspireRabbitMqConnectionStringAlternateEnvironmentVariable = "ConnectionStrings:rmq-debug";
        private readonly IConnection connection;
        /// <summary>
        /// When this is set, PublishAsync sends envelopes here and never touches a connection; only
        /// the delegate constructor sets it.
        /// </summary>
        private readonly Func<RabbitMqPublishEnvelope, CancellationToken, Task> publishEnvelopeOverride;
        /// <summary>
        /// Opened on the first real publish and reused after that; it stays null if nothing is
        /// published or the delegate is used.
        /// </summary>
        private IChannel channel;

        /// <summary>
        /// Initializes a publisher using the Aspire connection string or, if absent, Vault RabbitMQ credentials.
        /// </summary>
        public WolverineRabbitMqEventingBroker()
            : this(CreateConnection())
        {
        }

        /// <summary>
        /// Initializes a publisher with an existing RabbitMQ connection.
        /// </summary>
        public WolverineRabbitMqEventingBroker(IConnection connection)
        {
            // The broker takes ownership of this connection: DisposeAsync disposes it too.
            this.connection = connection;
        }

        /// <summary>
        /// Initializes a publisher with a predefined transport method and does not open a real RabbitMQ connection.
        /// </summary>
        public WolverineRabbitMqEventingBroker(Func<RabbitMqPublishEnvelope, CancellationToken, Task> publishEnvelopeOverride)
        {
            this.publishEnvelopeOverride = publishEnvelopeOverride;
        }

        /// <summary>
        /// Publishes the supplied event so Wolverine handlers can deserialize it by .NET payload type.
        /// </summary>
        public void Publish<T>(T eventData)
        {
            // Blocks the calling thread until publishing finishes; exceptions come out unwrapped
            // through GetResult.
            this.PublishAsync(eventData).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Asynchronously publishes the supplied event to a durable fanout exchange with an empty routing key.
        /// </summary>
        public async Task PublishAsync<T>(T eventData, CancellationToken cancellationToken = default)
        {
            // The envelope is built before the delegate check, so the delegate receives exactly
            // the bytes and headers that would otherwise be sent.
            RabbitMqPublishEnvelope envelope = CreatePublishEnvelope(eventData);
            if (this.publishEnvelopeOverride != null)
            {
                await this.publishEnvelopeOverride(envelope, cancellationToken);
                return;
            }
            // Reached when neither a connection nor a delegate is set, for example when null is
            // passed to either constructor.
            if (this.connection == null)
            {
                throw new InvalidOperationException("A RabbitMQ connection is required to publish events.");
            }

            this.channel ??= await this.connection.CreateChannelAsync(cancellationToken: cancellationToken);
            // Redeclaring on every publish is harmless as long as the existing exchange has the
            // same type and flags. RabbitMQ rejects a redeclare with different settings and closes
            // the channel.
            await this.channel.ExchangeDeclareAsync(
                exchange: envelope.Exchange,
                type: envelope.ExchangeType,
                durable: true,
                autoDelete: false,
                cancellationToken: cancellationToken);
            // When Mandatory is true, RabbitMQ returns an unroutable message to the publisher
            // instead of silently dropping it.
            await this.channel.BasicPublishAsync(
                exchange: envelope.Exchange,
                routingKey: envelope.RoutingKey,
                mandatory: envelope.Mandatory,
                basicProperties: envelope.BasicProperties,
                body: envelope.Body,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Gets the .NET payload type name used as the message type.
        /// </summary>
        public static string GetMessageTypeName<T>()
        {
            // FullName is null for generic type parameters, so Name is the fallback; a class Foo
            // in namespace A.B yields "A.B.Foo".
            return typeof(T).FullName ?? typeof(T).Name;
        }

        /// <summary>
        /// Creates an inspectable RabbitMQ publish envelope without opening a RabbitMQ connection.
        /// </summary>
        public static RabbitMqPublishEnvelope CreatePublishEnvelope<T>(T eventData)
        {
            // The name comes from the static type argument T, not from the runtime type of
            // eventData.
            string messageType = GetMessageTypeName<T>();
            string json = JsonSerializer.Serialize(eventData);
            byte[] body = Encoding.UTF8.GetBytes(json);
            // Computed once, so the CorrelationId property and the correlation-id and
            // conversation-id headers carry the same value.
            string correlationId = GetCorrelationId(eventData);
            // MessageId is a fresh GUID for each envelope, and Timestamp holds whole Unix seconds,
            // so sub-second time is dropped.
            BasicProperties properties = new BasicProperties
            {
                ContentType = ContentType,
                DeliveryMode = DeliveryModes.Persistent,
                MessageId = Guid.NewGuid().ToString(),
                Type = messageType,
                CorrelationId = correlationId,
                Timestamp = new AmqpTimestamp(DateTimeOffset.UtcNow.ToUnixTimeSeconds()),
                Headers = new Dictionary<string, object>
                {
                    [MessageTypeHeader] = messageType,
                    [MessageTypeHeaderKebab] = messageType,
                    ["content-type"] = ContentType,
                    ["correlation-id"] = correlationId,
                    ["conversation-id"] = correlationId,
                    [WolverineProtocolVersionHeader] = "1.0"
                }
            };
            // The exchange type is fanout and the routing key is empty, since a fanout exchange
            // ignores routing keys.
            return new RabbitMqPublishEnvelope(messageType, "fanout", string.Empty, true, properties, body);
        }

        /// <summary>
        /// Closes and disposes the active channel and connection.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // The channel is closed and disposed before the connection it belongs to is released.
            if (this.channel != null)
            {
                await this.channel.CloseAsync();
                await this.channel.DisposeAsync();
            }
            // Async disposal is used when the connection supports it; otherwise the synchronous
            // Dispose is called.
            if (this.connection is IAsyncDisposable asyncDisposableConnection)
            {
                await asyncDisposableConnection.DisposeAsync();
            }
            else if (this.connection is IDisposable disposableConnection)
            {
                disposableConnection.Dispose();
            }
        }

        private static IConnection CreateConnection()
        {
            // An environment connection string wins over the secrets store; the fallback happens
            // only when the value is missing or whitespace.
            string aspireConnectionString = GetAspireRabbitMqConnectionString();
            if (!string.IsNullOrWhiteSpace(aspireConnectionString))
            {
                Console.WriteLine("Using Aspire RabbitMQ connection string 'rmq-debug' for Wolverine event publishing.");
                return CreateConnectionFromConnectionString(aspireConnectionString);
            }

            Console.WriteLine("Using Vault RMQ connection for Wolverine event publishing.");
            return CreateConnectionFromVault();
        }

        private static IConnection CreateConnectionFromConnectionString(string connectionString)
        {
            ConnectionFactory connectionFactory = new ConnectionFactory
            {
                ClientProvidedName = Assembly.GetExecutingAssembly().GetName().Name + "-wolverine-events"
            };
            // A string counts as a URI only if it parses as absolute with an amqp or amqps scheme.
            // Anything else, such as Host=h;Port=5672, goes to the key=value parser.
            if (Uri.TryCreate(connectionString, UriKind.Absolute, out Uri uri) && IsAmqpUri(uri))
            {
                connectionFactory.Uri = uri;
                return connectionFactory.CreateConnectionAsync().GetAwaiter().GetResult();
            }

            // Keys match case-insensitively. HostName or Host, a user name and Password are
            // required; Port and VirtualHost are optional and otherwise stay at the factory
            // defaults.
            Dictionary<string, string> values = ParseRabbitMqConnectionString(connectionString);
            connectionFactory.HostName = GetRequiredConnectionStringValue(values, "HostName", "Host");
            connectionFactory.UserName = GetRequiredConnectionStringValue(values, "UserName", "Username", "User");
            connectionFactory.Password = GetRequiredConnectionStringValue(values, "Password");
            if (values.TryGetValue("Port", out string port))
            {
                // The invariant culture keeps parsing independent of the machine locale; a
                // non-numeric port throws FormatException.
                connectionFactory.Port = int.Parse(port, CultureInfo.InvariantCulture);
            }
            if (values.TryGetValue("VirtualHost", out string virtualHost))
            {
                connectionFactory.VirtualHost = virtualHost;
            }
            return connectionFactory.CreateConnectionAsync().GetAwaiter().GetResult();
        }

        private static string GetAspireRabbitMqConnectionString()
        {
            string connectionString = Environment.GetEnvironmentVariable(AspireRabbitMqConnectionStringEnvironmentVariable);
            if (!string.IsNullOrWhiteSpace(connectionString))
            {
                return connectionString;
            }
            // Returns null when neither variable is set, and CreateConnection treats that as
            // absent.
            return Environment.GetEnvironmentVariable(AspireRabbitMqConnectionStringAlternateEnvironmentVariable);
        }

        private static bool IsAmqpUri(Uri uri)
        {
            return string.Equals(uri.Scheme, "amqp", StringComparison.OrdinalIgnoreCase)
                || string.Equals(uri.Scheme, "amqps", StringComparison.OrdinalIgnoreCase);
        }

        private static Dictionary<string, string> ParseRabbitMqConnectionString(string connectionString)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Empty segments and surrounding spaces are dropped, so a trailing ; is accepted. The
            // first = splits key from value, so "Password=a=b" gives value a=b. A segment with no
            // =, or one that starts or ends with =, throws. A repeated key keeps its last value.
            foreach (string segment in connectionString.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var separatorIndex = segment.IndexOf('=');
                if (separatorIndex <= 0 || separatorIndex == segment.Length - 1)
                {
                    throw new InvalidOperationException("RabbitMQ connection string must be either an AMQP URI or key=value pairs.");
                }
                string key = segment.Substring(0, separatorIndex);
                string value = segment.Substring(separatorIndex + 1);
                values[key] = value;
            }
            return values;
        }

        private static string GetRequiredConnectionStringValue(Dictionary<string, string> values, params string[] keys)
        {
            // Aliases are tried in order, and the error names only the first one: 'HostName' when
            // neither HostName nor Host is present.
            foreach (string key in keys)
            {
                if (values.TryGetValue(key, out string value) && !string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
            }
            throw new InvalidOperationException($"RabbitMQ connection string is missing required value '{keys[0]}'.");
        }

        private static IConnection CreateConnectionFromVault()
        {
            // Uses the same secrets as EventingBroker, but the client name gets a
            // -wolverine-events suffix, so the two connections show different names.
            return new ConnectionFactory
            {
                HostName = SecretsConnector.GetSecretValue("RMQ-HQ-HostName"),
                UserName = SecretsConnector.GetSecretValue("RMQ-HQ-Username"),
                Password = SecretsConnector.GetSecretValue("RMQ-HQ-Password"),
                Port = int.Parse(SecretsConnector.GetSecretValue("RMQ-HQ-Port")),
                VirtualHost = SecretsConnector.GetSecretValue("RMQ-HQ-VirtualHost"),
                ClientProvidedName = Assembly.GetExecutingAssembly().GetName().Name + "-wolverine-events"
            }.CreateConnectionAsync().GetAwaiter().GetResult();
        }

        private static string GetCorrelationId<T>(T eventData)
        {
            // Looks for a public property named SyncRunId on T. If it is absent or null, a new
            // GUID is used, so events without it get an unrelated id on every publish.
            object syncRunIdValue = typeof(T).GetProperty("SyncRunId")?.GetValue(eventData);
            return syncRunIdValue?.ToString() ?? Guid.NewGuid().ToString();
        }
    }
}
