/*
 * Delivers reading alerts and device alerts to one Microsoft Teams channel by posting one
 * connector card per alert to the channel's incoming webhook URL. Each message type passes through
 * the same chain. A receive handler drops null, empty or misaddressed messages. A send method then
 * checks the webhook URL and turns the message's alerts into surrogates, and a request method
 * builds the card and posts it under a retry policy. The channel, the tenant id and a DI service
 * scope are fixed at construction, and the scope is released in PostStop.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Flurl.Http;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Channels.Dto;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.ActorModel.Actors.Channels
{
    /// <summary>
    /// Bound to one MSTeamsChannel; both handlers compare each incoming message's ChannelUid with
    /// that channel's Uid before anything is sent.
    /// </summary>
    public class MSTeamsChannelActor : ReceiveActor
    {
        /// <summary>
        /// Taken from the config in the constructor and included in every debug log line, so
        /// dropped messages can be traced to a tenant.
        /// </summary>
        readonly Guid _tenantId;
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        /// <summary>
        /// Created from the injected provider in the constructor and owned by this actor; PostStop
        /// disposes it, so it lasts as long as the actor instance.
        /// </summary>
        private readonly IServiceScope _scope;
        private readonly DataCollectorConfig _config;
        /// <summary>
        /// Supplies the Uid used to filter messages and the IncomingWebhookConnection string that
        /// is parsed into the post target.
        /// </summary>
        private readonly MSTeamsChannel _channel;

        public MSTeamsChannelActor(
            IServiceProvider sp,
            DataCollectorConfig config,
            MSTeamsChannel channel)
        {
            _scope = sp.CreateScope();
            _channel = channel;
            _config = config;
            _tenantId = config.TenantId;
            // With ReceiveAsync the mailbox waits until the returned task completes, so all alerts
            // of one message are posted before the next message is handled.
            ReceiveAsync<DeliverReadingAlertMessageToChannel>(HandleDeliverReadingAlertMessage);
            ReceiveAsync<DeliverDeviceAlertMessageToChannel>(HandleDeliverDeviceAlertMessage);
        }

        /// <summary>
        /// Gatekeeper for reading alerts. It returns with only a debug log for a null message, for
        /// a message whose Alerts fail HasItems, or for one addressed to another channel. Nothing
        /// is sent in those cases and no reply goes back to the sender.
        /// </summary>
        private async Task HandleDeliverReadingAlertMessage(DeliverReadingAlertMessageToChannel message)
        {
            if (message == null)
            {
                _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
                return;
            }
            if (!message.Alerts.HasItems())
            {
                _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
                return;
            }
            var channelUid = message.ChannelUid;

            // Example: an actor built for channel A that receives a message with ChannelUid B logs
            // B as forwarded to the wrong actor and drops the message.
            if (_channel.Uid != channelUid)
            {
                _log.Debug($"{GetType().Name} - {channelUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            // Reached only after all three checks pass; the send method repeats the null check and
            // adds validation of the webhook URL.
            await SendReadingAlertMessageAsync(message);
        }

        /// <summary>
        /// Validates the webhook URL once per message, then walks the alert surrogates and posts
        /// each one. If the URL check fails, none of the message's alerts are posted.
        /// </summary>
        private async Task SendReadingAlertMessageAsync(DeliverReadingAlertMessageToChannel message)
        {
            if (message == null)
            {
                _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - Null message received. TenantId={_tenantId}");
                return;
            }
            // Guards against an actor created with a null channel argument.
            if (_channel == null)
            {
                _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - MSTeamsChannel instance is null. TenantId={_tenantId}");
                return;
            }
            if (string.IsNullOrWhiteSpace(_channel.IncomingWebhookConnection))
            {
                _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - MSTeamsChannel IncomingWebhookConnection is null or empty. TenantId={_tenantId}");
                return;
            }
            if (!Uri.TryCreate(_channel.IncomingWebhookConnection, UriKind.Absolute, out Uri? MSTeamsUri) ||
                MSTeamsUri.Scheme != Uri.UriSchemeHttp && MSTeamsUri.Scheme != Uri.UriSchemeHttps)
            {
                _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - MSTeamsChannel IncomingWebhookConnection is not a valid uri. TenantId={_tenantId}");
                return;
            }

            // FromAlertStatusResults turns the message's alerts into reading surrogates, whose
            // properties fill the card below.
            var alertStatusResultSurrogates = message.Alerts.FromAlertStatusResults();
            foreach (var alertStatusResultSurrogate in alertStatusResultSurrogates) 
            {
                // The lookup finds only a data point stored under a key built from the same unit
                // uid and reading definition name.
                var chartDataKey = new ChartDataKey(alertStatusResultSurrogate.UnitUid, alertStatusResultSurrogate.AlertReadingDefinitionName);
                NwAggregateDataPoint aggregateDataPoint = null;
                // If AggregateDataPoints is null or has no entry for the key, aggregateDataPoint
                // stays null and the card shows "N/A" in its place.
                message?.AggregateDataPoints?.TryGetValue(chartDataKey, out aggregateDataPoint);
                // Each alert is awaited before the next one starts, so a slow webhook delays the
                // later alerts of the same message instead of running the posts in parallel.
                await SendMSTeamsReadingAlertRequest(MSTeamsUri, alertStatusResultSurrogate, aggregateDataPoint);
            }
        }
        /// <summary>
        /// Builds one MessageCard for a single reading alert and posts it as JSON. Any exception,
        /// including one that escapes the retry policy, is logged and swallowed. This lets the loop
        /// in SendReadingAlertMessageAsync go on to the remaining alerts after a failed post.
        /// </summary>
        private async Task SendMSTeamsReadingAlertRequest(Uri MSTeamsUri, ReadingAlertStatusResultSurrogate alertStatusResultSurrogate, NwAggregateDataPoint aggregateDataPoint)
        {
            try
            {
                // Card header in the connector card format. Only the summary and title differ from
                // the device card, and they name the kind of alert.
                var payload = new MSTeamsChannelMessageDto
                {
                    @type = "MessageCard",
                    context = "https://schema.org/extensions",
                    summary = "NightWatch Reading Alert",
                    title = "NightWatch Reading Alert",
                    themeColor = "0078D7"
                };
                // The single section of the card takes its title, subtitle and text from the
                // alert, and its facts list shows as label and value rows.
                var section = new MSTeamsChannelMessageSection()
                {
                    activityTitle = "Alert Name:" + alertStatusResultSurrogate.AlertName,
                    activitySubtitle = $"Last Value:{alertStatusResultSurrogate.LastValue}",
                    text = "Alert Condition Text:" + alertStatusResultSurrogate.AlertConditionText,
                    activityImage = $"https://alerts.example/images/logo.jpg",
                    facts = new List<MSTeamsChannelMessageFact>()
                    {
                        new MSTeamsChannelMessageFact()
                        {
                            // Fact labels wrap the text in an inline HTML span to make it bold.
                            // String values fall back to "" through ??, and an interpolated null
                            // also becomes an empty string.
                            name = "<span style='font-weight: bold'>Reading Definition:</span>",
                            value = alertStatusResultSurrogate.AlertReadingDefinitionName ?? ""
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Aggregate Data Point:</span>",
                            value = aggregateDataPoint != null ? aggregateDataPoint.ToString() : "N/A"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>First Trigger On:</span>",
                            value = $"{alertStatusResultSurrogate.FirstTriggerOn}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Last Value Received On:</span>",
                            value = $"{alertStatusResultSurrogate.LastValueReceivedOn}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Threshold Value:</span>",
                            value = $"{alertStatusResultSurrogate.AlertThresholdValue}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Chart Data Point Count:</span>",
                            value = $"{alertStatusResultSurrogate.AlertChartDataPointCount}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Evaluation Duration In Seconds:</span>",
                            value = $"{alertStatusResultSurrogate.AlertEvaluationDurationInSeconds}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Track Duration In Seconds:</span>",
                            value = $"{alertStatusResultSurrogate.AlertTrackDurationInSeconds}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Trigger When:</span>",
                            value = alertStatusResultSurrogate.AlertTriggerWhenText ?? ""
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Is Ended Notification:</span>",
                            value = $"{alertStatusResultSurrogate.IsAlertEndedNotification}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Tenant Id:</span>",
                            value = $"{alertStatusResultSurrogate.TenantId}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Device Uid:</span>",
                            value = $"{alertStatusResultSurrogate.DeviceUid}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Unit Uid:</span>",
                            value = $"{alertStatusResultSurrogate.UnitUid}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Parent Name:</span>",
                            value = alertStatusResultSurrogate.ParentName ?? ""
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Is Simulation:</span>",
                            value = $"{alertStatusResultSurrogate.IsSimulation}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Alert Uid:</span>",
                            value = $"{alertStatusResultSurrogate.AlertUid}"
                        }
                    }
                };
                // Each card carries only this one section, so a message with three alerts produces
                // three separate posts.
                payload.sections.Add(section);

                // A new policy is built with the argument 3 for every alert. The lambda passed to
                // ExecuteAsync is what it runs, and each call creates a fresh FlurlRequest for the
                // same payload.
                var retryPolicy = Utils.BuildRetryPolicy(3);
                await retryPolicy.ExecuteAsync(() =>
                {
                    // The channel's URL string is parsed again inside the lambda, overwriting the
                    // captured parameter before each call; the request goes to the result.
                    Uri.TryCreate(_channel.IncomingWebhookConnection, UriKind.Absolute, out MSTeamsUri);

                    return new FlurlRequest(MSTeamsUri)
                        .WithSystemTextJson()
                        .PostJsonAsync(payload);
                });
            }
            catch (Exception ex)
            {
                // Logged at error level without tenant or alert ids. The exception is not
                // rethrown, so the actor keeps running and the sender is not told.
                _log.Error(ex, "Alerts can not be posted to MS Teams channel");
            }
        }

        /// <summary>
        /// Applies the same filtering as HandleDeliverReadingAlertMessage to device alert messages:
        /// null, empty or misaddressed messages are dropped with a debug log.
        /// </summary>
        private async Task HandleDeliverDeviceAlertMessage(DeliverDeviceAlertMessageToChannel message)
        {
            if (message == null)
            {
                _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
                return;
            }
            if (!message.Alerts.HasItems())
            {
                _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
                return;
            }
            var channelUid = message.ChannelUid;

            if (_channel.Uid != channelUid)
            {
                _log.Debug($"{GetType().Name} - {channelUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            await SendDeviceAlertMessageAsync(message);
        }

        /// <summary>
        /// Mirrors SendReadingAlertMessageAsync for device alerts, with the same null, whitespace,
        /// absolute-URI and http/https checks before anything is posted.
        /// </summary>
        private async Task SendDeviceAlertMessageAsync(DeliverDeviceAlertMessageToChannel message)
        {
            if (message == null)
            {
                _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - Null message received. TenantId={_tenantId}");
                return;
            }
            if (_channel == null)
            {
                _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - MSTeamsChannel instance is null. TenantId={_tenantId}");
                return;
            }
            if (string.IsNullOrWhiteSpace(_channel.IncomingWebhookConnection))
            {
                _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - MSTeamsChannel IncomingWebhookConnection is null or empty. TenantId={_tenantId}");
                return;
            }
            if (!Uri.TryCreate(_channel.IncomingWebhookConnection, UriKind.Absolute, out Uri? MSTeamsUri) ||
                MSTeamsUri.Scheme != Uri.UriSchemeHttp && MSTeamsUri.Scheme != Uri.UriSchemeHttps)
            {
                _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - MSTeamsChannel IncomingWebhookConnection is not a valid uri. TenantId={_tenantId}");
                return;
            }

            // Device surrogates need no aggregate data point lookup, so each one is posted
            // directly, in the order they are enumerated.
            var alertStatusResultSurrogates = message.Alerts.FromAlertStatusResults();
            foreach (var alertStatusResultSurrogate in alertStatusResultSurrogates)
            {
                await SendMSTeamsDeviceAlertRequest(MSTeamsUri, alertStatusResultSurrogate);
            }
        }
        /// <summary>
        /// Builds and posts the device alert card. Unlike the reading card, the subtitle holds the
        /// parent name instead of the last value. Errors are caught and logged in the same way.
        /// </summary>
        private async Task SendMSTeamsDeviceAlertRequest(Uri MSTeamsUri, DeviceAlertStatusResultSurrogate alertStatusResultSurrogate)
        {
            try
            {
                // The header is set by property assignment; apart from summary and title the
                // values match the reading card.
                var payload = new MSTeamsChannelMessageDto();
                payload.type = "MessageCard";
                payload.context = "https://schema.org/extensions";
                payload.summary = "NightWatch Device Alert";
                payload.title = "NightWatch Device Alert";
                payload.themeColor = "0078D7";
                var section = new MSTeamsChannelMessageSection
                {
                    activityTitle = "Alert Name:" + alertStatusResultSurrogate.AlertName,
                    activitySubtitle = "Parent Name:" + alertStatusResultSurrogate.ParentName,
                    text = "Alert Condition Text:" + alertStatusResultSurrogate.AlertConditionText,
                    activityImage = $"https://alerts.example/images/logo.jpg",
                    facts = new List<MSTeamsChannelMessageFact>()
                    {
                        new MSTeamsChannelMessageFact()
                        {
                            // Eight facts, with no reading definition, aggregate data point,
                            // threshold or unit rows.
                            name = "<span style='font-weight: bold'>Last Value Received On:</span>",
                            value = $"{alertStatusResultSurrogate.LastValueReceivedOn}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Evaluation Duration In Seconds:</span>",
                            value = $"{alertStatusResultSurrogate.AlertEvaluationDurationInSeconds}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Track Duration In Seconds:</span>",
                            value = $"{alertStatusResultSurrogate.AlertTrackDurationInSeconds}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Trigger When:</span>",
                            value = alertStatusResultSurrogate.AlertTriggerWhenText ?? ""
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Is Ended Notification:</span>",
                            value = $"{alertStatusResultSurrogate.IsAlertEndedNotification}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Tenant Id:</span>",
                            value = $"{alertStatusResultSurrogate.TenantId}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Device Uid:</span>",
                            value = $"{alertStatusResultSurrogate.DeviceUid}"
                        },
                        new MSTeamsChannelMessageFact()
                        {
                            name = "<span style='font-weight: bold'>Alert Uid:</span>",
                            value = $"{alertStatusResultSurrogate.AlertUid}"
                        }
                    }
                };
                payload.sections.Add(section);

                // Same retry setup as the reading path: the policy built with 3 runs the lambda,
                // which parses the channel URL again before each post.
                var retryPolicy = Utils.BuildRetryPolicy(3);
                await retryPolicy.ExecuteAsync(() =>
                {
                    Uri.TryCreate(_channel.IncomingWebhookConnection, UriKind.Absolute, out MSTeamsUri);

                    return new FlurlRequest(MSTeamsUri)
                        .WithSystemTextJson()
                        .PostJsonAsync(payload);
                });
            }
            catch (Exception ex)
            {
                // Swallowing the exception here keeps the foreach in SendDeviceAlertMessageAsync
                // running after a failed post.
                _log.Error(ex, "Alerts can not be posted to MS Teams channel");
            }
        }

        /// <summary>
        /// Disposes the DI scope that the constructor created when the actor stops.
        /// </summary>
        protected override void PostStop()
        {
            _scope?.Dispose();
        }

        /// <summary>
        /// Builds Props through Akka.DependencyInjection, which supplies the IServiceProvider
        /// constructor argument from the container while config and channel are passed as the
        /// remaining arguments.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, DataCollectorConfig config, MSTeamsChannel channel)
        {
            return DependencyResolver.For(sys).Props<MSTeamsChannelActor>(config, channel);
        }
    }
}
