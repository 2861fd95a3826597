/*
 * Akka actor that emails alerts over SMTP for one configured channel. The constructor builds a
 * single SmtpClient from the channel's host, port, SSL flag and optional credentials, and
 * registers two async handlers, one for reading alerts and one for device alerts. Each handler
 * drops null messages, messages without alerts and messages whose ChannelUid is not this channel's
 * Uid. It then builds an HTML MailMessage from the channel's sender and the message's subject and
 * recipients, and sends it. Exceptions while building or sending are caught and logged rather than
 * rethrown. PostStop cancels any pending send and then disposes the client and the DI scope.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Mail;
using System.Text;
using System.Threading;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.ActorModel.Actors.Channels
{
    public class SmtpChannelActor : ReceiveActor
    {
        /// <summary>
        /// Created from the injected provider in the constructor and disposed in PostStop.
        /// </summary>
        private readonly IServiceScope _scope;
        private readonly DataCollectorConfig _config;
        private readonly Guid _tenantId;
        private readonly SmtpChannel _channel;
        /// <summary>
        /// Context.GetLogger works in a field initializer because initializers run while Akka is
        /// constructing the actor, when Context is available.
        /// </summary>
        private readonly ILoggingAdapter _log = Context.GetLogger();
        /// <summary>
        /// One client serves every send of this actor; ReceiveAsync handlers run one at a time, so
        /// sends on it never overlap.
        /// </summary>
        private readonly SmtpClient _smtpClient;
        /// <summary>
        /// Cancelled in PostStop so that a send still awaiting the server ends when the actor
        /// stops.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        private readonly CancellationToken _cancellationToken;

        /// <summary>
        /// Built through CreateProps, so the provider comes from the DI container while config and
        /// channel are passed explicitly.
        /// </summary>
        public SmtpChannelActor(IServiceProvider sp, DataCollectorConfig config, SmtpChannel channel)
        {
            _scope = sp.CreateScope();
            _channel = channel;
            _config = config;
            _tenantId = config.TenantId;
            _cts = new CancellationTokenSource();
            _cancellationToken = _cts.Token;
            _smtpClient = new SmtpClient()
            {
                Host = channel.HostName,
                Port = channel.Port,
                EnableSsl = channel.EnableSsl
            };

            // Without credentials the client is left with its default authentication settings.
            if (channel.HasCredentials)
            {
                _smtpClient.Credentials = new System.Net.NetworkCredential(channel.Username, channel.Password);
            }

            // With ReceiveAsync the mailbox holds the next message until the returned task
            // completes.
            ReceiveAsync<DeliverReadingAlertMessageToChannel>(HandleDeliverReadingAlertMessage);
            ReceiveAsync<DeliverDeviceAlertMessageToChannel>(HandleDeliverDeviceAlertMessage);
        }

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

            Guid targetChannelUid = message.ChannelUid;
            // Checked because a message carries its target channel, and this actor may only send
            // for the channel it was built with.
            if (_channel.Uid != targetChannelUid)
            {
                _log.Debug($"{GetType().Name} - {targetChannelUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            try
            {
                // A null, empty or whitespace From on the channel falls back to a fixed sender
                // address; IsBodyHtml is set because line breaks are turned into <br/> tags.
                MailMessage msg = new MailMessage
                {
                    From = new MailAddress(!string.IsNullOrWhiteSpace(_channel.From) ? _channel.From :
                        "alerts@noreply.example"),
                    IsBodyHtml = true,
                    Subject = message.Subject,
                };
                foreach (string item in message.Recipients)
                {
                    // MailAddressCollection.Add parses the string, so an invalid recipient throws
                    // and the outer catch logs it with nothing sent.
                    msg.To.Add(item);
                }

                // With AttachDetails the body holds only the message text, and the per-alert HTML
                // goes into an .html attachment.
                if (message.AttachDetails)
                {
                    msg.Body = message.Body.Replace(Environment.NewLine, "<br/>");

                    StringBuilder attachmentData = new StringBuilder();
                    foreach (ReadingAlertStatusResult alert in message.Alerts)
                    {
                        if (message != null)
                        {
                            // The key pairs the alert's unit with its reading definition name;
                            // each TryGetValue below leaves its variable null when the dictionary
                            // is null or lacks the key.
                            ChartDataKey key = new ChartDataKey(alert.UnitUid, alert.Alert.ReadingDefinitionName);
                            List<Models.NwDataPoint>? dataPoints = null;
                            Models.NwAggregateDataPoint? aggregateDataPoint = null;

                            message.DataPoints?.TryGetValue(key, out dataPoints);
                            message.AggregateDataPoints?.TryGetValue(key, out aggregateDataPoint);

                            // Takes the chart URI of the first entry whose key is the alert's
                            // unit, or null when there is none or UnitCharts is null.
                            string? uri = message.UnitCharts?.Where(x => x.Key == alert.UnitUid).Select(x => x.Value).FirstOrDefault();

                            var value = alert.PrepareHtmlMessage(chartUri: uri, dataPoints: dataPoints, aggregateDataPoint: aggregateDataPoint);
                            attachmentData.AppendLine(value);
                            attachmentData.AppendLine("<hr/>");
                        }
                    }

                    // The joined alert HTML is UTF-8 encoded and named after the subject, e.g.
                    // subject "Low battery" gives "Low battery.html". No per-alert try exists
                    // here, so one failing alert stops the whole send.
                    Attachment data = new Attachment(new MemoryStream(Encoding.UTF8.GetBytes(attachmentData.ToString().Replace(Environment.NewLine, "<br/>"))),
                        $"{message?.Subject}.html", "text/html");
                    msg.Attachments.Add(data);
                    await _smtpClient.SendMailAsync(msg, _cancellationToken);
                }
                else if (message.Alerts.HasItems())
                {
                    // Without AttachDetails the alerts are inlined into the body after the message
                    // text, each followed by a rule.
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(message.Body);
                        sb.Append("<hr/>");

                        foreach (ReadingAlertStatusResult alert in message.Alerts)
                        {
                            // Every alert is rendered into the body, with its unit's chart when
                            // the message has one.
                            if (message != null)
                            {
                                // An alert that fails to render is logged and skipped, and the
                                // rest still go into the mail.
                                try
                                {
                                    ChartDataKey key = new ChartDataKey(alert.UnitUid, alert.Alert.ReadingDefinitionName);
                                    List<Models.NwDataPoint>? dataPoints = null;
                                    Models.NwAggregateDataPoint? aggregateDataPoint = null;

                                    message.DataPoints?.TryGetValue(key, out dataPoints);
                                    message.AggregateDataPoints?.TryGetValue(key, out aggregateDataPoint);

                                    string? uri = message.UnitCharts?.Where(x => x.Key == alert.UnitUid).Select(x => x.Value).FirstOrDefault();

                                    sb.AppendLine(alert.PrepareHtmlMessage(chartUri: uri, dataPoints: dataPoints, aggregateDataPoint: aggregateDataPoint));
                                    sb.Append("<hr/>");
                                }
                                catch (Exception ex)
                                {
                                    _log.Error(ex, $"Can not send email message [01.001]. TenantId={_tenantId}");
                                }
                            }
                        }

                        // Newlines are replaced only after all parts are appended, so the
                        // AppendLine separators also become tags: body "Hi" gives "Hi<br/><hr/>"
                        // before the first alert.
                        msg.Body = sb.ToString().Replace(Environment.NewLine, "<br/>");
                        await _smtpClient.SendMailAsync(msg, _cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex, $"Can not send email message [01.002]. TenantId={_tenantId}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner blocks, such as the sender or a recipient
                // failing to parse and errors in the attachment path.
                _log.Error(ex, $"Can not send email message [01.002]. TenantId={_tenantId}");
            }
        }

        /// <summary>
        /// Follows the reading handler's filtering and mail setup, but has no attachment option and
        /// renders device alerts without chart or data points.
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

            Guid targetChannelUid = message.ChannelUid;
            if (_channel.Uid != targetChannelUid)
            {
                _log.Debug($"{GetType().Name} - {targetChannelUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            try
            {
                MailMessage msg = new MailMessage
                {
                    From = new MailAddress(!string.IsNullOrWhiteSpace(_channel.From) ? _channel.From :
                        "alerts@noreply.example"),
                    IsBodyHtml = true,
                    Subject = message.Subject,
                };
                foreach (string item in message.Recipients)
                {
                    msg.To.Add(item);
                }

                if (message.Alerts.HasItems())
                {
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(message.Body);
                        sb.Append("<hr/>");

                        foreach (DeviceAlertStatusResult alert in message.Alerts)
                        {
                            try
                            {
                                // All four rendering arguments are null, so each alert renders
                                // without any chart or data.
                                sb.AppendLine(alert.PrepareHtmlMessage(null, null, null, null));
                                sb.Append("<hr/>");
                            }
                            catch (Exception ex)
                            {
                                _log.Error(ex, $"Can not send email message [01.001]. TenantId={_tenantId}");
                            }
                        }

                        // As in the reading handler, the replacement turns every appended line
                        // break into <br/>.
                        msg.Body = sb.ToString().Replace(Environment.NewLine, "<br/>");
                        await _smtpClient.SendMailAsync(msg, _cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex, $"Can not send email message [01.002]. TenantId={_tenantId}");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Can not send email message [01.002]. TenantId={_tenantId}");
            }
        }

        protected override void PostStop()
        {
            // Cancelling before disposing lets a pending SendMailAsync end through its token
            // before the client is disposed.
            _cts.Cancel();
            _smtpClient?.Dispose();
            _scope?.Dispose();
        }

        /// <summary>
        /// DependencyResolver supplies the IServiceProvider argument from the container; config and
        /// channel fill the remaining constructor parameters.
        /// </summary>
        public static Akka.Actor.Props CreateProps(Akka.Actor.ActorSystem sys, DataCollectorConfig config, SmtpChannel channel)
        {
            return DependencyResolver.For(sys).Props<SmtpChannelActor>(config, channel);
        }
    }
}
