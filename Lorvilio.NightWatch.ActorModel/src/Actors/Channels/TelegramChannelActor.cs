/*
 * Delivers alert notifications to Telegram chats for a single configured channel. Each of the two
 * handlers, one for reading alerts and one for device alerts, drops null, empty or misrouted
 * messages before calling its send method. Reading alerts are first rendered per unit and reading
 * into dictionaries. They are then either bundled into one HTML file per recipient, or sent one by
 * one as a document, photo or text message, depending on text length and whether a chart image
 * exists. Device alerts are sent as HTML text messages. The bot client and a service scope are
 * created in the constructor and released in PostStop.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Telegram.Bot;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;
using Lorvilio.NightWatch.ActorModel.Commons;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.ActorModel.Actors.Channels;

/// <summary>
/// Each instance is bound to the one TelegramChannel passed at creation, and its bot client uses
/// that channel's access token.
/// </summary>
public class TelegramChannelActor : ReceiveActor
{
    private readonly Guid _tenantId;
    /// <summary>
    /// Created from the provider when the actor is constructed and disposed in PostStop, so it
    /// lives exactly as long as the actor.
    /// </summary>
    private readonly IServiceScope _scope;
    private readonly DataCollectorConfig _config;
    private readonly TelegramChannel _channel;
    /// <summary>
    /// Not readonly because PostStop sets it to null; both send methods check for null before using
    /// it.
    /// </summary>
    private TelegramBotClient _botClient;
    private readonly ILoggingAdapter _log = Context.GetLogger();

    public TelegramChannelActor(IServiceProvider sp, DataCollectorConfig config, TelegramChannel channel)
    {
        _scope = sp.CreateScope();
        _channel = channel;
        _config = config;
        _tenantId = config.TenantId;
        // A blank BotApiBaseUrl talks to the public Bot API server.
        _botClient = new TelegramBotClient(new TelegramBotClientOptions(channel.AccessToken, string.IsNullOrWhiteSpace(channel.BotApiBaseUrl) ? null : channel.BotApiBaseUrl));

        // Akka suspends the mailbox while an async handler runs, so deliveries for this channel
        // are handled one message at a time.
        ReceiveAsync<DeliverReadingAlertMessageToChannel>(HandleDeliverReadingAlertMessage);
        ReceiveAsync<DeliverDeviceAlertMessageToChannel>(HandleDeliverDeviceAlertMessage);
    }

    /// <summary>
    /// The guards run in order: null message, no alerts, then wrong channel. Each logs at debug
    /// level and returns without sending anything.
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

        var id = message.ChannelUid;
        // A message whose ChannelUid differs from the Uid this actor was created with is logged
        // and dropped.
        if (_channel.Uid != id)
        {
            _log.Debug($"{GetType().Name} - {id} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        await SendReadingMessageAsync(message);
    }

    /// <summary>
    /// Works in two phases: it renders every alert into the keyed dictionaries and the attachment
    /// builder, then sends to each recipient according to AttachDetails.
    /// </summary>
    private async Task SendReadingMessageAsync(DeliverReadingAlertMessageToChannel message)
    {
        if (message == null)
        {
            _log.Debug($"{nameof(SendReadingMessageAsync)} - Null message received. TenantId={_tenantId}");
            return;
        }

        if (_botClient == null)
        {
            _log.Debug($"{nameof(SendReadingMessageAsync)} - Telegram Bot Client instance is null. TenantId={_tenantId}");
            return;
        }

        // Record recipient chart details
        var recipientsTextMessage = new Dictionary<ChartDataKey, string>();
        var recipientsHtmlMessage = new Dictionary<ChartDataKey, string>();
        var recipientPhotoImages = new Dictionary<ChartDataKey, string>();

        // The attachment document starts with the message body and a horizontal rule, and each
        // alert's HTML is appended below it when details are attached.
        var attachmentsBuilder = new System.Text.StringBuilder();
        attachmentsBuilder.AppendLine(message.Body);
        attachmentsBuilder.Append("<hr/>");

        foreach (var alert in message.Alerts)
        {
            // For example, unit U with readings "Temp" and "Humidity" yields two keys, (U, Temp)
            // and (U, Humidity).
            var chartKey = new ChartDataKey(alert.UnitUid, alert.Alert.ReadingDefinitionName);
            try
            {
                // Picks this unit's chart from UnitCharts, or null when there is none. The value
                // is later decoded as base64 image data.
                var unitChart = message?.UnitCharts?.Where(x => x.Key == alert.UnitUid)?.Select(x => x.Value)?.FirstOrDefault();
                List<NwDataPoint> dataPoints = null;
                NwAggregateDataPoint aggDataPoint = null;
                // TryGetValue leaves the local null when the key is absent, and the
                // null-conditional skips the call entirely when the dictionary itself is null.
                message?.DataPoints?.TryGetValue(chartKey, out dataPoints);
                message?.AggregateDataPoints?.TryGetValue(chartKey, out aggDataPoint);

                // The text version is what is later sent as a caption or message. The richer HTML
                // version goes into documents and decides which send branch is taken.
                var textMessage = alert.PrepareHtmlMessage(message?.Body);
                var htmlMessage = alert.PrepareHtmlMessage(chartUri: unitChart, dataPoints: dataPoints, aggregateDataPoint: aggDataPoint);

                // The dictionaries are keyed by unit plus reading definition name, so alerts for
                // different readings of the same unit each keep their own entry.
                recipientsTextMessage.Add(chartKey, textMessage);
                // If two alerts share a key, the Add above throws and the catch below skips that
                // alert, so only the first one for each unit and reading is kept.
                recipientsHtmlMessage.Add(chartKey, htmlMessage);

                // Only non-blank charts are stored, so a photo send is attempted only when image
                // data exists.
                if (!string.IsNullOrWhiteSpace(unitChart))
                {
                    recipientPhotoImages.Add(chartKey, unitChart);
                }

                if (message?.AttachDetails ?? false)
                {
                    // In case all alert messages added to the attachment file
                    attachmentsBuilder.AppendLine(htmlMessage);
                    attachmentsBuilder.Append("<hr/>");
                    attachmentsBuilder.AppendLine();
                }
            }
            catch (Exception ex)
            {
                // A failure while rendering one alert is logged, and the loop continues with the
                // next alert.
                _log.Error(ex, $"Can not create Telegram message [01.001]. TenantId={_tenantId}");
            }
        }

        // The bytes are encoded once and shared by all recipients. Newlines become <br/> so that
        // line breaks survive when the file is viewed as HTML.
        if (message != null && message.AttachDetails)
        {
            // If all alerts added to the single message document attachment SendDocument method
            var fileBytes = System.Text.Encoding.UTF8.GetBytes(attachmentsBuilder.ToString().Replace(Environment.NewLine, "<br/>"));

            // A failure for one recipient is logged and the remaining recipients are still tried.
            foreach (var recipient in message.Recipients)
            {
                try
                {
                    var chatId = new ChatId(recipient);

                    // Each recipient gets a fresh MemoryStream over the shared bytes, because an
                    // upload reads its stream to the end.
                    var stream_file = InputFile.FromStream(new MemoryStream(fileBytes), $"{message.Subject}.html");

                    // The caption is cut to 1024 characters, Telegram's caption limit.
                    await _botClient.SendDocument(
                          chatId: chatId,
                          document: stream_file,
                          caption: message.Body.Truncate(1024),
                          parseMode: ParseMode.Html,
                          protectContent: false);
                }
                catch (Exception ex)
                {
                    _log.Error(ex, $"Can not send Telegram message [01.002]. TenantId={_tenantId}");
                }
            }
        }
        else
        {
            // Without attached details, every rendered alert goes separately to each recipient.
            foreach (var recipient in message.Recipients)
            {
                try
                {
                    var chatId = new ChatId(recipient);

                    // Each recipient gets one message per unit reading, in the dictionary's enumeration
                    // order. If one send throws, the catch ends this recipient's loop and the
                    // remaining units are skipped, while the other recipients are still tried.
                    foreach (var item in recipientsTextMessage)
                    {
                        // Alerts whose text rendering is blank are skipped.
                        if (string.IsNullOrWhiteSpace(item.Value))
                            continue;

                        // Every key in the text dictionary was also added to the HTML dictionary
                        // right after it, so this indexer finds it.
                        var htmlMessage = recipientsHtmlMessage[item.Key];
                        recipientPhotoImages.TryGetValue(item.Key, out var image);

                        if (!string.IsNullOrWhiteSpace(htmlMessage))
                        {
                            // The text would be a caption in the photo branch, so anything over
                            // 1024 characters is sent as a file instead. For example, a
                            // 1500-character text becomes an .html file with the body as caption.
                            if (item.Value?.Length > 1024) // Telegram limit
                            {
                                var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes((message.Body + Environment.NewLine + htmlMessage).Replace(Environment.NewLine, "<br/>")));
                                var stream_file = InputFile.FromStream(stream, $"{message.Subject}.html");

                                await _botClient.SendDocument(
                                      chatId: chatId,
                                      document: stream_file,
                                      caption: message.Body.Truncate(1024),
                                      parseMode: ParseMode.Html,
                                      protectContent: false);
                            }
                            else if (!string.IsNullOrWhiteSpace(image))
                            {
                                // Invalid base64 throws here, which ends this recipient's loop
                                // through the catch below.
                                var stream = new MemoryStream(Convert.FromBase64String(image));
                                var stream_file = InputFile.FromStream(stream, $"{message.Subject}.png");

                                await _botClient.SendPhoto(
                                    chatId: chatId,
                                    photo: stream_file,
                                    caption: item.Value,
                                    parseMode: ParseMode.Html,
                                    protectContent: false);
                            }
                            else
                            {
                                // A plain message allows up to 4096 characters, so the text is cut
                                // to that length.
                                await _botClient.SendMessage(
                                    chatId: chatId,
                                    text: item.Value.Truncate(4096),
                                    parseMode: ParseMode.Html,
                                    protectContent: false);
                            }
                        }
                        else
                        {
                            // When the HTML rendering is blank, only the text is sent, even if a
                            // chart image exists.
                            await _botClient.SendMessage(
                                chatId: chatId,
                                text: item.Value.Truncate(4096),
                                parseMode: ParseMode.Html,
                                protectContent: false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex, $"Can not send Telegram message [01.003]. TenantId={_tenantId}");
                }
            }
        }
    }

    /// <summary>
    /// Uses the same three guards, in the same order, as the reading handler.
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

        var id = message.ChannelUid;
        if (_channel.Uid != id)
        {
            _log.Debug($"{GetType().Name} - {id} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }
        await SendDeviceMessageAsync(message);
    }

    /// <summary>
    /// Sends every alert to every recipient as an HTML text message. A send that throws ends that
    /// recipient's remaining alerts but not the other recipients.
    /// </summary>
    private async Task SendDeviceMessageAsync(DeliverDeviceAlertMessageToChannel message)
    {
        if (message == null)
        {
            _log.Debug($"{nameof(SendReadingMessageAsync)} - Null message received. TenantId={_tenantId}");
            return;
        }

        if (_botClient == null)
        {
            _log.Debug($"{nameof(SendReadingMessageAsync)} - Telegram Bot Client instance is null. TenantId={_tenantId}");
            return;
        }

        foreach (var recipient in message.Recipients)
        {
            try
            {
                var chatId = new ChatId(recipient);

                foreach (var alert in message.Alerts)
                {
                    // The alert is rendered again for each recipient, and blank renderings are
                    // skipped.
                    var htmlMessage = alert.PrepareHtmlMessage(message?.Body);

                    if (!string.IsNullOrWhiteSpace(htmlMessage))
                    {
                        await _botClient.SendMessage(
                              chatId: chatId,
                              text: htmlMessage.Truncate(4096),
                              parseMode: ParseMode.Html,
                              protectContent: false);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Can not send Telegram message [01.003]. TenantId={_tenantId}");
            }
        }
    }

    /// <summary>
    /// Runs once after the actor stops. Setting the client to null makes any later send return
    /// early, and disposing the scope releases services resolved from it.
    /// </summary>
    protected override void PostStop()
    {
        _botClient = null;
        _scope?.Dispose();
    }

    /// <summary>
    /// Creates a new instance of TelegramChannelActor
    /// </summary>
    /// <param name="sys">Specifies the actor system</param>
    /// <param name="config">Specifies data collector configuration</param>
    /// <param name="channel">Specifies the related channel object</param>
    /// <returns>Actor properties</returns>
    public static Props CreateProps(ActorSystem sys, DataCollectorConfig config, TelegramChannel channel)
    {
        // The dependency resolver supplies the IServiceProvider constructor argument, while config
        // and channel are passed through as the remaining arguments.
        return DependencyResolver.For(sys).Props<TelegramChannelActor>(config, channel);
    }
}
