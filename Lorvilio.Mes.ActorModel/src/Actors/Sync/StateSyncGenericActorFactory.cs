/*
 * Builds Akka Props for a StateSyncGenericActor closed over one entity and DTO type, whose
 * constructor dependencies come from the actor system's service provider.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Sync;

public static class StateSyncGenericActorFactory
{
    public static Props CreateProps<TEntity, TDto>(ActorSystem sys)
        where TEntity : class, IStateSyncEntity, IEntity
        where TDto : class, IStateSyncDtoBase
    {
        return DependencyResolver.For(sys).Props<StateSyncGenericActor<TEntity, TDto>>();
    }
}
