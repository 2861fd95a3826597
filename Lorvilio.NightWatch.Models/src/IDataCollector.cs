/*
 * Declares what a data collector offers: background collection started by CollectInBackground and
 * ended by StopBackgroundCollection, on-demand collection for one device, one device by id, or
 * all, and direct reads. Readings reach subscribers as DataReadingResult through the two receive
 * events, and errors come as DataCollectorError through OnError.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Datacollector interface for background and on demand data collection.
    /// </summary>
    public interface IDataCollector : IDisposable
    {
        // Properties
        bool IsCollecting { get; set; }
        bool SupportOnDemandData { get; }

        // Events
        event DataReadingEventHandler OnBackgroundDataReceive;
        event DataReadingEventHandler OnDemandDataReceive;
        event ErrorHandler OnError;

        // Background data collection
        Task CollectInBackground();
        Task StopBackgroundCollection();

        // On demand data collection
        Task CollectOnDemand(Device device);
        Task CollectOnDemand(Guid deviceUid, Guid? unitUid = null);
        Task CollectOnDemand();

        /// <summary>
        /// Unlike CollectOnDemand, this hands the readings back to the caller; leaving unitUid or
        /// signalTypes null is the default.
        /// </summary>
        Task<List<DataReadingResult>> ReadData(Guid deviceUid, Guid? unitUid = null, List<string> signalTypes = null);
        
        void UpdateCycles(List<MesExternalWorkOrderPayload> workOrders);
    }
}
