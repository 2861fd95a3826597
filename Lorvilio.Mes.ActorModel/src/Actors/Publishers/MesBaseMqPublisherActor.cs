/*
 * Base actor for broker publishers, where subclasses supply connecting, closing and publishing for
 * one broker. The constructor opens a DI scope and registers two async handlers. PreStart
 * subscribes the actor to BrokerPublishMessageBase on the system event stream, so any such message
 * published there reaches it. It also starts a periodic timer whose CheckMqBrokerConnectionMessage
 * calls StartMqClient, keeping the connection up between publishes. On stop, the timer is
 * cancelled, the actor unsubscribes and the client is closed before the scope is disposed in
 * PostStop.
 */
using Akka.Actor;
using Akka.Event;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Brokers;

namespace Lorvilio.Mes.ActorModel.Actors.Publishers;

public abstract class MesBaseMqPublisherActor : ReceiveActor, IWithTimers
{
    protected readonly ILoggingAdapter _log = Logging.GetLogger(Context);
    protected readonly MesConfig _mesConfig;
    protected readonly IServiceScope _scope;
    protected readonly IActorRef _self;
    private string _timerKey = "mes_redis_publisher_actor_conn";

    public MesBaseMqPublisherActor(IServiceProvider sp, MesConfig config)
    {
        _scope = sp.CreateScope();
        _mesConfig = config;
        _self = Self;
        ReceiveAsync<CheckMqBrokerConnectionMessage>(HandleCheckMqBrokerConnectionMessage);
        ReceiveAsync<BrokerPublishMessageBase>(HandleBrokerPublishMessage);
    }

    public ITimerScheduler Timers { get; set; }
    protected abstract Task HandleBrokerPublishMessage(BrokerPublishMessageBase message);

    protected abstract Task StartMqClient();
    protected abstract Task CloseMqClient();

    private async Task HandleCheckMqBrokerConnectionMessage(CheckMqBrokerConnectionMessage obj)
    {
        await StartMqClient();
    }


    protected override void PreStart()
    {
        Context.System.EventStream.Subscribe<BrokerPublishMessageBase>(_self);

        // With no config or no interval set, the check runs every 5 seconds; the first check fires
        // after 10 ms, so the connection is opened right after start.
        var intervalInSec = TimeSpan.FromSeconds(_mesConfig?.Publisher.CheckConnectionIntervalInSeconds ?? 5);
        var startDelay = TimeSpan.FromMilliseconds(10);

        // Akka assigns Timers to IWithTimers actors, and a timer started under an existing key
        // replaces the earlier one.
        Timers?.StartPeriodicTimer(_timerKey, new CheckMqBrokerConnectionMessage(), startDelay, intervalInSec);
        base.PreStart();
    }

    /// <summary>
    /// CloseMqClient is waited for before base.AroundPostStop runs.
    /// </summary>
    public override void AroundPostStop()
    {
        Timers?.Cancel(_timerKey);

        Context.System.EventStream.Unsubscribe<BrokerPublishMessageBase>(_self);
        try
        {
            CloseMqClient().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // The failure is only logged, so base.AroundPostStop and then PostStop still run and
            // the scope is still disposed.
            _log.Error(ex, "Closing the broker client failed");
        }

        base.AroundPostStop();
    }

    protected override void PostStop()
    {
        _scope?.Dispose();
    }
}
