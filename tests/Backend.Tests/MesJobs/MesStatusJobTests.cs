/*
 * Starts one MES line and checks three things in order. The system status goes online and its
 * heartbeat keeps advancing. The configured device, unit and reading definitions reach the MES
 * store, and a deleted device is written again when a reading arrives. The data collector actor
 * reports itself subscribed.
 */
using Akka.Actor;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Backend.Tests.MesJobs;

// System status and heartbeat; definitions into the MES store (from the configuration and from
// readings); the collector's status for MES' on-demand reads.
public class MesStatusJobTests
{
    [Fact]
    public async Task The_start_is_recorded_with_heartbeats_and_the_line_definitions_come_from_configuration_and_readings()
    {
        await using var line = new MesLineHost();
        await line.StartAsync();

        await line.Until(db => db.SystemStatuses.Any(s => s.IsOnline && s.HeartbeatOnUtc != null));
        // Each call opens a new context and reads untracked, so it sees the current heartbeat;
        // Single requires exactly one system status row.
        DateTimeOffset? Heartbeat() { using var db = line.Db(); return db.SystemStatuses.AsNoTracking().Single().HeartbeatOnUtc; }
        var first = Heartbeat();
        await line.Until(_ => Heartbeat() > first);

        await line.Until(db => db.Devices.Any(d => d.Uid == line.Device) && db.Units.Any(u => u.Uid == MesLineHost.Unit)
                               && db.ReadingDefinitions.Count(r => r.TenantId == line.Tenant) == 13);   // 12 and the undefined stoppage
        using (var db = line.Db())
        {
            // All devices are removed directly in the store, to check that the line writes its
            // device again from a later reading and not only at start.
            db.Devices.RemoveRange(db.Devices);
            db.SaveChanges();
        }
        await line.Until(db => db.Devices.Any(d => d.Uid == line.Device), () => line.Publish("Count", 1));

        // The collector actor is resolved by path and asked for its status directly over Akka.
        var collector = await line.System.ActorSelection("/user/nightwatch_coordinator/data_collector").ResolveOne(TimeSpan.FromSeconds(5));
        var status = await collector.Ask<DataCollectorActorStatusResponse>(new DataCollectorActorStatusRequest(), TimeSpan.FromSeconds(5));
        Assert.Equal(DataCollectorActorStatuses.Subscribed, status.Status);
    }
}
