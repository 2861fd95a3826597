/*
 * Keeps work orders and stock orders in step with order number readings. ProcessOrderSignal first
 * closes each unfinished order the store returns for the signal. It then opens an order for the
 * new number, unless the number is blank or an order with it is already open. ProcessStockCycle
 * copies a cycle reading's value and type codes onto the unfinished stock orders of the stock
 * signal the reading points to. For one reading, the closing always runs before the opening, and
 * both events carry the records the store returns.
 */
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Core
{
    /// <summary>
    /// Starts and finishes work and stock orders from order number signals and keeps the stock
    /// cycle of open stock orders, raising Started and Finished after each successful write.
    /// </summary>
    public class WorkOrderStateService
    {
        private readonly ILogger<WorkOrderStateService> _log;
        private readonly IWorkOrderDataStore _store;

        /// <summary>
        /// Raised once for each order the store creates, with the created record.
        /// </summary>
        public event EventHandler<MesWorkOrderDto> Started;
        /// <summary>
        /// Raised once for each order whose update returned a record; a failed update raises
        /// nothing for that order.
        /// </summary>
        public event EventHandler<MesWorkOrderDto> Finished;

        public WorkOrderStateService(IWorkOrderDataStore store, ILogger<WorkOrderStateService> log)
        {
            _log = log;
            _store = store;
        }

        /// <summary>
        /// A new order number finishes the open orders of the signal that carry another number and,
        /// unless the number is blank or already open, starts an order with it. The cycle reading,
        /// when given, sets the stock cycle of a new stock order.
        /// </summary>
        public async Task ProcessOrderSignal(ReadingPayload reading, bool isUnitOn, ReadingPayload? cycleReading)
        {
            // A reading that is neither a stock nor a work order number signal is ignored; both
            // flags go to the store so it can tell the two kinds apart.
            var isStock = reading.IsStockNoSignal();
            var isWorkOrder = reading.IsWorkOrderNoSignal();
            if (!isStock && !isWorkOrder)
                return;

            // The order number is the reading's value as text, or null when the value is null.
            var orderNo = reading.Value?.ToString();
            var receivedOn = reading.ReceivedOnUtc;

            // The store picks, from OrderNo and ReceivedOnUtc, which open orders to return; every
            // order it returns is closed below.
            var unfinished = await _store.GetAllUnfinishedAsync(new MesWorkOrderGetAllUnfinishedDto
            {
                TenantId = reading.TenantId,
                InstanceId = reading.InstanceId,
                UnitUid = reading.UnitUid,
                ReadingDefUid = reading.ReadingDefUid,
                OrderNo = orderNo,
                IsStock = isStock,
                IsWorkOrder = isWorkOrder,
                ReceivedOnUtc = receivedOn,
            });

            // A null list counts as empty. Each order ends at the new reading's time, so an order
            // started at 08:00:00 and a new number at 09:30:00 give 5400000 milliseconds. A failed
            // update is logged, and the loop goes on with the next order.
            foreach (var order in unfinished ?? new List<MesWorkOrderDto>())
            {
                order.EndedOnUtc = receivedOn;
                order.DurationMilliseconds = (receivedOn - order.StartedOnUtc).TotalMilliseconds;
                var finished = await _store.UpdateAsync(order);
                if (finished == null)
                {
                    _log.LogWarning($"Work order can not be finished. {nameof(order.OrderNo)}='{order.OrderNo}'");
                    continue;
                }
                Finished?.Invoke(this, finished);
            }

            // The closing ran before this check, so a blank number still finishes the open orders
            // and only the new order is skipped.
            if (string.IsNullOrWhiteSpace(orderNo))
                return;

            // Looking up the number first keeps a repeated reading of the same number from opening
            // the order twice.
            var open = await _store.GetAsync(new MesWorkOrderGetDto
            {
                TenantId = reading.TenantId,
                InstanceId = reading.InstanceId,
                UnitUid = reading.UnitUid,
                ReadingDefUid = reading.ReadingDefUid,
                OrderNo = orderNo,
                IsStock = isStock,
                IsWorkOrder = isWorkOrder,
            });
            if (open != null)
            {
                _log.LogDebug($"Work order '{orderNo}' is already open");
                return;
            }

            // StockCycle is converted with the invariant culture, so the text "12.5" becomes 12.5
            // whatever the host culture is; with no cycle reading, or a null value, the cycle and
            // both type codes stay null.
            var created = await _store.CreateAsync(reading, new MesWorkOrderCreateDto
            {
                IsWorkOrder = isWorkOrder,
                IsStock = isStock,
                IsUnitOn = isUnitOn,
                StockCycle = cycleReading?.Value == null ? null : Convert.ToDouble(cycleReading.Value, System.Globalization.CultureInfo.InvariantCulture),
                StockCycleType = cycleReading?.ReadingDefExtraProps?.StockCycleType.Code(),
                StockCycleDurationType = cycleReading?.ReadingDefExtraProps?.StockCycleDurationType.Code(),
            });
            if (created == null)
            {
                _log.LogWarning($"Work order '{orderNo}' can not be created");
                return;
            }

            Started?.Invoke(this, created);
        }

        /// <summary>
        /// Sets the cycle of the open stock orders of the stock signal the cycle reading belongs to.
        /// </summary>
        public async Task ProcessStockCycle(ReadingPayload reading)
        {
            // The cycle reading names its stock signal through CycleStockReadingDefUid. When that
            // id is set, ReadingDefExtraProps is not null, and the unguarded uses in the loop rely
            // on this.
            var stockReadingDefUid = reading.ReadingDefExtraProps?.CycleStockReadingDefUid;
            if (!reading.IsStockCycleSignal() || stockReadingDefUid == null)
                return;

            // Only stock orders of the named stock signal are asked for, with no order number, so
            // every open order of that signal is updated.
            var orders = await _store.GetAllUnfinishedAsync(new MesWorkOrderGetAllUnfinishedDto
            {
                TenantId = reading.TenantId,
                InstanceId = reading.InstanceId,
                UnitUid = reading.UnitUid,
                ReadingDefUid = stockReadingDefUid.Value,
                IsStock = true,
                ReceivedOnUtc = reading.ReceivedOnUtc,
            });

            // Each order's cycle is overwritten with this reading, so the latest cycle reading
            // wins; a failed update is only logged, and the loop continues.
            foreach (var order in orders ?? new List<MesWorkOrderDto>())
            {
                order.StockCycle = reading.Value == null ? null : Convert.ToDouble(reading.Value, System.Globalization.CultureInfo.InvariantCulture);
                order.StockCycleType = reading.ReadingDefExtraProps.StockCycleType.Code();
                order.StockCycleDurationType = reading.ReadingDefExtraProps.StockCycleDurationType.Code();
                order.Sync = true;
                if (await _store.UpdateAsync(order) == null)
                    _log.LogWarning($"Stock cycle of order '{order.OrderNo}' can not be updated");
            }
        }
    }
}
