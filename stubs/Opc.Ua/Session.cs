// Plain stand-in for the unserved OPC Foundation UA SDK (namespace Opc.Ua.Client): no real OPC UA protocol. A
// Session is bound to one endpoint's JSON device image (format and location in DeviceImage.cs); reads and writes go
// to that file, and Subscriptions poll it at their publishing interval, so a changed value (written by a sink or
// edited from outside) reaches the monitored items. Certificates, security and credentials are not checked.
namespace Opc.Ua.Client
{
    public class Session : IDisposable
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        private Session(string endpointUrl, string imagePath, string sessionName, uint sessionTimeout, IUserIdentity identity)
        {
            EndpointUrl = endpointUrl;
            ImagePath = imagePath;
            SessionName = sessionName;
            SessionTimeout = sessionTimeout;
            Identity = identity ?? new UserIdentity();
            Connected = true;
        }

        /// <summary>
        /// Opens a session on opc.tcp://host:port. Throws ServiceResultException: BadTcpEndpointUrlInvalid for another URL,
        /// BadConfigurationError when OPCUA_DEVICE_IMAGE_DIR is not set, BadNotConnected when the device image is missing.
        /// </summary>
        public static Task<Session> Create(string endpointUrl, string sessionName, uint sessionTimeout, IUserIdentity identity, CancellationToken ct = default)
        {
            var path = DeviceImage.PathFor(endpointUrl);
            DeviceImage.LoadNodes(path);
            return Task.FromResult(new Session(endpointUrl, path, sessionName, sessionTimeout, identity));
        }

        public string EndpointUrl { get; }

        public string SessionName { get; }

        public uint SessionTimeout { get; }

        public IUserIdentity Identity { get; }

        /// <summary>False after Close, or once a call found the device image gone (the "server" went away).</summary>
        public bool Connected { get; private set; }

        internal string ImagePath { get; }

        public IReadOnlyList<Subscription> Subscriptions
        {
            get
            {
                lock (_subscriptions)
                {
                    return _subscriptions.ToList();
                }
            }
        }

        public bool AddSubscription(Subscription subscription)
        {
            lock (_subscriptions)
            {
                if (_subscriptions.Contains(subscription))
                {
                    return false;
                }

                _subscriptions.Add(subscription);
            }

            subscription.Session = this;
            return true;
        }

        /// <summary>The value of one node; an unknown node gives a DataValue with StatusCode BadNodeIdUnknown.</summary>
        public async Task<DataValue> ReadValueAsync(NodeId nodeId, CancellationToken ct = default)
        {
            var response = await ReadAsync(null, 0, TimestampsToReturn.Both,
                new ReadValueIdCollection { new ReadValueId { NodeId = nodeId } }, ct);
            return response.Results[0];
        }

        /// <summary>Reads the nodes in one go; Results are in request order, one DataValue per node (bad ones carry their status).</summary>
        public Task<ReadResponse> ReadAsync(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn,
            ReadValueIdCollection nodesToRead, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var nodes = Call(() => DeviceImage.LoadNodes(ImagePath));
            var fileTime = File.GetLastWriteTimeUtc(ImagePath);
            var response = new ReadResponse();
            foreach (var item in nodesToRead)
            {
                response.Results.Add(DeviceImage.ToDataValue(nodes, item.NodeId, item.AttributeId, fileTime));
            }

            return Task.FromResult(response);
        }

        /// <summary>Writes the values into the device image; Results hold one status per value in request order.</summary>
        public Task<WriteResponse> WriteAsync(RequestHeader requestHeader, WriteValueCollection nodesToWrite, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var results = Call(() => DeviceImage.Write(ImagePath, nodesToWrite));
            return Task.FromResult(new WriteResponse { Results = results });
        }

        public Task<StatusCode> CloseAsync(CancellationToken ct = default)
        {
            Connected = false;
            foreach (var subscription in Subscriptions)
            {
                subscription.Delete(true);
            }

            return Task.FromResult<StatusCode>(StatusCodes.Good);
        }

        public void Dispose()
        {
            CloseAsync().GetAwaiter().GetResult();
        }

        private T Call<T>(Func<T> action)
        {
            if (!Connected)
            {
                throw new ServiceResultException(StatusCodes.BadSessionClosed, $"Session '{SessionName}' to {EndpointUrl} is not connected.");
            }

            try
            {
                return action();
            }
            catch (ServiceResultException ex) when (ex.StatusCode == StatusCodes.BadNotConnected)
            {
                Connected = false;
                throw;
            }
        }
    }
}
