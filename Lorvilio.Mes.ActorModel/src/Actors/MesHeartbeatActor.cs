/*
 * Sends a periodic heartbeat for one tenant and instance through MesSystemStatusProcessor.
 * PreStart starts a timer that sends MesHeartbeatMessage to the actor itself, and each of these
 * messages calls HeartbeatAsync. On stop, the timer is cancelled first, and then the DI scope and
 * the processor are disposed.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.ActorModel.Processors;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.ActorModel.Actors;

public class MesHeartbeatActor : ReceiveActor, IWithTimers
{
    readonly ILoggingAdapter _log = Context.GetLogger();

    private readonly Guid _tenantId;
    private readonly Guid _instanceId;
    private readonly int _heartbeatInterval;
    private readonly IServiceScope _scope;
    private readonly string _timerKey;
    private readonly MesSystemStatusProcessor _mesStatusProcessor;

    public ITimerScheduler Timers { get; set; }

    public MesHeartbeatActor(IServiceProvider sp, MesConfig mesConfig)
    {
        _scope = sp.CreateScope();
        _timerKey = $"timer_key_heartbeat";
        _tenantId = mesConfig.TenantId;
        _instanceId = mesConfig.InstanceId;
        // A missing or non-positive interval falls back to 1000 ms: null or -5 gives 1000, while
        // 5000 stays 5000.
        _heartbeatInterval = mesConfig.HeartbeatIntervalInMilliseconds is null or <= 0 ? 1000 : mesConfig.HeartbeatIntervalInMilliseconds.Value;

        _mesStatusProcessor = _scope.ServiceProvider.GetRequiredService<MesSystemStatusProcessor>();

        ReceiveAsync<MesHeartbeatMessage>(ProcessMesHeartbeatMessage);
    }

    async Task ProcessMesHeartbeatMessage(MesHeartbeatMessage message)
    {
        try
        {
            _log.Debug($"CoreMes Heartbeat on {NwTimeService.UtcNow}");
            await _mesStatusProcessor.HeartbeatAsync(_tenantId, _instanceId);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Error on CoreMes Heartbeat on {NwTimeService.UtcNow}");
        }
    }

    protected override void PreStart()
    {
        try
        {
            Timers?.StartPeriodicTimer(_timerKey, new MesHeartbeatMessage(), TimeSpan.FromMilliseconds(_heartbeatInterval));
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"MES Heartbeat actor can not start timer for heartbeat. TenantId={_tenantId}");
            // Rethrowing makes the actor fail to start instead of running with no heartbeat.
            throw;
        }
    }

    protected override void PostStop()
    {
        _scope?.Dispose();
        _mesStatusProcessor?.Dispose();
    }

    public override void AroundPostStop()
    {
        // The timer is cancelled before base.AroundPostStop runs PostStop, so no tick is left
        // scheduled once the scope is disposed.
        Timers?.Cancel(_timerKey);
        base.AroundPostStop();
    }

    public static Props CreateProps(ActorSystem sys, MesConfig config)
    {
        // The config is passed as an explicit constructor argument, and the IServiceProvider comes
        // from the DI resolver.
        return DependencyResolver.For(sys).Props<MesHeartbeatActor>(config);
    }
}
