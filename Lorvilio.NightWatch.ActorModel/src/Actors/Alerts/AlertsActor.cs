/*
 * Turns one start message carrying a collector configuration into a set of child evaluator actors,
 * one for each enabled alert and each qualifying device alert. Each child is subscribed to the
 * actor system's event stream: general alert evaluators receive CollectorDataReceivedEvent and
 * device evaluators receive CollectorDataMessage. A dependency-injection scope is opened when the
 * actor is constructed and disposed when it stops.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Configuration;


namespace Lorvilio.NightWatch.ActorModel.Actors.Alerts
{
    public class AlertsActor : ReceiveActor
    {
        private readonly IServiceScope? _scope;
        private readonly ILoggingAdapter _log = Context.GetLogger();
        private DataCollectorConfig? _config;
        public AlertsActor(IServiceProvider sp)
        {
            _scope = sp.CreateScope();
            Receive<StartAlertEvaluationMessage>(HandleStartAlertEvaluationMessage);
        }


        /// <summary>
        /// Ends the scope opened in the constructor, so it lives exactly as long as the actor.
        /// </summary>
        protected override void PostStop()
        {
            _scope?.Dispose();
        }
        private void HandleStartAlertEvaluationMessage(StartAlertEvaluationMessage message)
        {
            // Stored first because both creation methods read the configuration from this field
            // rather than from the message.
            _config = message.Config;
            CreateAlertEvaluators();
            CreateDeviceAlertEvaluators();
        }

        private void CreateAlertEvaluators()
        {
            if (_config == null)
            {
                _log.Error("Can not create alert evaluators, config is null");
                return;
            }
            foreach (var alert in _config.Alerts.Where(x => x.Enabled))
            {
                var props = AlertEvaluatorActor.CreateProps(Context.System, _config, alert);
                // Child names embed alert.Uid, and Akka rejects a second live child with the same
                // name, so Uids must be unique and the start message should arrive only once.
                var alertEvaluator = Context.ActorOf(props, $"alertevaluator_{alert.Uid}");
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(alertEvaluator);
            }
        }
        private void CreateDeviceAlertEvaluators()
        {
            if (_config == null)
            {
                _log.Error("Can not create device alert evaluators, config is null");
                return;
            }
            // Flattens groups, devices and their enabled alerts into pairs, ordered by device Uid,
            // so children are created in that order.
            var alerts =
                from deviceGroup in _config.DeviceGroups
                from device in deviceGroup.Devices
                from alert in device.Alerts()
                where alert.Enabled
                orderby device.Uid
                select new { alert, device };

            foreach (var alertDevice in alerts)
            {
                var alert = alertDevice.alert;
                var device = alertDevice.device;
                // A null or non-positive tracking duration or evaluation interval skips the alert,
                // e.g. TrackDurationInSeconds 60 with EvalIntervalInSeconds 0 is skipped.
                if (alert.TrackDurationInSeconds == null || alert.TrackDurationInSeconds <= 0 || alert.EvalIntervalInSeconds == null || alert.EvalIntervalInSeconds <= 0)
                {
                    _log.Debug("Alert for device '{deviceName}' ({deviceUid}) - ({alertTriggerWhen}) will not be evaluated. Device alert does not have any channels/sinks and track or evaluation duration is not greater than 0", device.Name, device.Uid, alert.TriggerWhen);
                    continue;
                }

                var props = DeviceAlertEvaluatorActor.CreateProps(Context.System, _config, device, alert);
                var alertEvaluator = Context.ActorOf(props, $"devicealertevaluator_{alert.Uid}");
                Context.System.EventStream.Subscribe<CollectorDataMessage>(alertEvaluator);
            }
        }

        public static Props CreateProps(ActorSystem sys)
        {
            // Builds Props through the DI resolver so the constructor receives the service
            // provider.
            return DependencyResolver.For(sys).Props<AlertsActor>();
        }
    }
}
