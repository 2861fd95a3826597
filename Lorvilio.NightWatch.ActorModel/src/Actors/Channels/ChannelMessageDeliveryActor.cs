/*
 * Builds one child actor for each distinct, enabled channel definition in a configuration message,
 * and routes reading and device alert messages to the child that matches each message's channel
 * Uid. A CreateChannelsMessage stores the configuration, and the five Create methods read it. Each
 * one filters the enabled items, drops duplicates by a transport-specific key and skips items
 * whose key is blank. For each remaining item it spawns a child named after its type and Uid and
 * records the child in a Uid-keyed map. Alerts that arrive before any channels exist find an empty
 * map and are logged and dropped.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.ActorModel.Actors.Channels
{
    public class ChannelMessageDeliveryActor : ReceiveActor
    {
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        /// <summary>
        /// Created from the injected provider in the constructor and disposed in PostStop, so its
        /// lifetime matches this actor's.
        /// </summary>
        private readonly IServiceScope _scope;
        /// <summary>
        /// Stays null until a CreateChannelsMessage arrives; every Create method checks it before
        /// reading channel lists.
        /// </summary>
        private DataCollectorConfig? _config;
        /// <summary>
        /// Maps a channel definition's Uid to its child actor. Only the Create methods write to it,
        /// and both delivery handlers read it to pick a target.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IActorRef> _channelActors = new ConcurrentDictionary<Guid, IActorRef>();

        /// <summary>
        /// Only the three message types registered here are handled; anything else is unhandled by
        /// this actor.
        /// </summary>
        public ChannelMessageDeliveryActor(IServiceProvider sp)
        {
            this._scope = sp.CreateScope();

            this.Receive<CreateChannelsMessage>(this.HandleCreateChannelsMessage);
            this.Receive<DeliverReadingAlertMessageToChannel>(this.HandleDeliverReadingAlertMessage);
            this.Receive<DeliverDeviceAlertMessageToChannel>(this.HandleDeliverDeviceAlertMessage);
        }

        private void HandleCreateChannelsMessage(CreateChannelsMessage message)
        {
            // Stored before the Create calls because they read the field rather than the message.
            // A null Config makes each of them log an error and return.
            _config = message.Config;
            this.CreateTelegramChannels();
            this.CreateSmtpChannels();
            this.CreateWebHookChannels();
            this.CreateEventGridChannels();
            this.CreateMSTeamsChannels();
        }

        /// <summary>
        /// Checks run in order: a null message, then an empty alert list, then an unknown Uid, then
        /// a null entry. The message is forwarded only if every check passes.
        /// </summary>
        private void HandleDeliverReadingAlertMessage(DeliverReadingAlertMessageToChannel message)
        {
            if (message == null)
            {
                _log.Debug(GetType().Name + " - Null message received");
                return;
            }

            // A message with no alerts is dropped here, so children never receive empty batches.
            if (message.Alerts.HasItems() == false)
            {
                _log.Debug(GetType().Name + " - Message does not contain any alerts");
                return;
            }

            var channelUid = message.ChannelUid;

            // An unknown Uid is dropped. This happens for every Uid until CreateChannelsMessage is
            // processed, and for definitions that deduplication or a blank key left out.
            if (!this._channelActors.ContainsKey(channelUid))
            {
                _log.Debug($"{this.GetType().Name} - {channelUid} not registered!");
                return;
            }


            var actorRef = this._channelActors[channelUid];
            if (actorRef == null)
            {
                _log.Debug(GetType().Name + " - Message does not contain any alerts created");
                return;
            }
            // Forward keeps the original sender, so any reply from the child goes to whoever sent
            // the alert, not to this actor.
            actorRef.Forward(message);
        }

        /// <summary>
        /// Device-alert counterpart of HandleDeliverReadingAlertMessage, with the same guards and
        /// the same lookup by ChannelUid.
        /// </summary>
        private void HandleDeliverDeviceAlertMessage(DeliverDeviceAlertMessageToChannel message)
        {
            if (message == null)
            {
                _log.Debug(GetType().Name + " - Null message received");
                return;
            }

            if (message.Alerts.HasItems() == false)
            {
                _log.Debug(GetType().Name + " - Message does not contain any alerts");
                return;
            }

            // find channel
            var channelUid = message.ChannelUid;

            if (!this._channelActors.ContainsKey(channelUid))
            {
                _log.Debug($"{this.GetType().Name} - {channelUid} not registered!");
                return;
            }


            var actorRef = this._channelActors[channelUid];
            if (actorRef == null)
            {
                _log.Debug(GetType().Name + " - Message does not contain any alerts created");
                return;
            }
            actorRef.Forward(message);
        }

        private void CreateTelegramChannels()
        {
            _log.Info("Creating Telegram channel actors");
            if (this._config == null)
            {
                _log.Error( "Can no create Telegram channels. Configuration is null");
                return;
            }
            // Returns early when no Telegram item is enabled, including when the list is empty.
            if (this._config.TelegramChannels.Any(x=>x.Enabled) == false)
            {
                _log.Info("No Telegram channel definitions found in configuration. Will not create Telegram channel actors");
                return;
            }

            // DistinctBy keeps the first enabled item for each token. For example, enabled items
            // with Uids A then B that share a token create only A's actor, and alerts sent to B
            // are logged as not registered.
            var items = this._config.TelegramChannels
                .Where(x => x.Enabled)
                .DistinctBy(x => x.AccessToken);
            foreach (var item in items)
            {
                // A blank token is skipped after deduplication, so no actor exists for that item's
                // Uid.
                if (string.IsNullOrWhiteSpace(item.AccessToken) == false)
                {
                    var props = TelegramChannelActor.CreateProps(Context.System, this._config, item);
                    // The child name contains the Uid, so each registered definition gets its own
                    // named child under this actor.
                    var actorRef = Context.ActorOf(props, $"TelegramChannelActor_{item.Uid}");
                    var key = item.Uid;
                    // Overwrites an existing entry for the Uid; otherwise adds a new one. Either
                    // way the map holds the latest child for that Uid.
                    if (this._channelActors.ContainsKey(key))
                    {
                        this._channelActors[key] = actorRef;
                    }
                    else
                    {
                        this._channelActors.TryAdd(key, actorRef);
                    }

                    this._log.Info("Created Telegram channel : " + item.Name);
                }
                
            } // end foreach
        }

        private void CreateSmtpChannels()
        {
            _log.Info("Creating SMTP channel actors");
            if (this._config == null)
            {
                _log.Error("Can no create SMTP channels. Configuration is null");
                return;
            }
            // Returns early when no SMTP item is enabled.
            if (this._config.SmtpChannels.Any(x => x.Enabled) == false)
            {
                _log.Info("No SMTP channel definitions found in configuration. Will not create SMTP channel actors");
                return;
            }

            // Duplicates are found by an anonymous type, which compares HostName, Port, Username
            // and Password by value. Two items that differ only in name or recipients therefore
            // share one actor, owned by whichever comes first.
            var items = this._config.SmtpChannels
                .Where(x => x.Enabled)
                .DistinctBy(x => new { x.HostName, x.Port, x.Username, x.Password });
            foreach (var item in items)
            {
                // Only the host name is checked for blankness; port and credentials are passed
                // through to the child as they are.
                if (string.IsNullOrWhiteSpace(item.HostName) == false)
                {
                    var props = SmtpChannelActor.CreateProps(Context.System, this._config, item);
                    var actorRef = Context.ActorOf(props, $"SmtpChannelActor_{item.Uid}");
                    var key = item.Uid;
                    // Same overwrite-or-add registration as for Telegram.
                    if (this._channelActors.ContainsKey(key))
                    {
                        this._channelActors[key] = actorRef;
                    }
                    else
                    {
                        this._channelActors.TryAdd(key, actorRef);
                    }

                    this._log.Info("Created SMTP channel : " + item.Name);
                }

            } // end foreach
        }

        private void CreateWebHookChannels()
        {
            _log.Info("Creating WebHook channel actors");
            if (this._config == null)
            {
                _log.Error("Can no create WebHook channels. Configuration is null");
                return;
            }
            // Returns early when no WebHook item is enabled.
            if (this._config.WebHookChannels.Any(x => x.Enabled) == false)
            {
                _log.Info("No WebHook channel definitions found in configuration. Will not create WebHook channel actors");
                return;
            }

            // Enabled WebHook items are deduplicated by TargetEndpoint; later items with the same
            // endpoint get no actor.
            var items = this._config.WebHookChannels
                .Where(x => x.Enabled)
                .DistinctBy(x => x.TargetEndpoint);
            foreach (var item in items)
            {
                // Items with a blank endpoint are skipped.
                if (string.IsNullOrWhiteSpace(item.TargetEndpoint) == false)
                {
                    var props = WebHookChannelActor.CreateProps(Context.System, this._config, item);
                    var actorRef = Context.ActorOf(props, $"WebHookActor_{item.Uid}");
                    var key = item.Uid;
                    if (this._channelActors.ContainsKey(key))
                    {
                        this._channelActors[key] = actorRef;
                    }
                    else
                    {
                        this._channelActors.TryAdd(key, actorRef);
                    }

                    this._log.Info("Created WebHook channel : " + item.Name);
                }

            } // end foreach
        }

        private void CreateMSTeamsChannels()
        {
            _log.Info("Creating MSTeams channel actors");
            if (this._config == null)
            {
                _log.Error("Can no create MSTeams channels. Configuration is null");
                return;
            }
            // Returns early when no MSTeams item is enabled.
            if (this._config.MSTeamsChannels.Any(x => x.Enabled) == false)
            {
                _log.Info("No MSTeams channel definitions found in configuration. Will not create MSTeams channel actors");
                return;
            }

            // Items are deduplicated by IncomingWebhookConnection, keeping the first enabled item
            // for each connection.
            var items = this._config.MSTeamsChannels
                .Where(x => x.Enabled)
                .DistinctBy(x => x.IncomingWebhookConnection);
            foreach (var item in items)
            {
                // Items with a blank connection are skipped.
                if (string.IsNullOrWhiteSpace(item.IncomingWebhookConnection) == false)
                {
                    var props = MSTeamsChannelActor.CreateProps(Context.System, this._config, item);
                    var actorRef = Context.ActorOf(props, $"MSTeamsActor_{item.Uid}");
                    var key = item.Uid;
                    if (this._channelActors.ContainsKey(key))
                    {
                        this._channelActors[key] = actorRef;
                    }
                    else
                    {
                        this._channelActors.TryAdd(key, actorRef);
                    }

                    this._log.Info("Created MSTeams channel : " + item.Name);
                }

            } // end foreach
        }


        private void CreateEventGridChannels()
        {
            _log.Info("Creating EventGrid channel actors");
            if (this._config == null)
            {
                _log.Error("Can no create EventGrid channels. Configuration is null");
                return;
            }
            // Returns early when no EventGrid item is enabled.
            if (this._config.EventGridChannels.Any(x => x.Enabled) == false)
            {
                _log.Info("No EventGrid channel definitions found in configuration. Will not create EventGrid channel actors");
                return;
            }

            // Items are deduplicated by AccessKey, so enabled topics that share a key get a single
            // actor.
            var items = this._config.EventGridChannels
                .Where(x => x.Enabled)
                .DistinctBy(x => x.AccessKey);
            foreach (var item in items)
            {
                // Items with a blank AccessKey are skipped.
                if (string.IsNullOrWhiteSpace(item.AccessKey) == false)
                {
                    var props = EventGridChannelActor.CreateProps(Context.System, this._config, item);
                    var actorRef = Context.ActorOf(props, $"EventGridChannelActor_{item.Uid}");
                    var key = item.Uid;
                    if (this._channelActors.ContainsKey(key))
                    {
                        this._channelActors[key] = actorRef;
                    }
                    else
                    {
                        this._channelActors.TryAdd(key, actorRef);
                    }

                    this._log.Info("Created EventGrid channel : " + item.Name);
                }

            } // end foreach
        }

        /// <summary>
        /// Clears the routing map and disposes the scope created in the constructor.
        /// </summary>
        protected override void PostStop()
        {
            this._channelActors?.Clear();
            this._scope?.Dispose();
        }

        /// <summary>
        /// Resolves Props through the Akka dependency resolver, which supplies the IServiceProvider
        /// the constructor needs.
        /// </summary>
        public static Props CreateProps(ActorSystem sys)
        {
            return DependencyResolver.For(sys).Props<ChannelMessageDeliveryActor>();
        }

    } // end class
} // end ns
