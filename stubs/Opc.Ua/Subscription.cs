// Plain stand-in for the unserved OPC Foundation UA SDK (namespace Opc.Ua.Client): no real OPC UA protocol. A
// Subscription added to a Session and created polls the session's JSON device image every PublishingInterval ms;
// each monitored item (created by Create/ApplyChanges) gets its current value once, then every change of its
// node's entry (value, status or timestamp) as a Notification. SamplingInterval is kept but not used.
using System.Text.Json.Nodes;

namespace Opc.Ua.Client
{
    public delegate void MonitoredItemNotificationEventHandler(MonitoredItem monitoredItem, MonitoredItemNotificationEventArgs e);

    public class MonitoredItemNotificationEventArgs : EventArgs
    {
        public MonitoredItemNotificationEventArgs(MonitoredItemNotification notificationValue)
        {
            NotificationValue = notificationValue;
        }

        /// <summary>The change; NotificationValue.Value is the new DataValue.</summary>
        public MonitoredItemNotification NotificationValue { get; }
    }

    public class MonitoredItem
    {
        public MonitoredItem()
        {
        }

        public string DisplayName { get; set; }

        public NodeId StartNodeId { get; set; }

        public uint AttributeId { get; set; } = Attributes.Value;

        public int SamplingInterval { get; set; } = -1;

        public Subscription Subscription { get; internal set; }

        public bool Created { get; internal set; }

        /// <summary>Raised on the subscription's polling thread.</summary>
        public event MonitoredItemNotificationEventHandler Notification;

        /// <summary>Entry text last reported, to see changes.</summary>
        internal string LastEntry { get; set; }

        internal bool Reported { get; set; }

        internal void Notify(DataValue value)
        {
            Notification?.Invoke(this, new MonitoredItemNotificationEventArgs(new MonitoredItemNotification { Value = value }));
        }
    }

    public class Subscription : IDisposable
    {
        private readonly List<MonitoredItem> _items = new List<MonitoredItem>();
        private Timer _timer;
        private int _busy;

        public string DisplayName { get; set; }

        /// <summary>Milliseconds between looks at the device image.</summary>
        public int PublishingInterval { get; set; } = 1000;

        public Session Session { get; internal set; }

        public bool Created => _timer != null;

        public IReadOnlyList<MonitoredItem> MonitoredItems
        {
            get
            {
                lock (_items)
                {
                    return _items.ToList();
                }
            }
        }

        public int MonitoredItemCount => MonitoredItems.Count;

        public void AddItem(MonitoredItem item)
        {
            lock (_items)
            {
                _items.Add(item);
            }

            item.Subscription = this;
        }

        public void AddItems(IEnumerable<MonitoredItem> items)
        {
            foreach (var item in items)
            {
                AddItem(item);
            }
        }

        /// <summary>Starts publishing; the subscription must have been added to a connected session first.</summary>
        public void Create()
        {
            if (Session == null || !Session.Connected)
            {
                throw new ServiceResultException(StatusCodes.BadSessionClosed, "Add the subscription to a connected session before Create().");
            }

            ApplyChanges();
            _timer ??= new Timer(_ => Publish(), null, 0, Math.Max(10, PublishingInterval));
        }

        public Task CreateAsync(CancellationToken ct = default)
        {
            Create();
            return Task.CompletedTask;
        }

        /// <summary>Creates the items added since Create(); they report their current value on the next tick.</summary>
        public void ApplyChanges()
        {
            foreach (var item in MonitoredItems)
            {
                item.Created = true;
            }
        }

        public Task ApplyChangesAsync(CancellationToken ct = default)
        {
            ApplyChanges();
            return Task.CompletedTask;
        }

        public void Delete(bool silent)
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void Dispose()
        {
            Delete(true);
        }

        private void Publish()
        {
            if (Interlocked.Exchange(ref _busy, 1) == 1)
            {
                return;
            }

            try
            {
                var session = Session;
                if (session == null || !session.Connected || !File.Exists(session.ImagePath))
                {
                    return;
                }

                JsonObject nodes;
                DateTime fileTime;
                try
                {
                    nodes = DeviceImage.LoadNodes(session.ImagePath);
                    fileTime = File.GetLastWriteTimeUtc(session.ImagePath);
                }
                catch (Exception)
                {
                    // Unreadable for now (being replaced or edited): try again next tick.
                    return;
                }

                foreach (var item in MonitoredItems.Where(x => x.Created))
                {
                    var entry = DeviceImage.EntryText(nodes, item.StartNodeId);
                    if (item.Reported && entry == item.LastEntry)
                    {
                        continue;
                    }

                    item.Reported = true;
                    item.LastEntry = entry;
                    try
                    {
                        item.Notify(DeviceImage.ToDataValue(nodes, item.StartNodeId, item.AttributeId, fileTime));
                    }
                    catch (Exception)
                    {
                        // A failing handler must not stop the other items.
                    }
                }
            }
            finally
            {
                Volatile.Write(ref _busy, 0);
            }
        }
    }
}
