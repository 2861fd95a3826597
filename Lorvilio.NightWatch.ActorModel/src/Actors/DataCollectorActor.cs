/*
 * Runs one data collector at a time for a tenant and instance and turns its readings into Akka
 * messages for the event stream and, when configured, a remote MES actor. A start message stops
 * any running collector, builds a new one from the configuration, attaches handlers to its three
 * events and awaits background collection. Readings from both background and on-demand events go
 * through ProcessDataReadingResult, which publishes a data message and, depending on the device
 * model and the change tracker, a reading event. Status, on-demand read and cycle update messages
 * are answered from the current collector. AroundPostStop stops the collector before PostStop
 * disposes the service scope.
 */
using System.Collections.Concurrent;
using Akka;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using NModbus;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.LibPlc;
using Lorvilio.NightWatch.DataCollector.Modbus;
using Lorvilio.NightWatch.DataCollector.MqBroker;
using Lorvilio.NightWatch.DataCollector.OpcUa;
using Lorvilio.NightWatch.DataCollector.Simens;
using Lorvilio.NightWatch.DataCollector.Simulation;
using Lorvilio.NightWatch.DataCollector.SerialCom;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Messages;

namespace Lorvilio.NightWatch.ActorModel.Actors
{
    /// <summary>
    /// Built through CreateProps, so Akka.DependencyInjection supplies the IServiceProvider that
    /// the constructor needs.
    /// </summary>
    public class DataCollectorActor : ReceiveActor
    {
        #region Class variables
        
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        /// <summary>
        /// Null whenever no collection is running; the status and read handlers branch on this.
        /// </summary>
        private IDataCollector _dc;
        private IActorRef _parent;
        /// <summary>
        /// Created once per actor instance; services resolved from it stay in use until PostStop
        /// disposes it.
        /// </summary>
        private readonly IServiceScope _scope;
        /// <summary>
        /// Created once in the constructor, so its state carries over when a later start message
        /// replaces the collector; it is cleared only in PostStop.
        /// </summary>
        private DataReadingChangeTracker _dataChangeTracker;
        private ActorSystem _sys;
        private readonly MesConfig _mesConfig;
        private readonly NightWatchAppSettings _nwSettings;
        private readonly INightWatchLogger _nwLogger;
        private readonly ReadingPayloadCache _readingCache;
        private readonly IActorRef _self;
        /// <summary>
        /// Resolved once in PreStart and null if the MES config is invalid or resolution fails, in
        /// which case nothing is sent remotely.
        /// </summary>
        private IActorRef _remoteMesActor;
        private readonly IUntypedActorContext _context;
        /// <summary>
        /// Taken from the last start message and not reset by StopDataCollection; stays Guid.Empty
        /// until the first start.
        /// </summary>
        private Guid _tenantId;
        private Guid _instanceId;
        /// <summary>
        /// Null while stopped, so read responses then get a null TimeZoneOffset through the
        /// null-conditional call.
        /// </summary>
        private DataCollectorConfig _dcConfig;
        #endregion

        public DataCollectorActor(IServiceProvider sp)
        {
            // GetService returns null for unregistered services, which later code allows for with
            // null checks on the settings and the reading cache.
            _scope = sp.CreateScope();
            _sys = Context.System;
            
            //Extract required services from the scope
            _mesConfig = _scope.ServiceProvider.GetService<MesConfig>();
            _nwSettings = _scope.ServiceProvider.GetService<NightWatchAppSettings>();
            _nwLogger = _scope.ServiceProvider.GetService<INightWatchLogger>();
            _readingCache = _scope.ServiceProvider.GetService<ReadingPayloadCache>();

            _dataChangeTracker = new DataReadingChangeTracker(_nwLogger);
            // Captured here because Context is only available while the actor processes a message,
            // but the publish methods also run from collector event handlers.
            _self = Context.Self;
            _context = Context;

            //DataCollectorActor will receive these messages
            ReceiveAsync<StartDataCollectionMessage>(HandleStartDataCollectionMessageAsync);
            ReceiveAsync<ReadDataFromDataCollectorRequest>(HandleReadDataFromDataCollectorRequestAsync);
            Receive<DataCollectorActorStatusRequest>(HandleDataCollectorActorStatusRequest);
            Receive<CycleUpdateMessage>(HandleCycleUpdateMessage);
        }

        /// <summary>
        /// Every branch ends in a reply to Sender, so a caller using Ask always gets an answer;
        /// SupportOnDemandData is false both when no collector runs and when the collector cannot
        /// read on demand.
        /// </summary>
        private async Task HandleReadDataFromDataCollectorRequestAsync(ReadDataFromDataCollectorRequest message)
        {
            ReadDataFromDataCollectorResponse response = null;
            if (_dc == null)
            {
                response = new ReadDataFromDataCollectorResponse
                {
                    SupportOnDemandData = false
                };
            }
            else if (!_dc.SupportOnDemandData)
            {
                _log.Debug("On demand data read not supported by data collector type " + _dc.GetType().Name);
                response = new ReadDataFromDataCollectorResponse
                {
                    SupportOnDemandData = false
                };
            }
            else
            {
                // ReceiveAsync suspends the mailbox until this read finishes, so no other message
                // runs concurrently with it.
                // A failed read still answers, with no Result.
                List<DataReadingResult> readingResult = null;
                try
                {
                    // On an exception readingResult stays null, and the response is still built
                    // with tenant, device and offset data.
                    readingResult = await _dc.ReadData(message.DeviceUid, message.UnitUid, message.SignalTypes);
                }
                catch (Exception e)
                {
                    _log.Error(e, $"On demand data read failed. TenantId={_tenantId}");
                }
                response = new ReadDataFromDataCollectorResponse
                {
                    SupportOnDemandData = _dc.SupportOnDemandData,
                    TenantId = _tenantId,
                    InstanceId = _instanceId,
                    DeviceUid = message.DeviceUid,
                    UnitUid = message.UnitUid,
                    Result = readingResult,
                    TimeZoneOffset = _dcConfig?.GetTimeZoneOffset(message.DeviceUid)
                };
                
            }
            
            Sender.Tell(response);
        }
        
        /// <summary>
        /// The two branches cover null and non-null, so the reply is NotStarted or Subscribed and
        /// never Unknown.
        /// </summary>
        private void HandleDataCollectorActorStatusRequest(DataCollectorActorStatusRequest message)
        {
            DataCollectorActorStatuses s = DataCollectorActorStatuses.Unknown;
            if(_dc == null)
            {
                s = DataCollectorActorStatuses.NotStarted;
            }
            else if(_dc != null)
            {
                s = DataCollectorActorStatuses.Subscribed;
            }

            var response = new DataCollectorActorStatusResponse
            {
                Status = s
            };
            
            Sender.Tell(response);
        }

        private void HandleCycleUpdateMessage(CycleUpdateMessage message)
        {
            // Only a non-null, empty list returns here; with a null message or null WorkOrders the
            // lifted comparison is false, so execution continues with a null payload.
            if (message?.WorkOrders?.Count <= 0)
            {
                _log.Debug($"{nameof(DataCollectorActor)}: Skip external work order message. No items exist inside the message. TenantId={_tenantId}");
                return;
            }
            
            _log.Info($"{nameof(DataCollectorActor)}: Cycles will be updated. TenantId={_tenantId}");
            
            //Filter external work order messages
            var externalPayload = message?.WorkOrders?.Where(x => x.Unit.TenantId == _tenantId)
                .Where(x => x.Unit.InstanceId == _instanceId)
                .ToList();
            
            //Update collector cycle definitions
            _dc?.UpdateCycles(externalPayload);

            //If this collector is controlled remotely then dispatch the message to other actor which is controlling
            if (_remoteMesActor != null)
            {
                _log.Info($"{nameof(DataCollectorActor)}: Forward cycle update message to remote Mes Coordinator actor. TenantId={_tenantId}");
                // The whole unfiltered message is forwarded, and Forward keeps the original
                // sender.
                _remoteMesActor.Forward(message);
            }
        }

        /// <summary>
        /// Returns early when nothing runs, so both the start handler and AroundPostStop can call
        /// it unconditionally.
        /// </summary>
        private void StopDataCollection()
        {
            if(_dc == null)
                return;

            _log.Info($"Will stop data collection. TenantId={_tenantId}");

            //Unregister from data collector events
            _dc.OnError -= _dc_OnError;
            // Handlers are detached before Dispose, so events the collector raises while shutting
            // down no longer reach the publish methods.
            _dc.OnBackgroundDataReceive -= _dc_OnBackgroundDataReceive;
            _dc.OnDemandDataReceive -= _dc_OnDemandDataReceive;

            _dc.Dispose();

            _dc = null;

            _parent = Context.Parent;
            
            //Reset state variables
            _dcConfig = null;

            _log.Info($"Stopped data collection. TenantId={_tenantId}");
        }

        private async Task HandleStartDataCollectionMessageAsync(StartDataCollectionMessage message)
        {
            // Stopping first means a second start message replaces the running collector rather
            // than adding another.
            StopDataCollection();
            
            _dcConfig = message.Config;
            
            var logger = _scope.ServiceProvider.GetService<INightWatchLogger>();
            var modbusLogger = _scope.ServiceProvider.GetService<IModbusLogger>();
            _tenantId = message.Config.TenantId;
            _instanceId = message.Config.InstanceId;
            
            _log.Info("Will start data collection. TenantId={tenantId}. InstanceId={instanceId}", _tenantId, _instanceId);

            //Select data collector according to incoming config message
            if (_nwSettings?.Simulation == true)
            {
                if (_nwSettings.StressTest?.Enabled == true)
                {
                    message.Config.PrepareForStressTest(_nwSettings.StressTest);
                }
                
                _dc = new SimulationDataCollector(message.Config, logger);
            }
            else if (message.Config.Type == DataCollectorTypes.ModbusTcp)
            {
                _dc = new ModbusDataCollector(message.Config,
                    message.DataCollectIntervalOverrideInSeconds, logger, modbusLogger);
            }
            else if (message.Config.Type == DataCollectorTypes.OpcUA)
            {
                _dc = new OpcUaDataCollector(message.Config, logger, message.DataCollectIntervalOverrideInSeconds);
            }
            else if (message.Config.Type == DataCollectorTypes.IoBox)
            {
                var firstDev = message.Config?.DeviceGroups?.SelectMany(x => x.Devices).FirstOrDefault();
                _dc = new IoBoxDataCollector(message.Config, logger);
            }
            else if (message.Config.Type == DataCollectorTypes.SerialCom)
            {
                var firstDev = message.Config?.DeviceGroups?.SelectMany(x => x.Devices).FirstOrDefault();
                _dc = new SerialComDataCollector(message.Config, logger);
            }
            else if (message.Config.Type == DataCollectorTypes.PlcS7)
            {
                _dc = new PlcDataCollector(message.Config, message.DataCollectIntervalOverrideInSeconds, logger);
            }
            else if (message.Config.Type == DataCollectorTypes.LibPlc)
            {
                _dc = new LibPlcDataCollector(message.Config, message.DataCollectIntervalOverrideInSeconds, logger);
            }
            else if (message.Config.Type == DataCollectorTypes.MqBroker)
            {
                _dc = new MqDataCollector(message.Config, logger);
            }
            else
            {
                // Config and ids already point to the new message, but _dc stays null because the
                // previous collector was stopped above.
                _log.Error(
                    $"Can not start data collection. Configuration type '{message.Config.Type}' is not supported. TenantId={_tenantId}");
                return;
            }

            //Register to collector events
            _dc.OnError += _dc_OnError;
            _dc.OnBackgroundDataReceive += _dc_OnBackgroundDataReceive;
            _dc.OnDemandDataReceive += _dc_OnDemandDataReceive;
            
            // The mailbox stays suspended until this await completes, so status and read requests
            // sent meanwhile are handled afterwards.
            await _dc.CollectInBackground();
            _log.Info($"Started data collection. TenantId={_tenantId}");
        }

        private void PublishCollectorDataReadingEvent(DataReadingResult args)
        {
            _log.Debug($"Publishing collector data reading event. DeviceName={args.DeviceName}, DeviceUid={args.DeviceUid}, DataCount={args.Readings?.Count}, CreatedOn: {args.CreatedOn}. TenantId={_tenantId}");
            
            //Publish collector event so that this bubbles up in actor tree and Core MES can be controlled remotely
            var ev = new CollectorDataReceivedEvent(args);
            // Setting Sender to this actor lets event stream subscribers and the remote actor
            // reply to it.
            ev.Sender = _self;
            _sys.EventStream.Publish(ev);

            //If remote mes actor is set, send data directly to remote actor
            if (_remoteMesActor != null)
            {
                _remoteMesActor.Tell(ev, _self);
            }
        }

        private void PublishCollectorDataMessage(DataReadingResult args)
        {
            _log.Debug($"Publishing collector data reading message. DeviceName={args.DeviceName}, DeviceUid={args.DeviceUid}, DataCount={args.Readings?.Count}, CreatedOn: {args.CreatedOn}. TenantId={_tenantId}");
            
            // The cache payload and the published message are built from argsCopy; args supplies
            // only the tenant, instance, version and time zone offset.
            var argsCopy = args.Copy();
            if (_readingCache != null)
            {
                var rp = argsCopy.Readings.TransformReadingPayload(
                    args.TenantId, 
                    args.InstanceId, 
                    args.Version,
                    args.TimeZoneOffset);
                _readingCache?.UpdateCache(rp);
            }
            
            //Publish collector data
            var ev = new CollectorDataMessage(argsCopy);
            ev.Sender = _self;
            _sys.EventStream.Publish(ev);

            //If remote mes actor is set, send data directly to remote actor
            if (_remoteMesActor != null)
            {
                _remoteMesActor.Tell(ev, _self);
            }
        }

        private void _dc_OnBackgroundDataReceive(object sender, DataReadingResult args)
        {
            ProcessDataReadingResult(args);
        }

        private void _dc_OnDemandDataReceive(object sender, DataReadingResult args)
        {
            ProcessDataReadingResult(args);
        }

        /// <summary>
        /// Every reading yields a data message. Subscription-model devices also always yield a
        /// reading event. Other devices go through the change tracker, so a reading whose values
        /// have not changed produces only the data message and a debug log.
        /// </summary>
        private void ProcessDataReadingResult(DataReadingResult input)
        {
            PublishCollectorDataMessage(input);
            if (input.DeviceUsesSubscriptionModel)
            {
                PublishCollectorDataReadingEvent(input);
                return;
            }
            
            var filteredDataReadingResult = _dataChangeTracker.Process(input);
            if (filteredDataReadingResult?.Readings?.Count > 0)
            {
                PublishCollectorDataReadingEvent(filteredDataReadingResult);
            }
            else
            {
                _log.Debug($"{nameof(ProcessDataReadingResult)}: No data change detected. Will not publish collector data reading event. DeviceName={input.DeviceName}, DeviceUid={input.DeviceUid}, TenantId={_tenantId}");
            }                        
        }

        private void PrepareRemoteMesActor()
        {
            // Without a valid remote config, _remoteMesActor stays null and all publishing stays
            // local.
            if (_mesConfig?.IsValidRemoteMesConfig != true)
            {
                _log.Debug("PrepareRemoteMesActor: Core MES remote configuration is not valid. Skipping remote Core MES actor preperation");
                return;    
            }

            try
            {
                var mesAddress = _context.ActorSelection(_mesConfig.MesRemoteActorPath);
                // Blocks PreStart for up to one second while the path resolves; a timeout or
                // missing actor lands in the catch and is not retried here.
                _remoteMesActor = mesAddress.ResolveOne(TimeSpan.FromMilliseconds(1000)).GetAwaiter().GetResult();
            }
            catch(Exception e)
            {
                _log.Error(e, $"Can not prepare remote MES actor. TenantId={_tenantId}");
            }
        }

        protected override void PreStart()
        {
            // Cycle updates published by any actor on the event stream reach
            // HandleCycleUpdateMessage through this subscription.
            _sys.EventStream.Subscribe<CycleUpdateMessage>(_self);
            PrepareRemoteMesActor();

            base.PreStart();
        }

        private void _dc_OnError(object sender, DataCollectorError args)
        {            
            _log.Error($"Data collection error. TenantId={_tenantId}. {args}");
        }

        public override void AroundPostStop()
        {         
            // Runs before base.AroundPostStop calls PostStop, so the collector is disposed before
            // the scope and tracker are cleaned up.
            StopDataCollection();

            base.AroundPostStop();
        }

        protected override void PostStop()
        {
            _dataChangeTracker?.Clear();
            _scope?.Dispose();
        }

        public static Props CreateProps(ActorSystem sys)
        {
            // The resolver builds Props that create the actor with constructor arguments from the
            // actor system's configured service provider.
            return DependencyResolver.For(sys).Props<DataCollectorActor>();
        }
    }
}
