/*
 * Runs the collection of one config. CollectInBackground starts a DeviceLoopAsync task per enabled
 * device and, for push devices, a bounded channel with worker tasks. StopBackgroundCollection
 * cancels the shared token, completes the channels, awaits all tasks and then stops the push
 * sources. A polling pass goes through CollectDeviceAsync: ReadDeviceAsync under
 * ExecuteWithRetryAsync, then CreateReadings, ApplyResiduals and ComputeExpressions. Pushed values
 * go from EnqueueRawData to PushWorkerAsync, which caches variable readings in _lastVariables for
 * the device loop's expressions. Per-device evaluators and script contexts are shared between
 * tasks under a per-device lock, and results leave only through the events.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.WorkOrder;
using Lorvilio.NightWatch.Scripting;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.DataCollector.Commons
{
    /// <summary>
    /// Shared part of the data collectors. It walks the enabled devices, units and reading
    /// definitions of the config, turns raw values into readings (scaling, arrays, variant values),
    /// computes expressions and advanced methods, adds residuals, runs the undefined-stoppage
    /// generator and raises the IDataCollector events.
    /// A polling collector overrides <see cref="ReadDeviceAsync"/>, which is called once per device
    /// and interval (and for on-demand reads). A push collector returns true from
    /// <see cref="IsPushSource"/>, connects in <see cref="ConnectPushSourceAsync"/> and hands what
    /// arrives to <see cref="EnqueueRawData"/>; its interval then drives expressions, stoppage
    /// evaluation and reconnect checks.
    /// </summary>
    public abstract class DataCollectorBase : IDataCollector
    {
        protected readonly DataCollectorConfig _config;
        protected readonly INightWatchLogger _log;
        protected readonly DataCollectorSettings _settings;
        /// <summary>
        /// Seconds; a positive value replaces every device's poll interval in GetInterval.
        /// </summary>
        protected readonly int? _intervalOverrideInSeconds;

        /// <summary>
        /// Basic expression evaluators fetched per device by AddOrGet, reused across passes and
        /// disposed in Dispose.
        /// </summary>
        private readonly ExpressionEvaluatorManager _expressions;
        private readonly DeviceCodeEvaluatorManager _codeEvaluators;
        /// <summary>
        /// One script context per device, created lazily by ComputeExpressions and disposed in
        /// Dispose.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, NwScriptContext> _scriptContexts = new();
        /// <summary>
        /// Lock objects per device that serialise ComputeExpressions. A background pass and an
        /// on-demand read of the same device can run it at once and would otherwise mix variables
        /// in the shared evaluators.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, object> _deviceLocks = new();
        /// <summary>
        /// Filled only in the constructor, for enabled devices that opt in while the config-wide
        /// switch is on; UpdateCycles and EvaluateUndefinedStoppages look generators up by device
        /// uid.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, UndefinedStoppageSignalGenerator> _stoppageGenerators = new();
        /// <summary>
        /// Latest variable reading per device and reading definition, written by the push workers
        /// and read by DeviceLoopAsync to compute push expressions. Entries are overwritten and
        /// never removed.
        /// </summary>
        private readonly ConcurrentDictionary<(Guid DeviceUid, Guid ReadingDefUid), DataReading> _lastVariables = new();
        /// <summary>
        /// One bounded channel per push device, present only between CollectInBackground and
        /// StopBackgroundCollection, so EnqueueRawData drops values outside that window.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Channel<List<RawDataItem>>> _channels = new();
        /// <summary>
        /// Device loops and push workers of the current run, awaited and cleared on stop.
        /// </summary>
        private readonly List<Task> _loops = new();
        private CancellationTokenSource _cts;
        /// <summary>
        /// Token of the current run, kept for EnqueueRawData, which receives no token from its
        /// caller.
        /// </summary>
        private CancellationToken _collectToken;

        public bool IsCollecting { get; set; }

        public virtual bool SupportOnDemandData => true;

        public event DataReadingEventHandler OnBackgroundDataReceive;
        public event DataReadingEventHandler OnDemandDataReceive;
        public event ErrorHandler OnError;

        /// <summary>
        /// The logger is scoped to the concrete collector type. The expression and code evaluator
        /// managers are created here and live until Dispose.
        /// </summary>
        protected DataCollectorBase(DataCollectorConfig config, INightWatchLogger logger, int? intervalOverrideInSeconds = null)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());
            _intervalOverrideInSeconds = intervalOverrideInSeconds;
            _expressions = new ExpressionEvaluatorManager(config, _log);
            _codeEvaluators = new DeviceCodeEvaluatorManager(_log);

            if (_config.UseUndefinedStoppageGenerator)
            {
                // EnabledDevices reads _config, so _config must be assigned above before this loop
                // runs.
                foreach (var device in EnabledDevices.Where(d => d.UseUndefinedStoppageGenerator))
                {
                    _stoppageGenerators[device.Uid] = new UndefinedStoppageSignalGenerator();
                }
            }
        }

        /// <summary>
        /// _settings is set only by this constructor. With the other constructor it stays null, and
        /// CollectInBackground then falls back to a channel capacity of 10.
        /// </summary>
        protected DataCollectorBase(DataCollectorSettings settings)
            : this(settings.Config, settings.Logger, settings.DataPollingIntervalOverrideInSeconds)
        {
            _settings = settings;
        }

        #region Hooks for the collectors

        /// <summary>
        /// Polling: reads the given (non-expression) readings of one device once. A failed reading
        /// goes to <see cref="ReadingFailed"/>; any other exception fails the pass and is retried
        /// per <see cref="RetryPolicy"/>.
        /// </summary>
        protected virtual Task<List<RawDataItem>> ReadDeviceAsync(Device device, List<(Unit Unit, ReadingDefinition ReadingDef)> readings, CancellationToken ct)
            => Task.FromResult(new List<RawDataItem>());

        /// <summary>
        /// True for a device whose values arrive by themselves (subscriptions, brokers).
        /// </summary>
        protected virtual bool IsPushSource(Device device) => false;

        /// <summary>
        /// Push: connects or subscribes one device. Called when collection starts and again on every
        /// interval, so it must return at once when already connected; throw to have it retried.
        /// </summary>
        protected virtual Task ConnectPushSourceAsync(Device device, CancellationToken ct) => Task.CompletedTask;

        /// <summary>
        /// Called for each enabled push device after all loops have ended; its exceptions are
        /// logged, not rethrown.
        /// </summary>
        protected virtual Task StopPushSourceAsync(Device device) => Task.CompletedTask;

        /// <summary>
        /// The override in seconds if set, else the device's poll interval.
        /// </summary>
        protected virtual TimeSpan GetInterval(Device device)
        {
            // A null or non-positive override is ignored, because the lifted comparison null > 0
            // is false. For example, an override of 30 gives 30 s, and a device interval of 0 or
            // less gives 5000 ms.
            if (_intervalOverrideInSeconds > 0) return TimeSpan.FromSeconds(_intervalOverrideInSeconds.Value);

            return TimeSpan.FromMilliseconds(device.PollIntervalInMilliseconds > 0 ? device.PollIntervalInMilliseconds : 5000);
        }

        /// <summary>
        /// Retries of a failed pass (polling) or connect (push); null means no retry.
        /// </summary>
        protected virtual NwRetryPolicyBase RetryPolicy => null;

        /// <summary>
        /// Copied into every result and every reading.
        /// </summary>
        protected virtual bool IsSimulation => false;

        /// <summary>
        /// Push: hands values of one device to its bounded channel, drained by
        /// Device.EffectiveNumberOfRawDataProcessTasks workers. Waits while the channel is full;
        /// dropped when the device is not collecting.
        /// </summary>
        protected void EnqueueRawData(Device device, List<RawDataItem> items)
        {
            // Without a channel, the device is not collecting or not a push source, so the values
            // are dropped silently. The non-blocking TryWrite covers the usual case; only a full
            // channel falls through to the blocking write.
            if (items is not { Count: > 0 } || !_channels.TryGetValue(device.Uid, out var channel)) return;
            if (channel.Writer.TryWrite(items)) return;

            try
            {
                // Blocks the calling thread until a worker frees space (FullMode.Wait), which
                // slows down the push source. Cancellation or a completed channel at stop ends the
                // wait, and these items are dropped.
                channel.Writer.WriteAsync(items, _collectToken).AsTask().GetAwaiter().GetResult();
            }
            catch (Exception ex) when (ex is OperationCanceledException or ChannelClosedException)
            {
            }
        }

        /// <summary>
        /// Reports a failed reading. With Device.DiscardAllOnError this throws
        /// DiscardAllOnErrorException and the whole pass of the device is dropped.
        /// </summary>
        protected void ReadingFailed(Device device, Unit unit, ReadingDefinition rd, Exception ex)
        {
            // Unit and reading definition may be null; string interpolation then renders them as
            // empty text.
            RaiseError(DataCollectorError.FromException(ex, $"Can not read {rd} of {unit} on {device}", device.Uid, unit?.Uid, rd?.Uid));
            // Called after the error is raised, so the failure is reported even when the whole
            // pass is then discarded.
            device.ShouldBreakOnDiscardAllOnError(_log, $"Device={device}, Reading={rd}.");
        }

        protected void RaiseError(DataCollectorError error)
        {
            // Logs first and then notifies subscribers; an exception from a subscriber propagates
            // to the caller.
            _log.Error(error.Exception, error.Message);
            OnError?.Invoke(this, error);
        }

        protected async Task<T> ExecuteWithRetryAsync<T>(Func<Task<T>> action, NwRetryPolicyBase policy, CancellationToken ct)
        {
            // attempt counts the failures so far. With RetryCount 2 the action runs at most three
            // times, and the third failure propagates because the filter no longer matches. A null
            // policy gives zero retries. A DiscardAllOnErrorException, or any failure after
            // cancellation, is never retried.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return await action();
                }
                catch (Exception ex) when (ex is not DiscardAllOnErrorException && !ct.IsCancellationRequested && attempt < (policy?.RetryCount ?? 0))
                {
                    // policy cannot be null here, because the filter requires attempt <
                    // RetryCount, which is false for a null policy. Math.Max keeps a negative
                    // delay from Task.Delay, where -1 waits forever and other negatives throw;
                    // cancelling during the delay throws out of the method.
                    _log.Error(ex, $"Attempt {attempt + 1} failed. Retry in {policy.RetryDelayMilliseconds} ms");
                    await Task.Delay(Math.Max(0, policy.RetryDelayMilliseconds), ct);
                }
            }
        }

        /// <summary>
        /// Covers devices of all groups, with null groups or device lists treated as empty. It is
        /// re-evaluated on every access.
        /// </summary>
        protected IEnumerable<Device> EnabledDevices =>
            (_config.DeviceGroups ?? new List<DeviceGroup>()).SelectMany(g => g.Devices ?? new List<Device>()).Where(d => d.Enabled);

        /// <summary>
        /// Flattens unit groups, units and their enabled reading definitions, with null lists
        /// treated as empty; each call builds a new list.
        /// </summary>
        protected static List<(Unit Unit, ReadingDefinition ReadingDef)> EnabledReadings(Device device) =>
            (from ug in device.UnitGroups ?? new List<UnitGroup>()
             from u in ug.Units ?? new List<Unit>()
             from rd in u.ReadingDefinitions ?? new List<ReadingDefinition>()
             where rd.Enabled == true
             select (u, rd)).ToList();

        #endregion

        #region Background collection

        /// <summary>
        /// The flag is set before any await, so a second call during startup returns at once.
        /// </summary>
        public virtual async Task CollectInBackground()
        {
            if (IsCollecting) return;

            IsCollecting = true;
            _cts = new CancellationTokenSource();
            _collectToken = _cts.Token;
            var ct = _collectToken;

            foreach (var device in EnabledDevices.ToList())
            {
                if (IsPushSource(device))
                {
                    // Capacity counts batches (lists of items), not single items; writers wait
                    // while the channel is full.
                    var channel = Channel.CreateBounded<List<RawDataItem>>(new BoundedChannelOptions(_settings?.ChannelCapacity ?? 10) { FullMode = BoundedChannelFullMode.Wait });
                    _channels[device.Uid] = channel;
                    // Workers start before the connect, so values that arrive during the connect
                    // already have readers.
                    for (var i = 0; i < device.EffectiveNumberOfRawDataProcessTasks; i++)
                    {
                        _loops.Add(Task.Run(() => PushWorkerAsync(device, channel.Reader, ct)));
                    }

                    // Connect failures are reported, not thrown, so the remaining devices still
                    // start; the device loop retries the connect on each later interval.
                    await ConnectPushSourceWithRetryAsync(device, ct);
                }

                // Every device gets a loop, push devices included, to drive expressions, stoppage
                // evaluation and reconnects.
                _loops.Add(Task.Run(() => DeviceLoopAsync(device, ct)));
            }
        }

        public virtual async Task StopBackgroundCollection()
        {
            if (!IsCollecting) return;

            IsCollecting = false;
            // Cancel first so loops and workers stop waiting. Then complete the channels, so that
            // ReadAllAsync also ends in workers that have not yet observed the cancellation.
            _cts?.Cancel();
            foreach (var channel in _channels.Values) channel.Writer.TryComplete();

            try
            {
                // A loop task ending by cancellation surfaces here as OperationCanceledException
                // and is ignored; any other exception propagates out of the stop.
                await Task.WhenAll(_loops);
            }
            catch (OperationCanceledException)
            {
            }

            _loops.Clear();
            _channels.Clear();

            // EnabledDevices is re-read here, so the stop calls go to the push devices enabled at
            // stop time.
            foreach (var device in EnabledDevices.Where(IsPushSource))
            {
                try
                {
                    await StopPushSourceAsync(device);
                }
                catch (Exception ex)
                {
                    _log.Error(ex, $"Can not stop push source. Device={device}");
                }
            }

            _cts?.Dispose();
            _cts = null;
        }

        /// <summary>
        /// Polling devices are read; push devices are reconnected if needed and their expressions
        /// computed from the latest variables. Undefined stoppages are evaluated either way.
        /// </summary>
        private async Task DeviceLoopAsync(Device device, CancellationToken ct)
        {
            var push = IsPushSource(device);
            var first = true;
            while (!ct.IsCancellationRequested)
            {
                var started = Stopwatch.GetTimestamp();
                try
                {
                    DataReadingResult result;
                    if (push)
                    {
                        // Skipped on the first pass, because CollectInBackground has just
                        // attempted the connect.
                        if (!first) await ConnectPushSourceWithRetryAsync(device, ct);
                        // Push devices are not polled; their expressions are computed from this
                        // device's cached variable readings.
                        result = NewResult(device, ComputeExpressions(device, _lastVariables.Where(kv => kv.Key.DeviceUid == device.Uid).Select(kv => kv.Value).ToList()), false);
                        EvaluateUndefinedStoppages(device, result);
                    }
                    else
                    {
                        result = await CollectDeviceAsync(device, null, null, false, ct);
                    }

                    // Only results with readings are raised; a failed polling pass returns null
                    // and raises nothing here.
                    if (result?.Readings?.Count > 0) OnBackgroundDataReceive?.Invoke(this, result);
                }
                catch (Exception ex) when (!ct.IsCancellationRequested)
                {
                    RaiseError(DataCollectorError.FromException(ex, $"Data collection failed. Device={device}", device.Uid));
                }

                first = false;
                // The pass duration is subtracted so that passes start about one interval apart.
                // With a 5 s interval and a 1.2 s pass the loop waits 3.8 s; a pass longer than
                // the interval starts the next one at once.
                var wait = GetInterval(device) - Stopwatch.GetElapsedTime(started);
                try
                {
                    if (wait > TimeSpan.Zero) await Task.Delay(wait, ct);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }

        private async Task PushWorkerAsync(Device device, ChannelReader<List<RawDataItem>> reader, CancellationToken ct)
        {
            try
            {
                // Several workers may drain the same channel, so batches of one device can be
                // processed concurrently and out of order.
                await foreach (var items in reader.ReadAllAsync(ct))
                {
                    try
                    {
                        var readings = CreateReadings(device, items);
                        var residuals = ApplyResiduals(device, readings);
                        // Cached after residuals are added and before residual readings are
                        // removed, so expressions see the adjusted values and can also use
                        // residual variables.
                        foreach (var r in readings.Where(r => IsVariable(device, r))) _lastVariables[(device.Uid, r.ReadingDefUid)] = r;
                        if (!device.PublishResidualValues) readings.RemoveAll(residuals.Contains);

                        var result = NewResult(device, readings, false);
                        EvaluateUndefinedStoppages(device, result);
                        if (result.Readings.Count > 0) OnBackgroundDataReceive?.Invoke(this, result);
                    }
                    catch (Exception ex)
                    {
                        // A failing batch is reported, and the worker goes on with the next one.
                        RaiseError(DataCollectorError.FromException(ex, $"Can not process data. Device={device}", device.Uid));
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task ConnectPushSourceWithRetryAsync(Device device, CancellationToken ct)
        {
            try
            {
                // Wraps the connect in a Task<bool> so that the generic retry helper can be
                // reused.
                await ExecuteWithRetryAsync(async () => { await ConnectPushSourceAsync(device, ct); return true; }, RetryPolicy, ct);
            }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                RaiseError(DataCollectorError.FromException(ex, $"Can not connect. Device={device}", device.Uid));
            }
        }

        public void UpdateCycles(List<MesExternalWorkOrderPayload> workOrders)
        {
            if (workOrders == null) return;

            foreach (var kv in _stoppageGenerators)
            {
                // Each generator gets only the work orders whose unit belongs to its device; null
                // orders or units drop out through the null-conditional checks.
                kv.Value.UpdateCyclesFromWorkOrder(workOrders.Where(wo => wo?.Unit?.DeviceUid == kv.Key).ToList());
            }
        }

        private void EvaluateUndefinedStoppages(Device device, DataReadingResult result)
        {
            _stoppageGenerators.TryGetValue(device.Uid, out var generator);
            generator.EvaluateUndefinedStoppages(result);
        }

        #endregion

        #region On demand

        public Task CollectOnDemand(Device device) => CollectOnDemandAsync(device, null);

        /// <summary>
        /// An unknown or disabled device uid is ignored.
        /// </summary>
        public Task CollectOnDemand(Guid deviceUid, Guid? unitUid = null)
        {
            var device = EnabledDevices.FirstOrDefault(d => d.Uid == deviceUid);
            return device == null ? Task.CompletedTask : CollectOnDemandAsync(device, unitUid);
        }

        /// <summary>
        /// Devices are read one after another, not in parallel.
        /// </summary>
        public async Task CollectOnDemand()
        {
            foreach (var device in EnabledDevices.ToList()) await CollectOnDemandAsync(device, null);
        }

        /// <summary>
        /// One result with the device's readings of the unit and signal types asked for (all when
        /// null); empty when the device is unknown or on-demand reads are not supported.
        /// </summary>
        public async Task<List<DataReadingResult>> ReadData(Guid deviceUid, Guid? unitUid = null, List<string> signalTypes = null)
        {
            var device = EnabledDevices.FirstOrDefault(d => d.Uid == deviceUid);
            if (device == null || !SupportOnDemandData) return new List<DataReadingResult>();

            // No cancellation token is passed, so an on-demand read runs to its end, retries
            // included.
            var result = await CollectDeviceAsync(device, unitUid, signalTypes, true, CancellationToken.None);
            return result == null ? new List<DataReadingResult>() : new List<DataReadingResult> { result };
        }

        private async Task CollectOnDemandAsync(Device device, Guid? unitUid)
        {
            if (!SupportOnDemandData) return;

            var result = await CollectDeviceAsync(device, unitUid, null, true, CancellationToken.None);
            if (result != null) OnDemandDataReceive?.Invoke(this, result);
        }

        #endregion

        #region Reading a device and building readings

        /// <summary>
        /// One pass over a device: read, residuals, expressions, undefined stoppages (background
        /// only). Returns null when the pass failed or was discarded.
        /// </summary>
        protected async Task<DataReadingResult> CollectDeviceAsync(Device device, Guid? unitUid, List<string> signalTypes, bool onDemand, CancellationToken ct)
        {
            var all = EnabledReadings(device);
            // Signal types match case-insensitively, and a null or empty list selects every signal
            // type.
            var wanted = all.Where(x => (unitUid == null || x.Unit.Uid == unitUid)
                                        && (signalTypes is not { Count: > 0 } || signalTypes.Contains(x.ReadingDef.ExtraProps?.SignalType, StringComparer.OrdinalIgnoreCase)))
                            .ToList();
            // Expressions need their variables, so a filter that takes an expression reads all.
            var toRead = (wanted.Any(x => x.ReadingDef.IsExpression) ? all : wanted).Where(x => !x.ReadingDef.IsExpression).ToList();

            List<RawDataItem> raw;
            try
            {
                // A retry re-reads the whole set of readings. A DiscardAllOnErrorException is not
                // retried and discards the pass.
                raw = await ExecuteWithRetryAsync(() => ReadDeviceAsync(device, toRead, ct), RetryPolicy, ct);
            }
            catch (Exception) when (ct.IsCancellationRequested)
            {
                // A cancellation during stop ends the pass silently.
                return null;
            }
            catch (Exception ex)
            {
                // A discard is reported with the exception's own message; other failures get a
                // generic message with the exception attached.
                RaiseError(DataCollectorError.FromException(ex, ex is DiscardAllOnErrorException ? ex.Message : $"Can not read device {device}", device.Uid));
                return null;
            }

            // A null result from the hook is treated as no values.
            var readings = CreateReadings(device, raw ?? new List<RawDataItem>());
            var residuals = ApplyResiduals(device, readings);
            // Expressions run after residuals, so their variables see the adjusted values, and
            // before residual readings are removed, so residual variables are still present.
            readings.AddRange(ComputeExpressions(device, readings));
            if (!device.PublishResidualValues) readings.RemoveAll(residuals.Contains);

            var wantedUids = wanted.Select(x => x.ReadingDef.Uid).ToHashSet();
            // Readings that were read only because an expression needed them (see toRead) are
            // dropped here, leaving only what the filter asked for.
            readings.RemoveAll(r => !wantedUids.Contains(r.ReadingDefUid));

            var result = NewResult(device, readings, onDemand);
            // On-demand results are not passed to the stoppage generator.
            if (!onDemand) EvaluateUndefinedStoppages(device, result);
            return result;
        }

        /// <summary>
        /// CreatedOn comes from the replaceable NwTimeService clock, not directly from the system
        /// time.
        /// </summary>
        protected DataReadingResult NewResult(Device device, List<DataReading> readings, bool onDemand) => new DataReadingResult(_config.Version)
        {
            TenantId = _config.TenantId,
            InstanceId = _config.InstanceId,
            ConfigUid = _config.Uid,
            CreatedOn = NwTimeService.UtcNow,
            DeviceUid = device.Uid,
            DeviceName = device.Name,
            DeviceDisplayText = device.DisplayText,
            DeviceExternalId = device.ExternalId,
            DeviceExternalGroupCode = device.ExternalGroupCode,
            DataCollectorType = _config.Type,
            IsOnDemandDataResult = onDemand,
            DeviceUsesSubscriptionModel = IsPushSource(device),
            TimeZoneOffset = device.TimeZoneOffset,
            IsSimulation = IsSimulation,
            Readings = readings,
        };

        /// <summary>
        /// One reading per unit and reading definition. Numeric types give NumericReading values
        /// scaled by the definition; others give VariantReading values. Array items outside the
        /// definition's slice are left out. A value that can not be converted is reported and
        /// skipped.
        /// </summary>
        protected List<DataReading> CreateReadings(Device device, IEnumerable<RawDataItem> items)
        {
            var readings = new List<DataReading>();
            // Items without a unit, definition or value are skipped. The rest are grouped per unit
            // and definition, so several items, such as array elements sent one by one with an
            // Index, become one reading.
            foreach (var g in items.Where(i => i?.Unit != null && i.ReadingDef != null && i.Value != null).GroupBy(i => (i.Unit.Uid, i.ReadingDef.Uid)))
            {
                var first = g.First();
                // The receive time, timestamps and tags come from the first item of the group;
                // later items contribute values only.
                var reading = NewReading(device, first.Unit, first.ReadingDef, first.ReceivedOnUtc ?? NwTimeService.UtcNow);
                reading.SourceUtcTimestamp = first.SourceUtcTimestamp;
                reading.ServerUtcTimestamp = first.ServerUtcTimestamp;
                reading.ExtraTags = first.ExtraTags;

                foreach (var item in g)
                {
                    try
                    {
                        // A list value other than a string is spread into values indexed by
                        // position, so [3, 4, 5] gives indices 0, 1 and 2; the item's own Index is
                        // then ignored.
                        if (item.Value is IList list && item.Value is not string)
                        {
                            for (var i = 0; i < list.Count; i++) AddValue(reading, item.ReadingDef, list[i], i);
                        }
                        else
                        {
                            AddValue(reading, item.ReadingDef, item.Value, item.Index);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing item is reported and skipped. The other items of the group
                        // still count, and list elements added before the failure stay.
                        RaiseError(DataCollectorError.FromException(ex, $"Can not convert value of {item.ReadingDef}. Value={item.Value}", device.Uid, item.Unit.Uid, item.ReadingDef.Uid));
                    }
                }

                // A group whose values all failed or fell outside the slice gives no reading.
                if (reading.Values.Count > 0) readings.Add(reading);
            }

            return readings;
        }

        private DataReading NewReading(Device device, Unit unit, ReadingDefinition rd, DateTimeOffset receivedOnUtc)
        {
            // Whether a data type is numeric is decided together with the collector type of the
            // config.
            DataReading reading = rd.DataType.IsNumeric(_config.Type)
                ? new NumericReading(device.Uid, unit.Uid, unit.Name, rd.Uid, rd.MeasurementUnit, rd.DataType, receivedOnUtc)
                : new VariantReading(device.Uid, unit.Uid, unit.Name, rd.Uid, rd.MeasurementUnit, rd.DataType, receivedOnUtc);

            reading.ReadingDefinitionName = rd.Name;
            reading.ReadingDefinitionDispayText = rd.DisplayText;
            reading.ReadingDefExtraProps = rd.ExtraProps;
            reading.AggregationMethod = rd.AggregationMethod;
            reading.IsExpression = rd.IsExpression;
            reading.UndefinedStoppagesDisabled = unit.UndefinedStoppagesDisabled;
            reading.DeviceExternalId = device.ExternalId;
            reading.DeviceExternalGroupCode = device.ExternalGroupCode;
            reading.UnitExternalId = unit.ExternalId;
            reading.UnitExternalGroupCode = unit.ExternalGroupCode;
            reading.ReadingDefinitionExternalId = rd.ExternalId;
            reading.ReadingDefExternalGroupCode = rd.ExternalGroupCode;
            reading.IsSimulation = IsSimulation;
            return reading;
        }

        private void AddValue(DataReading reading, ReadingDefinition rd, object value, int? index)
        {
            if (value == null) return;
            // A value with an index outside the definition's slice is dropped; values without an
            // index are always kept.
            if (index != null && rd.HasSlice && !rd.IsIndexInRange(index)) return;

            if (reading is NumericReading numeric)
            {
                // Converted to double first, so booleans become 1 or 0.
                numeric.Calculate(ToDouble(value), rd, index);
            }
            else
            {
                reading.Values.Add(new VariantReadingValue(rd.Uid, ToVariant(value, rd), index));
            }
        }

        private static double ToDouble(object value) => value switch
        {
            bool b => b ? 1 : 0,
            string s when bool.TryParse(s, out var b) => b ? 1 : 0,
            _ => Convert.ToDouble(value, CultureInfo.InvariantCulture)
        };

        /// <summary>
        /// Reading values may only be Double, String, Guid or DateTime.
        /// </summary>
        private object ToVariant(object value, ReadingDefinition rd)
        {
            // Item2 is the CLR type that the definition's data type maps to for this collector
            // type.
            var clrType = rd.DataType.DataCollectorType(_config.Type).Item2;
            // A string target turns any value into invariant-culture text.
            if (clrType == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (clrType == typeof(Guid) && value is string g) return Guid.Parse(g);
            // A string without an offset is taken as UTC, and the result is a UTC DateTime.
            if (clrType == typeof(DateTime) && value is string d) return DateTime.Parse(d, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

            // Remaining values are normalised to the four allowed types: DateTimeOffset to its UTC
            // DateTime, numbers and booleans to double (true gives 1), and anything else to text.
            return value switch
            {
                DateTimeOffset dto => dto.UtcDateTime,
                double or string or Guid or DateTime => value,
                bool or byte or sbyte or short or ushort or int or uint or long or ulong or float or decimal => Convert.ToDouble(value, CultureInfo.InvariantCulture),
                _ => Convert.ToString(value, CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Adds each residual reading (ResidualForReadingDefName) to the reading it names, in the
        /// same unit first, value by value (matched by Index, or a single residual value to all).
        /// Returns the residual readings.
        /// </summary>
        private List<DataReading> ApplyResiduals(Device device, List<DataReading> readings)
        {
            // Residual definitions of the device keyed by uid; ToDictionary throws if two enabled
            // definitions share a uid.
            var rds = EnabledReadings(device).Select(x => x.ReadingDef).Where(rd => rd.IsResidual).ToDictionary(rd => rd.Uid);
            var residuals = readings.Where(r => rds.ContainsKey(r.ReadingDefUid)).ToList();
            // The residual readings are still returned when adding is off, so callers can hide
            // them either way.
            if (!device.AddResidualsToRelatedReadings) return residuals;

            foreach (var residual in residuals)
            {
                var name = rds[residual.ReadingDefUid].ResidualForReadingDefName;
                // The target is looked up by case-insensitive definition name, first in the
                // residual's own unit and then in any unit; with no match the residual is skipped.
                var target = readings.FirstOrDefault(r => r.UnitUid == residual.UnitUid && string.Equals(r.ReadingDefinitionName, name, StringComparison.OrdinalIgnoreCase))
                             ?? readings.FirstOrDefault(r => string.Equals(r.ReadingDefinitionName, name, StringComparison.OrdinalIgnoreCase));
                if (target == null) continue;

                var residualValues = residual.Values.OfType<NumericReadingValue>().ToList();
                foreach (var value in target.Values.OfType<NumericReadingValue>())
                {
                    // Values are paired by Index. When no index matches, a residual with exactly
                    // one value is added to every target value. For example, residual values at
                    // indices 0 and 1 add nothing to a target value at index 2.
                    var add = residualValues.FirstOrDefault(v => v.Index == value.Index) ?? (residualValues.Count == 1 ? residualValues[0] : null);
                    if (add != null) value.AddResidual(add.Value);
                }
            }

            return residuals;
        }

        /// <summary>
        /// Scans the device's enabled readings on each call.
        /// </summary>
        private static bool IsVariable(Device device, DataReading reading) =>
            EnabledReadings(device).Any(x => x.ReadingDef.Uid == reading.ReadingDefUid && x.ReadingDef.IsVariable);

        /// <summary>
        /// Computes the device's expression readings: basic expressions through the device's
        /// NwExpressionEvaluator, advanced methods through its DeviceCodeEvaluator, both with the
        /// variable readings found in <paramref name="source"/>. A method or expression giving null
        /// gives no reading; one that fails is reported and skipped.
        /// </summary>
        private List<DataReading> ComputeExpressions(Device device, List<DataReading> source)
        {
            var result = new List<DataReading>();
            var expressions = EnabledReadings(device).Where(x => x.ReadingDef.IsExpression).ToList();
            if (expressions.Count == 0) return result;

            var variableDefs = device.AllVariables();
            // Each variable takes the first reading of its definition in source; variables without
            // a reading are left out.
            var variables = variableDefs
                .Select(rd => (rd.VariableName, Reading: source.FirstOrDefault(r => r.ReadingDefUid == rd.Uid)))
                .Where(v => v.Reading != null)
                .Select(v => (v.VariableName, Value: VariableValue(v.Reading)))
                .ToList();
            // If the device defines variables but none has a reading, no expression is computed; a
            // device without variables still evaluates.
            if (variables.Count == 0 && variableDefs.Count > 0) return result;

            // Setting the variables and evaluating happen under one per-device lock, so concurrent
            // passes cannot interleave their variables in the shared evaluators and context.
            lock (_deviceLocks.GetOrAdd(device.Uid, _ => new object()))
            {
                Scripting.Expressions.NwExpressionEvaluator evaluator = null;
                if (expressions.Any(x => x.ReadingDef.IsBasicExpression))
                {
                    evaluator = _expressions.AddOrGet(device);
                    // Cleared first, so variables from an earlier pass do not linger.
                    evaluator.ClearVariables();
                    variables.ForEach(v => evaluator.SetVariable(v.VariableName, v.Value));
                }

                DeviceCodeEvaluator code = null;
                var ctx = _scriptContexts.GetOrAdd(device.Uid, _ => new NwScriptContext(_config, device));
                if (expressions.Any(x => x.ReadingDef.UseAdvancedEvaluatorMethod))
                {
                    code = _codeEvaluators.AddOrGet(device);
                    // The private wrapper below turns a class-generation exception into a reported
                    // error and a false result.
                    if (EnsureLoaded(code, device))
                    {
                        code.ClearVariables(ctx);
                        variables.ForEach(v => code.SetVariable(ctx, v.VariableName, v.Value));
                    }
                    else
                    {
                        RaiseError(DataCollectorError.FromMessage($"Advanced expressions of {device} can not be loaded", device.Uid));
                        // With code null, advanced methods below yield null and therefore no
                        // reading.
                        code = null;
                    }
                }

                foreach (var (unit, rd) in expressions)
                {
                    try
                    {
                        var value = rd.UseAdvancedEvaluatorMethod
                            ? code?.ExecuteMethod(ctx, rd.AdvancedEvaluatorMethodName)
                            : evaluator.Evaluate(rd);
                        // The value goes through CreateReadings like a read value, so slicing,
                        // scaling and type conversion apply, and a null result gives no reading.
                        result.AddRange(CreateReadings(device, new[] { new RawDataItem { Unit = unit, ReadingDef = rd, Value = value } }));
                    }
                    catch (Exception ex)
                    {
                        RaiseError(DataCollectorError.FromException(ex, $"Can not evaluate {rd} of {unit} on {device}", device.Uid, unit.Uid, rd.Uid));
                    }
                }
            }

            return result;
        }

        // A class that can't be generated (a data type the device type has no C# type for) is
        // reported like one that does not compile; the device's other readings go on.
        private bool EnsureLoaded(DeviceCodeEvaluator code, Device device)
        {
            try { return code.EnsureLoaded(); }
            catch (Exception ex) { RaiseError(DataCollectorError.FromException(ex, $"Can not generate the class of {device}", device.Uid)); return false; }
        }

        /// <summary>
        /// A scalar reading gives its value, an array reading an object[] ordered by Index.
        /// </summary>
        private static object VariableValue(DataReading reading)
        {
            // A single value without an index is passed as a scalar; anything else, even a single
            // indexed value, becomes an array. For example, values at indices 2, 0 and 1 give [v0,
            // v1, v2], and missing indices are not filled.
            if (reading.Values.Count == 1 && reading.Values[0].Index == null) return reading.Values[0].Value;

            return reading.Values.OrderBy(v => v.Index).Select(v => v.Value).ToArray();
        }

        #endregion

        /// <summary>
        /// Collection is stopped synchronously before the evaluators and script contexts that the
        /// loops use are disposed.
        /// </summary>
        public virtual void Dispose()
        {
            // Run off the caller's scheduler: an actor calls this from its own (blocked) context.
            Task.Run(StopBackgroundCollection).GetAwaiter().GetResult();
            _expressions.Dispose();
            _codeEvaluators.Dispose();
            foreach (var ctx in _scriptContexts.Values) ctx.Dispose();
            _scriptContexts.Clear();
        }
    }
}
