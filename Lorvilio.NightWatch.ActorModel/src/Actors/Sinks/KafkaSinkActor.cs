/*
 * Publishes collector readings and alerts to a Kafka topic as JSON from an Akka actor. Each of the
 * three handlers filters by sink kind, topic name and message contents, then builds the producer
 * lazily and hands the data to a shared publish step. The publish step sends either one array
 * message or one message per item. ProduceAsync serializes with a schema-registry JSON serializer
 * when a registry URL is configured, and with System.Text.Json otherwise. The producer and its
 * configs are held in fields and released together when the actor stops.
 */
using Akka.Actor;
using Akka.Event;
using Confluent.Kafka;
using Confluent.SchemaRegistry;
using Confluent.SchemaRegistry.Serdes;
using NJsonSchema.Generation;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Text;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvilio.NightWatch.ActorModel.Commons;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Commons;
using Akka.DependencyInjection;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks
{
    public partial class KafkaSinkActor : ReceiveActor
    {
        /// <summary>
        /// Builds the Akka logger from the actor context, so it can only be created while the actor
        /// is being constructed.
        /// </summary>
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        private readonly KafkaSinkConfig _config;
        private readonly Guid _tenantId;
        private readonly Guid _instanceId;
        /// <summary>
        /// Also serves as the "already configured" marker that CreateProducer checks.
        /// DisposeProducer resets it to null.
        /// </summary>
        private ProducerConfig _producerConfig;
        /// <summary>
        /// A non-null value makes ProduceAsync take the schema-registry serialization path instead
        /// of plain JSON strings.
        /// </summary>
        private SchemaRegistryConfig _schemaRegistryConfig;
        private JsonSerializerConfig _jsonSerializerConfig;
        /// <summary>
        /// Built by CreateProducer. It stays null if building threw, and ProduceAsync then logs and
        /// skips sending.
        /// </summary>
        private IProducer<string, string> _producer;
        private const string OauthConfigRegexPattern = "^(\\s*(\\w+)\\s*=\\s*(\\w+))+\\s*$";
        private const string OauthConfigKeyValueRegexPattern = @"(\w+)\s*=\s*(\w+)";
        /// <summary>
        /// Key names read from the space-separated key=value OAuth config string when an unsecured
        /// token is built.
        /// </summary>
        private const string PrincipalClaimNameKey = "principalClaimName";
        private const string PrincipalKey = "principal";
        private const string ScopeKey = "scope";

        /// <summary>
        /// Only stores its arguments and registers async handlers. The Kafka connection is deferred
        /// until the first accepted message.
        /// </summary>
        public KafkaSinkActor(Guid tenantId, Guid instanceId, KafkaSinkConfig kafkaSinkConfig)
        {
            _config = kafkaSinkConfig;
            _tenantId = tenantId;
            _instanceId = instanceId;

            ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
            ReceiveAsync<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);
            ReceiveAsync<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);
        }

        /// <summary>
        /// Ignores the event unless this sink is an Integration sink with a topic name. The
        /// producer is created before the message itself is checked, so even a null event triggers
        /// the connection attempt.
        /// </summary>
        private async Task HandleDataReceivedFromCollectorEvent(CollectorDataReceivedEvent message)
        {
            if (_config.SinkKind != SinkKinds.Integration)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_config.TopicName))
            {
                _log.Debug($" Will not send collector data to Kafka. Topic name is null or empty. TenantId={_tenantId}");
                return;
            }

            CreateProducer();

            if (message == null || message.Payload == null)
            {
                _log.Debug($"Can not publish readings to Kafka. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }

            string messageKey = _config.EnableMessageKeys
                ? $"{message.Payload.TenantId}_{message.Payload.InstanceId}_{message.Payload.DeviceUid}"
                : null;

            // Converts the collector payload into a list of ReadingPayload items. An empty or null
            // result stops publishing.
            var messageValue = message.Payload.TransformReadingPayload();

            if (!messageValue.HasItems())
            {
                _log.Debug($"Can not publish readings to Kafka. NumericReadingResult transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            await PublishReadingPayload(messageKey, messageValue);
        }

        /// <summary>
        /// Either sends the whole list as one message or sends each reading separately. A failure
        /// is logged and never rethrown, so the actor keeps processing later messages.
        /// </summary>
        private async Task PublishReadingPayload(string messageKey, List<ReadingPayload> messageValue)
        {
            if (!messageValue.HasItems())
            {
                return;
            }

            if (_config.SendAsArray)
            {
                _log.Debug($"Sending readings as single message. Topic='{_config.TopicName}', TenantId={_tenantId}");
                try
                {
                    // The list is serialized as one JSON array under the shared device key.
                    await ProduceAsync(messageKey, _config.TopicName, messageValue);                    
                }
                catch(Exception exc)
                {
                    _log.Error(exc, $"Can not send collector data to the Kafka topic. Topic='{_config.TopicName}', TenantId={_tenantId}");
                }
            }
            else
            {
                _log.Debug($"Sending readings as seperate messages. Topic='{_config.TopicName}', TenantId={_tenantId}");
                // Each reading is sent in its own try, so one failed send does not stop the
                // readings after it.
                foreach (var payload in messageValue)
                {
                    try
                    {
                        // Appends the reading's ReadingDefUid to the device key, giving "T_I_D_R".
                        // With keys disabled the null key interpolates as empty, so the key
                        // becomes "_R".
                        string key = $"{messageKey}_{payload.ReadingDefUid}";
                        await ProduceAsync(key, _config.TopicName, payload);
                    }
                    catch (Exception exc)
                    {
                        _log.Error(exc, $"Can not send collector data to the Kafka topic. ReadingDefUid={payload.ReadingDefUid}, Topic='{_config.TopicName}', TenantId={_tenantId}");
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in order: Alert sink kind, topic name, producer creation, null message, empty
        /// alert list, then sink uid match. The first failing check logs at most a debug line and
        /// returns.
        /// </summary>
        private async Task HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
        {
            if (_config.SinkKind != SinkKinds.Alert)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_config.TopicName))
            {
                _log.Debug($" Will not send reading alert to Kafka. Topic name is null or empty. TenantId={_tenantId}");
                return;
            }

            CreateProducer();

            if (message == null)
            {
                _log.Debug($"{GetType().Name} - Null reading alert message received. TenantId={_tenantId}");
                return;
            }

            if (!message.Alerts.HasItems())
            {
                _log.Debug($"{GetType().Name} - Message does not contain any reading alerts. TenantId={_tenantId}");
                return;
            }

            // If SinkUid does not parse, the out value is Guid.Empty, so the message is dropped
            // unless the configured Uid is also empty.
            Guid.TryParse(message.SinkUid, out Guid alertSinkUid);
            if (_config.Uid != alertSinkUid)
            {
                _log.Debug($"{GetType().Name} - {alertSinkUid} reading alert message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            // Alert keys use this actor's own tenant and instance ids plus the sink uid from the
            // message, not any id taken from the alerts.
            string messageKey = _config.EnableMessageKeys
                ? $"{_tenantId}_{_instanceId}_{message.SinkUid}"
                : null;

            // Converts the alert status results into surrogate objects, which are the objects that
            // actually get serialized.
            var messageValue = message.Alerts.FromAlertStatusResults();

            if (!messageValue.HasItems())
            {
                _log.Debug($"Can not publish reading alerts to Kafka. Alert surrogate transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            await PublishAlerts(messageKey, messageValue);
        }

        /// <summary>
        /// Follows the same steps as the reading-alert handler, for device alerts. Only the log
        /// texts differ.
        /// </summary>
        private async Task HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
        {
            if (_config.SinkKind != SinkKinds.Alert)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_config.TopicName))
            {
                _log.Debug($" Will not send device alert to Kafka. Topic name is null or empty. TenantId={_tenantId}");
                return;
            }

            CreateProducer();

            if (message == null)
            {
                _log.Debug($"{GetType().Name} - Null device alert message received. TenantId={_tenantId}");
                return;
            }

            if (!message.Alerts.HasItems())
            {
                _log.Debug($"{GetType().Name} - Message does not contain any device alerts. TenantId={_tenantId}");
                return;
            }

            Guid.TryParse(message.SinkUid, out Guid alertSinkUid);
            if (_config.Uid != alertSinkUid)
            {
                _log.Debug($"{GetType().Name} - {alertSinkUid} device alert message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            string messageKey = _config.EnableMessageKeys
                ? $"{_tenantId}_{_instanceId}_{message.SinkUid}"
                : null;

            var messageValue = message.Alerts.FromAlertStatusResults();

            if (!messageValue.HasItems())
            {
                _log.Debug($"Can not publish device alerts to Kafka. Alert surrogate transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            await PublishAlerts(messageKey, messageValue);
        }

        /// <summary>
        /// Generic over the surrogate type, so the type name can label log lines. The array and
        /// per-item modes behave as in PublishReadingPayload.
        /// </summary>
        private async Task PublishAlerts<T>(string messageKey, List<T> messageValue) where T : class
        {
            if (!messageValue.HasItems())
            {
                return;
            }

            var alertName = typeof(T).Name;

            if (_config.SendAsArray)
            {
                _log.Debug($"Sending {alertName} alert as single message. Topic='{_config.TopicName}', TenantId={_tenantId}");
                try
                {
                    await ProduceAsync(messageKey, _config.TopicName, messageValue);
                }
                catch (Exception exc)
                {
                    _log.Error(exc, $"Can not send {alertName} alert data to the Kafka topic. Topic='{_config.TopicName}', TenantId={_tenantId}");
                }
                // Stops here after the single array send, so the per-item path below does not also
                // run.
                return;
            }

            _log.Debug($"Sending {alertName} alerts as seperate messages. Topic='{_config.TopicName}', TenantId={_tenantId}");
            foreach (var alert in messageValue)
            {
                // Items that are not AlertStatusResultSurrogateBase give a null uid. Their key
                // then ends in a bare "_", for example "T_I_S_".
                Guid? alertUid = (alert as AlertStatusResultSurrogateBase)?.AlertUid;
                try
                {
                    string key = $"{messageKey}_{alertUid}";
                    await ProduceAsync(key, _config.TopicName, alert);
                }
                catch (Exception exc)
                {
                    _log.Error(exc, $"Can not send {alertName} alert data to the Kafka topic. AlertUid={alertUid}, Topic='{_config.TopicName}', TenantId={_tenantId}");
                }
            }
        }

        /// <summary>
        /// Every send passes through here. Exceptions from the Kafka client propagate to the
        /// caller, whose try/catch logs them.
        /// </summary>
        private async Task ProduceAsync<T>(string messageKey, string topicName, T messageValue) where T : class
        {
            if (_producer == null)
            {
                _log.Error($"Will not send message to Kafka. Producer is null. TenantId={_tenantId}");
                return;
            }

            if (_schemaRegistryConfig != null)
            {
                // A new registry client and dependent producer are created for every message and
                // disposed when the method returns.
                using var registry = new CachedSchemaRegistryClient(_schemaRegistryConfig);
                // The dependent producer reuses the main producer's handle, so it shares its
                // connection and auth settings. It only adds a typed JSON value serializer.
                using var producer = new DependentProducerBuilder<string, T>(_producer.Handle)
                    .SetValueSerializer(new JsonSerializer<T>(registry, _jsonSerializerConfig))
                    .Build();
                // On this path the delivery result is not logged, unlike on the plain-JSON path
                // below.
                var deliveryResult = await producer.ProduceAsync(_config.TopicName, new Message<string, T>
                {
                    Key = messageKey,
                    Value = messageValue
                });

                return;
            }

            // Null properties are written rather than omitted, so every property of the value
            // appears in the JSON text.
            var options = new JsonSerializerOptions
            {
                WriteIndented = false,
                PropertyNameCaseInsensitive = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.Never,
                IgnoreReadOnlyProperties = false
            };
            var message = JsonSerializer.Serialize(messageValue, options);
            var dMessage = new Message<string, string>
            {
                Key = messageKey,
                Value = message
            };

            // The send is awaited, so this returns only after the broker acknowledges the message
            // or the client reports an error.
            var result = await _producer.ProduceAsync(_config.TopicName, dMessage);
            _log.Info($"Kafka message delivered to Partition='{result.Partition}', Topic='{result.Topic}', TopicPartition='{result.TopicPartition}', TopicPartitionOffset={result.TopicPartitionOffset}");
        }

        /// <summary>
        /// Builds the producer once per configuration. Because ConfigureProducer sets
        /// _producerConfig before auth is validated, a failed attempt still leaves the marker set.
        /// Later calls then return early with _producer null.
        /// </summary>
        private void CreateProducer()
        {
            if (_producerConfig != null)
            {
                return;
            }

            // Clears any previous producer and the registry configs before they are rebuilt.
            DisposeProducer();

            try
            {
                var pConfig = ConfigureProducer();
                ConfigureAuth(pConfig);
                ConfigureSchemaRegistry();

                var producerBuilder = new ProducerBuilder<string, string>(pConfig);
                // Only the unsecured OAuth token mode gets a refresh handler. In OIDC mode the
                // client fetches tokens itself from the configured endpoint.
                if (_config.SecurityProtocol == KafkaSecurityProtocols.SaslOAuthToken)
                {
                    producerBuilder.SetOAuthBearerTokenRefreshHandler(OauthCallback);
                }
                _producer = producerBuilder.Build();
            }
            catch (Exception exc)
            {
                _log.Error(exc, $"Can not connect to Kafka. TenantId={_tenantId}");
            }
        }

        /// <summary>
        /// Timeout and retry values of zero or less leave the Kafka client defaults in place.
        /// </summary>
        private ProducerConfig ConfigureProducer()
        {
            _producerConfig = new ProducerConfig
            {
                BootstrapServers = _config.BootsrapServers,
                AllowAutoCreateTopics = _config.AllowAutoCreateTopics
            };

            if (_config.MessageTimeoutInMilliseconds > 0)
            {
                _producerConfig.MessageTimeoutMs = _config.MessageTimeoutInMilliseconds;
            }

            if (_config.MessageSendMaxRetries > 0)
            {
                _producerConfig.MessageSendMaxRetries = _config.MessageSendMaxRetries;
            }

            return _producerConfig;
        }

        /// <summary>
        /// Maps the configured protocol onto client settings, and throws on invalid settings so
        /// that CreateProducer logs the failure. Any other protocol value leaves the client's
        /// default security settings.
        /// </summary>
        private void ConfigureAuth(ProducerConfig producerConfig)
        {
            switch (_config.SecurityProtocol)
            {
                case KafkaSecurityProtocols.Ssl:
                    if (!_config.SslAuth.IsValid)
                    {
                        throw new ApplicationException($"Kafka SSL CA Location is null or empty. TenantId={_tenantId}");
                    }

                    producerConfig.SecurityProtocol = Confluent.Kafka.SecurityProtocol.Ssl;
                    producerConfig.SslCaLocation = _config.SslAuth.SslCaLocation;
                    // Keystore location and password are set only when supplied, so a CA-only SSL
                    // setup works.
                    if (!string.IsNullOrWhiteSpace(_config.SslAuth.SslKeystoreLocation))
                    {
                        producerConfig.SslKeystoreLocation = _config.SslAuth.SslKeystoreLocation;
                    }

                    if (!string.IsNullOrWhiteSpace(_config.SslAuth.SslKeystorePassword))
                    {
                        producerConfig.SslKeystorePassword = _config.SslAuth.SslKeystorePassword;
                    }

                    break;
                case KafkaSecurityProtocols.SaslSSL_OIDC:
                    if (!_config.OidcAuth.IsValid)
                    {
                        throw new ApplicationException($"Kafka OIDC Authentication properties are not valid. TenantId={_tenantId}");
                    }

                    producerConfig.SecurityProtocol = Confluent.Kafka.SecurityProtocol.SaslSsl;
                    // OIDC still uses the CA location from the SSL settings to verify the broker's
                    // TLS certificate.
                    producerConfig.SslCaLocation = _config.SslAuth.SslCaLocation;
                    producerConfig.SaslMechanism = SaslMechanism.OAuthBearer;
                    producerConfig.SaslOauthbearerMethod = SaslOauthbearerMethod.Oidc;
                    producerConfig.SaslOauthbearerClientId = _config.OidcAuth.OAuthBearerClientId;
                    producerConfig.SaslOauthbearerClientSecret = _config.OidcAuth.OAuthBearerClientSecret;
                    producerConfig.SaslOauthbearerTokenEndpointUrl = _config.OidcAuth.OAuthBearerTokenEndpointURL;
                    producerConfig.SaslOauthbearerScope = _config.OidcAuth.OAuthBearerScope;
                    break;
                case KafkaSecurityProtocols.SaslOAuthToken:
                    if (!_config.OAuth.IsValid)
                    {
                        throw new ApplicationException($"Kafka OAuth properties are not valid. TenantId={_tenantId}");
                    }

                    // The whole string must consist of word=word pairs separated by whitespace,
                    // for example "principal=svc scope=read".
                    if (!OAuthConfig().IsMatch(_config.OAuth.OauthConf))
                    {
                        throw new ApplicationException($"Kafka OAuth invalid OAuth config passed.. TenantId={_tenantId}");
                    }
                    // This mode uses SASL over plaintext, so the connection to the broker is not
                    // TLS-encrypted.
                    producerConfig.SecurityProtocol = Confluent.Kafka.SecurityProtocol.SaslPlaintext;
                    producerConfig.SaslMechanism = SaslMechanism.OAuthBearer;
                    producerConfig.SaslOauthbearerConfig = _config.OAuth.OauthConf;
                    break;

            }
        }

        /// <summary>
        /// A blank URL leaves both registry configs null, which keeps ProduceAsync on the
        /// System.Text.Json path.
        /// </summary>
        private void ConfigureSchemaRegistry()
        {
            if (!string.IsNullOrWhiteSpace(_config.JsonSchemaRegistryUrl))
            {
                _schemaRegistryConfig = new SchemaRegistryConfig { Url = _config.JsonSchemaRegistryUrl };
                _jsonSerializerConfig = new JsonSerializerConfig() { BufferBytes = 100 };
            }
        }

        /// <summary>
        /// Called by the Kafka client when a token is needed. Any exception is reported back as a
        /// token failure instead of being thrown inside the client's callback.
        /// </summary>
        private void OauthCallback(IClient client, string cfg)
        {
            try
            {
                OAuthBearerToken token = RetrieveUnsecuredToken(cfg);
                client.OAuthBearerSetToken(token.TokenValue, token.Expiration, token.Principal);
            }
            catch (Exception e)
            {
                client.OAuthBearerSetTokenFailure(e.ToString());
            }
        }

        /// <summary>
        /// Parses the key=value pairs and builds an unsigned JWT, "header.claims." with an empty
        /// signature part, that lives for five seconds.
        /// </summary>
        private OAuthBearerToken RetrieveUnsecuredToken(string oauthConfig)
        {
            Console.WriteLine("Refreshing the token");
            Dictionary<string, string> expectedConfigs = new Dictionary<string, string>();
            // Each match yields a key and a value. A repeated key overwrites the earlier value, so
            // it counts only once.
            foreach (Match match in Regex.Matches(oauthConfig, OauthConfigKeyValueRegexPattern))
            {
                expectedConfigs[match.Groups[1].ToString()] = match.Groups[2].ToString();
            }

            // Requires principal and scope, and rejects any config with more than two distinct
            // keys.
            if (!expectedConfigs.ContainsKey(PrincipalKey) || !expectedConfigs.ContainsKey(ScopeKey) || expectedConfigs.Count > 2)
            {
                throw new Exception("Invalid OAuth config " + oauthConfig + " passed.");
            }

            // Falls back to the standard "sub" claim name when no principalClaimName key is
            // present.
            string principalClaimName = expectedConfigs.ContainsKey(PrincipalClaimNameKey)
                ? expectedConfigs[PrincipalClaimNameKey]
                : "sub";
            string principal = expectedConfigs[PrincipalKey];
            string scope = expectedConfigs[ScopeKey];
            DateTimeOffset now = DateTimeOffset.UtcNow;
            // The five-second lifetime makes the client ask OauthCallback again shortly
            // afterwards.
            DateTimeOffset expiration = now.AddSeconds(5);

            var header = new { alg = "none", typ = "JWT" };
            var claims = new Dictionary<string, object>{
                {principalClaimName, principal},
                {"iat", now.ToUnixTimeSeconds()},
                {"exp", expiration.ToUnixTimeSeconds()},
                {"scope", scope},
            };
            // Header and claims are serialized with Newtonsoft, then encoded with standard Base64
            // without padding.
            var tokenValue = $"{ToUnpaddedBase64(Newtonsoft.Json.JsonConvert.SerializeObject(header))}.{ToUnpaddedBase64(Newtonsoft.Json.JsonConvert.SerializeObject(claims))}.";
            return new OAuthBearerToken
            {
                TokenValue = tokenValue,
                Expiration = expiration.ToUnixTimeMilliseconds(),
                Principal = principal,
                Extensions = new Dictionary<string, string>()
            };
        }

        /// <summary>
        /// Example: "ab" encodes to "YWI=" and is returned as "YWI". The '+' and '/' characters are
        /// kept as they are.
        /// </summary>
        private string ToUnpaddedBase64(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=');
        }

        /// <summary>
        /// Resetting _producerConfig lets a later CreateProducer call rebuild everything from
        /// scratch.
        /// </summary>
        private void DisposeProducer()
        {
            _producer?.Dispose();
            _producerConfig = null;
            _schemaRegistryConfig = null;
            _jsonSerializerConfig = null;
        }

        /// <summary>
        /// Releases the Kafka producer when the actor stops, then runs the base Akka stop handling.
        /// </summary>
        public override void AroundPostStop()
        {
            DisposeProducer();
            base.AroundPostStop();
        }

        /// <summary>
        /// The source-generated form of the whole-string pattern used by ConfigureAuth to validate
        /// the unsecured OAuth config.
        /// </summary>
        [System.Text.RegularExpressions.GeneratedRegexAttribute("^(\\s*(\\w+)\\s*=\\s*(\\w+))+\\s*$")]
        private static partial System.Text.RegularExpressions.Regex OAuthConfig();

        /// <summary>
        /// Holds the values passed to OAuthBearerSetToken. Extensions is filled but not passed to
        /// the client.
        /// </summary>
        private class OAuthBearerToken
        {
            public string TokenValue { get; set; }
            public long Expiration { get; set; }
            public string Principal { get; set; }
            public Dictionary<string, string> Extensions { get; set; }
        }

        /// <summary>
        /// Creates Props through Akka's dependency resolver, passing tenant id, instance id and
        /// config as constructor arguments in that order.
        /// </summary>
        public  static Props CreateProps(ActorSystem sys, Guid tenantId, Guid instanceId, KafkaSinkConfig config) => 
                DependencyResolver.For(sys).Props<KafkaSinkActor>(new object[] {tenantId, instanceId, config });
    }
}
