using HttpStandIn;
using Lorvilio.Mes;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Events;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Backend.Tests.Mes.MesTestHost;

namespace Backend.Tests.Mes
{
    // MES state services over the EasyMes API stores (DataStoreType EasyMesApi), against the
    // EasyMes stand-in on loopback; what the API received is read back from its recorder.
    public class EasyMesApiStoreTests : IAsyncLifetime
    {
        private WebApplication _app;
        private ServiceProvider _sp;
        private readonly Guid _unit = Guid.NewGuid();

        public async Task InitializeAsync()
        {
            (_app, var url) = await StartStandInAsync();
            _sp = Build(EasyMesConfig(url));
        }

        public async Task DisposeAsync()
        {
            await _sp.DisposeAsync();
            await _app.DisposeAsync();
        }

        private T Get<T>() => _sp.GetRequiredService<T>();

        private List<RecordedRequest> Received(string path) => _app.Services.GetRequiredService<Recorder>().For(path);

        [Fact]
        public async Task Stoppage_start_and_end_go_to_the_api_with_one_cached_token_and_the_tenant_header()
        {
            var service = Get<StoppageStateService>();
            var stop = Guid.NewGuid();

            // Value 1 matches StopStartValue and 0 matches StopEndValue from MesTestHost.Reading.
            // The end comes two minutes after the start.
            Assert.True(await service.ProcessStoppageStartAsync(Reading(_unit, stop, NwSignalTypes.STOP, 1d, T0)));
            Assert.True(await service.ProcessStoppageEndAsync(Reading(_unit, stop, NwSignalTypes.STOP, 0d, T0.AddMinutes(2))));

            var store = Get<IStoppageDataStore>();
            // After the end, no stoppage stays open for the unit.
            Assert.Empty(await store.GetUnfinishedStoppagesAsync(Tenant, Instance, _unit));
            var ended = Received("/api/app/core-mes-stoppage-data/slice").Single(r => r.Method == "PUT");
            // Two minutes is 120000 milliseconds, so the PUT body must carry that duration for the
            // ended slice.
            Assert.Contains("120000", ended.Body);
            // A single token request across all the calls shows the token is cached.
            Assert.Single(Received("/connect/token"));
            Assert.All(Received("/api/app/"), r => Assert.Equal((Tenant.ToString(), true), (r.Headers["X-Tenant-Id"], r.Headers["Authorization"].StartsWith("Bearer token-mes-"))));
        }

        [Fact]
        public async Task Alerts_work_orders_and_test_production_are_written_and_read_back_through_the_api()
        {
            var signal = Guid.NewGuid();
            var alerts = Get<AlertStateService>();
            Lorvilio.Mes.Model.Dto.Alert.MesAlertDto ended = null;
            // The ended alert is captured from the event so it can be read back by id.
            alerts.AlertSignalEnded += (_, a) => ended = a;
            await alerts.ProcessAlertSignalStart(Reading(_unit, signal, NwSignalTypes.ALERT_SIGNAL, 1d, T0), true);
            // The end comes 30 seconds after the start, so the stored duration checked below is
            // 30000 ms.
            Assert.True(await alerts.ProcessAlertSignalEnd(Reading(_unit, signal, NwSignalTypes.ALERT_SIGNAL, 0d, T0.AddSeconds(30)), true));

            var orders = Get<WorkOrderStateService>();
            var orderNo = Guid.NewGuid();
            var finished = new List<Lorvilio.Mes.Model.Dto.WorkOrder.MesWorkOrderDto>();
            orders.Finished += (_, o) => finished.Add(o);
            await orders.ProcessOrderSignal(Reading(_unit, orderNo, NwSignalTypes.WORK_ORDER_NO, "WO-1", T0), true, null);
            // A second order number on the same signal, five minutes later, finishes WO-1 with
            // 300000 ms and leaves WO-2 unfinished.
            await orders.ProcessOrderSignal(Reading(_unit, orderNo, NwSignalTypes.WORK_ORDER_NO, "WO-2", T0.AddMinutes(5)), true, null);

            var testProduction = Get<TestProductionStateService>();
            await testProduction.ProcessSignalStart(Reading(_unit, SignalConsts.TestProductionReadingDefId, NwSignalTypes.TEST_PROD, 1d, T0));
            // Read between start and end, while the test-production signal is still open.
            var open = await Get<ITestProductionDataStore>().GetSignalStartAsync(new() { TenantId = Tenant, InstanceId = Instance, UnitUid = _unit });
            await testProduction.ProcessSignalEnd(Reading(_unit, SignalConsts.TestProductionReadingDefId, NwSignalTypes.TEST_PROD, 0d, T0.AddMinutes(4)));

            Assert.Equal(30_000, (await Get<IAlertDataStore>().GetByIdAsync(ended.Id)).DurationMilliseconds);
            var first = await Get<IWorkOrderDataStore>().GetByIdAsync(finished.Single().Id);
            Assert.Equal(("WO-1", 300_000d), (first.OrderNo, first.DurationMilliseconds));
            Assert.Equal("WO-2", (await Get<IWorkOrderDataStore>().GetAnyUnfinishedAsync(Tenant, Instance)).Single(o => o.UnitUid == _unit).OrderNo);
            Assert.True(open.Value);
            Assert.Equal(240_000, (await Get<ITestProductionDataStore>().GetByIdAsync(open.Id)).DurationMilliseconds);
        }

        [Fact]
        public async Task Counters_heartbeat_definitions_and_ping_go_to_the_api()
        {
            var counter = Guid.NewGuid();
            // Two counter values five minutes apart, 100 and then 130, so the last slice has value
            // 30 (130 minus 100) and previous value 100.
            await Get<ICounterSliceStateService>().SaveSlicesAsync(new() { Reading(_unit, counter, NwSignalTypes.COUNT, 100d, T0) }, T0, null, true);
            await Get<ICounterSliceStateService>().SaveSlicesAsync(new() { Reading(_unit, counter, NwSignalTypes.COUNT, 130d, T0.AddMinutes(5)) }, T0.AddMinutes(5), null, true);
            await Get<CounterStatusStateService>().SaveAllAsync(new() { Reading(_unit, counter, NwSignalTypes.COUNT, 130d, T0.AddMinutes(5)) });
            var systemStatus = Get<MesSystemStatusStateService>();
            await systemStatus.PerformStartAsync(Tenant, Instance);
            await systemStatus.HeartbeatAsync(Tenant, Instance);
            var definitions = Get<IDefinitionsDataStore>();
            var device = new DataReadingResult { TenantId = Tenant, InstanceId = Instance, DeviceUid = Guid.NewGuid(), DeviceName = "press", Readings = new() };

            Assert.True(await definitions.SaveAsync(device));
            // The same device is saved twice, yet only one definitions request is expected below.
            Assert.True(await definitions.SaveAsync(device));
            Assert.True(await Get<IPingService>().PingAsync());

            var last = await Get<ICounterSliceDataStore>().GetLastAsync(new() { TenantId = Tenant, InstanceId = Instance, UnitUid = _unit, ReadingDefUid = counter, MeasurementUnit = "pcs" });
            Assert.Equal((30d, 100d), (last.Value, last.PrevValue));
            var status = await Get<ICounterStatusDataStore>().GetAsync(new() { TenantId = Tenant, InstanceId = Instance, UnitUid = _unit, ReadingDefUid = counter });
            Assert.Equal(130d, status.CurrentValue);
            Assert.NotNull(await systemStatus.GetLastHeartbeatAsync(Tenant, Instance));
            Assert.Single(Received("/api/app/wems-definitions/device"));
        }
    }
}
