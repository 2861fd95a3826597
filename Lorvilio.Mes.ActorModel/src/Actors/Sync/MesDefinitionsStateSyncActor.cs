/*
 * An Akka actor that reacts to a periodic timer tick by pushing locally flagged device, unit and
 * reading-definition records to a remote sync service, then deleting remote copies of records
 * marked for removal. Pushes run in device, unit, reading-definition order and removals run in the
 * reverse order. Each step opens its own database context, handles rows oldest first and saves its
 * changes once at the end.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Definitions;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Sync;

public class MesDefinitionsStateSyncActor : ReceiveActor, IWithTimers
{
    /// <summary>
    /// Created in the constructor and owned by the actor; the three resolved services live in it
    /// until PostStop disposes it.
    /// </summary>
    private readonly IServiceScope _scope;
    private readonly ILoggingAdapter _log = Context.GetLogger();
    /// <summary>
    /// The same key starts the timer in PreStart and cancels it in AroundPostStop.
    /// </summary>
    private readonly string _timerKey = "easy_mes_sqlite_sync_timer_definitions";

    private readonly MesConfig _config;
    private readonly MesDbConfig _mesDbConfig;
    private readonly IMesStateSyncService _syncService;
    
    /// <summary>
    /// Akka assigns this because the actor implements IWithTimers, so it is not set during
    /// construction.
    /// </summary>
    public ITimerScheduler Timers { get; set; } = null!;

    public MesDefinitionsStateSyncActor(IServiceProvider sp)
    {
        _scope = sp.CreateScope();
        _config = _scope.ServiceProvider.GetRequiredService<MesConfig>();
        _mesDbConfig = _scope.ServiceProvider.GetRequiredService<MesDbConfig>();
        _syncService = _scope.ServiceProvider.GetRequiredService<IMesStateSyncService>();
        ReceiveAsync<AttemptEasyMesSync>(HandleAttemptEasyMesSyncAsync);
    }
    
    /// <summary>
    /// ReceiveAsync holds later messages until this handler finishes, so timer ticks queue up and
    /// passes never overlap.
    /// </summary>
    private async Task HandleAttemptEasyMesSyncAsync(AttemptEasyMesSync message)
    {
        //Order hack:
        await SyncAsync<MesDeviceEntity, MesDeviceStateSyncDto>();
        await SyncAsync<MesUnitEntity, MesUnitStateSyncDto>();
        await SyncAsync<MesReadingDefEntity, MesReadingDefStateSyncDto>();
        
        await RemoveAsync<MesReadingDefEntity, MesReadingDefStateSyncDto>();
        await RemoveAsync<MesUnitEntity, MesUnitStateSyncDto>();
        await RemoveAsync<MesDeviceEntity, MesDeviceStateSyncDto>();
    }

    private async Task SyncAsync<TEntity, TDto>()
        where TEntity : class, IStateSyncEntity, IEntity
        where TDto: class,IStateSyncDtoBase
    {
        string sName = typeof(TEntity).Name;
        string dName = typeof(TDto).Name;

        _log.Debug($"Start state sync '{sName}' => '{dName}'");

        try
        {
            await using var db = new MesDbContext(_mesDbConfig.Provider, _mesDbConfig.ConnectionString);
            // Only rows still flagged for sync are loaded.
            var entities = await db.Set<TEntity>().Where(x => x.Sync == true).ToListAsync();

            _log.Debug($"Will sync state for {entities.Count} entities '{sName}' => '{dName}'");
            // The first failure stops the loop. Rows handled before it are still saved below, and
            // the rest keep Sync true, so the next tick retries them.
            foreach (var entity in entities.OrderBy(x => x.Timestamp))
            {
                try
                {
                    var dto = MapperProvider.Instance.Mapper.Map<TDto>(entity);
                    var remoteId = await _syncService.SyncAsync(dto);
                    // A purged row that is not marked for removal is deleted locally after a
                    // successful push. Any other row keeps the returned remote id and leaves the
                    // sync queue. A row with Remove set thus gains a RemoteId here, which lets
                    // RemoveAsync pick it up.
                    if (entity is { Purge: true, Remove: false })
                    {
                        db.Remove(entity);
                    }
                    else
                    {
                        entity.RemoteId = remoteId;    
                        entity.Sync = false;
                    }
                }
                catch (Exception e)
                {
                    _log.Error(e, $"Can not sync state entity '{sName}' => '{dName}'");
                    break;
                }
            }

            // One save commits the updates and deletions of all rows processed before any break.
            await db.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _log.Error(e, $"Can not sync state entity '{sName}' => '{dName}'");
        }
        
        _log.Debug($"Sync state completed '{sName}' => '{dName}'");
    }
    
    private async Task RemoveAsync<TEntity, TDto>()
        where TEntity : class, IStateSyncEntity, IEntity
        where TDto: class,IStateSyncDtoBase
    {
        string sName = typeof(TEntity).Name;
        string dName = typeof(TDto).Name;

        _log.Debug($"Start remote remove sync '{sName}' => '{dName}'");

        try
        {
            await using var db = new MesDbContext(_mesDbConfig.Provider, _mesDbConfig.ConnectionString);
            // Rows marked for removal but never given a remote id are left untouched.
            var entities = await db.Set<TEntity>().Where(x => x.Remove == true && x.RemoteId != null).ToListAsync();

            _log.Debug($"Will remove remote records for {entities.Count} entities '{sName}' => '{dName}'");
            foreach (var entity in entities.OrderBy(x => x.Timestamp))
            {
                try
                {
                    // The local row is deleted only after the remote delete returns without
                    // throwing.
                    var result = await _syncService.DeleteAsync<TDto>(entity.RemoteId!.Value);
                    db.Remove(entity);
                }
                catch (Exception e)
                {
                    _log.Error(e, $"Can not sync state entity '{sName}' => '{dName}'");
                    break;
                }
            }

            await db.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _log.Error(e, $"Can not sync state entity '{sName}' => '{dName}'");
        }
        
        _log.Debug($"Sync state completed '{sName}' => '{dName}'");
    }


    protected override void PreStart()
    {
        // A missing config gives 5000 ms, and so does a configured value of 0 or -1. A value such
        // as 2000 is kept as it is.
        int interval = _config?.EasyThingsSync.IntervalInMilliseconds ?? 5000;
        interval = interval <= 0 ? 5000 : interval;
        var tInterval = TimeSpan.FromMilliseconds(interval);
        // The first pass runs 10 ms after start; later passes follow at the interval.
        var tStart = TimeSpan.FromMilliseconds(10);
        Timers?.StartPeriodicTimer(_timerKey, new AttemptEasyMesSync(),
            tStart, tInterval);
    }
    
    protected override void PostStop()
    {
        // This also disposes the services resolved from the scope.
        _scope?.Dispose();
    }

    public override void AroundPostStop()
    {
        // Cancelling the timer before base stop handling keeps it from posting further ticks.
        Timers?.Cancel(_timerKey);
        base.AroundPostStop();
    }
    
    /// <summary>
    /// The dependency resolver supplies the IServiceProvider that the constructor needs.
    /// </summary>
    public static Props CreateProps(ActorSystem sys)
        => DependencyResolver.For(sys).Props<MesDefinitionsStateSyncActor>();
}
