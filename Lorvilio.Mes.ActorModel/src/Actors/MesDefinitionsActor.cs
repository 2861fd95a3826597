/*
 * Saves device definitions to the definitions data store from three kinds of message: collector
 * data events, loaded configuration events and MQ reading messages. Each one ends in
 * IDefinitionsDataStore.SaveAsync. The store comes from a DI scope that is created when the actor
 * is built and kept until PostStop disposes it. The handlers are registered with ReceiveAsync, so
 * Akka finishes each save before the actor takes its next message.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading.Tasks;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.ActorModel.Commons.Events;

namespace Lorvilio.Mes.ActorModel.Actors;

public class MesDefinitionsActor : ReceiveActor, IWithTimers
{
    readonly ILoggingAdapter _log = Context.GetLogger();

    private readonly IServiceScope _scope;
    private readonly IDefinitionsDataStore _mesDefStore;
    private readonly IActorRef _self;
    public ITimerScheduler Timers { get; set; }

    public MesDefinitionsActor(IServiceProvider sp)
    {
        _scope = sp.CreateScope();
        _mesDefStore = _scope.ServiceProvider.GetRequiredService<IDefinitionsDataStore>();
        _self = Self;

        ReceiveAsync<CollectorDataReceivedEvent>(HandleCollectorDataReceivedEventAsync);
        ReceiveAsync<ConfigLoadedEvent>(HandleDataCollectorConfigLoadedEventAsync);
        ReceiveAsync<MqDataReadingMessage>(HandleMqDataReadingMessageAsync);
    }

    async Task HandleCollectorDataReceivedEventAsync(CollectorDataReceivedEvent message)
    {
        _log.Debug($"Will save definitions from data readings to Core Mes data store");
        await _mesDefStore.SaveAsync(message.Payload);
        _log.Debug($"Completed saving definitions from data readings to Core Mes data store");
    }

    async Task HandleDataCollectorConfigLoadedEventAsync(ConfigLoadedEvent message)
    {
        // A config event that carries no config is ignored rather than saved.
        if (message.Config is null)
        {
            return;
        }

        _log.Debug($"Will save definitions from configuration to Core Mes data store");
        await _mesDefStore.SaveAsync(message.Config);
        _log.Debug($"Completed saving definitions from configuration to Core Mes data store");
    }
    
    async Task HandleMqDataReadingMessageAsync(MqDataReadingMessage message)
    {
        // A null message, a null payload and an empty payload all give a length of 0, so nothing
        // is saved in any of these cases.
        if ((message?.Payload?.Length ?? 0) <= 0)
        {
            return;
        }
        
        _log.Debug($"Will save definitions from configuration to Core Mes data store");
        
        // Readings without a device model are dropped. The rest are saved one at a time, each
        // awaited before the next, so a save that throws ends the loop and leaves the later models
        // unsaved.
        var definitions = message.Payload.Where(x => x.DeviceModel != null)
            .Select(x => x.DeviceModel);
        
        foreach (var d in definitions)
        {
            await _mesDefStore.SaveAsync(d);
        }
        
        _log.Debug($"Completed saving definitions from configuration to Core Mes data store");
    }

    protected override void PostStop()
    {
        _scope?.Dispose();
    }

    public static Props CreateProps(ActorSystem sys)
    {
        // The resolver supplies the IServiceProvider constructor argument from the application's
        // DI container.
        return DependencyResolver.For(sys).Props<MesDefinitionsActor>();
    }
}
