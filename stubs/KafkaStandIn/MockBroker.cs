// Stand-in Kafka broker: librdkafka's own mock cluster (one broker) behind a fixed loopback port. The broker
// advertises that port, so clients bootstrap and produce through it. Every message produced to any topic is
// recorded in memory (Messages) and as one JSON line in <data>/<topic>.jsonl.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using Confluent.Kafka;

namespace KafkaStandIn;

/// <summary>One received message. SchemaId is set when the value carries the schema-registry prefix (then stripped).</summary>
public record RecordedMessage(string Topic, int Partition, long Offset, DateTime Timestamp, string Key, string Value, int? SchemaId);

public sealed class MockBroker : IDisposable
{
    [DllImport("librdkafka")] static extern IntPtr rd_kafka_new(int type, IntPtr conf, StringBuilder errstr, UIntPtr errstrSize);
    [DllImport("librdkafka")] static extern void rd_kafka_destroy(IntPtr rk);
    [DllImport("librdkafka")] static extern IntPtr rd_kafka_mock_cluster_new(IntPtr rk, int brokerCount);
    [DllImport("librdkafka")] static extern void rd_kafka_mock_cluster_destroy(IntPtr mcluster);
    [DllImport("librdkafka")] static extern IntPtr rd_kafka_mock_cluster_bootstraps(IntPtr mcluster);
    [DllImport("librdkafka")] static extern int rd_kafka_mock_broker_set_host_port(IntPtr mcluster, int brokerId, string host, int port);

    static MockBroker()
    {
        // librdkafka.redist's main Linux build needs libsasl2.so.3, which Debian doesn't have; the client library then
        // takes its centos8 build, and the P/Invokes above follow it there.
        NativeLibrary.SetDllImportResolver(typeof(MockBroker).Assembly, (name, assembly, path) =>
            name == "librdkafka" && !NativeLibrary.TryLoad(name, assembly, path, out _)
            && NativeLibrary.TryLoad(Path.Combine(AppContext.BaseDirectory, "runtimes", "linux-x64", "native", "centos8-librdkafka.so"), out var centos8)
                ? centos8 : IntPtr.Zero);
    }

    private readonly IntPtr _rk;
    private readonly IntPtr _cluster;
    private readonly int _mockPort;
    private readonly TcpListener _listener;
    private readonly string _dataFolder;
    private readonly CancellationTokenSource _stop = new();
    private readonly Thread _recorder;

    public string BootstrapServers { get; }
    public ConcurrentQueue<RecordedMessage> Messages { get; } = new();

    /// <summary>Starts the broker on 127.0.0.1:port (0 picks a free port, see BootstrapServers).</summary>
    public static MockBroker Start(int port, string dataFolder) => new(port, dataFolder);

    private MockBroker(int port, string dataFolder)
    {
        _dataFolder = dataFolder;
        Directory.CreateDirectory(dataFolder);
        // Loads librdkafka the way the client library does, so the P/Invokes below find the same native library.
        _ = Library.Version;

        var errstr = new StringBuilder(512);
        _rk = rd_kafka_new(0, IntPtr.Zero, errstr, (UIntPtr)errstr.Capacity);
        if (_rk == IntPtr.Zero) throw new InvalidOperationException("rd_kafka_new: " + errstr);
        _cluster = rd_kafka_mock_cluster_new(_rk, 1);
        if (_cluster == IntPtr.Zero) throw new InvalidOperationException("rd_kafka_mock_cluster_new failed");
        // The mock listens on a kernel-chosen port; the fixed port forwards to it and is what the broker advertises.
        _mockPort = int.Parse(Marshal.PtrToStringUTF8(rd_kafka_mock_cluster_bootstraps(_cluster))!.Split(',')[0].Split(':')[1]);
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        var boundPort = ((IPEndPoint)_listener.LocalEndpoint).Port;
        rd_kafka_mock_broker_set_host_port(_cluster, 1, "127.0.0.1", boundPort);
        BootstrapServers = $"127.0.0.1:{boundPort}";

        _ = Task.Run(Forward);
        _recorder = new Thread(Record) { IsBackground = true, Name = "kafka-standin-recorder" };
        _recorder.Start();
    }

    private async Task Forward()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
            catch { return; }
            _ = Task.Run(async () =>
            {
                using var downstream = client;
                using var upstream = new TcpClient();
                try
                {
                    await upstream.ConnectAsync(IPAddress.Loopback, _mockPort);
                    await Task.WhenAny(client.GetStream().CopyToAsync(upstream.GetStream(), _stop.Token),
                        upstream.GetStream().CopyToAsync(client.GetStream(), _stop.Token));
                }
                catch { }
            });
        }
    }

    // Assigns every partition of every topic (new topics are picked up within a quarter second) from the beginning.
    private void Record()
    {
        using var admin = new AdminClientBuilder(new AdminClientConfig { BootstrapServers = BootstrapServers }).Build();
        using var consumer = new ConsumerBuilder<byte[], byte[]>(new ConsumerConfig
        {
            BootstrapServers = BootstrapServers, GroupId = "kafka-standin-recorder", EnableAutoCommit = false, FetchWaitMaxMs = 50
        }).Build();
        var assigned = new HashSet<TopicPartition>();
        var lastLookup = DateTime.MinValue;
        while (!_stop.IsCancellationRequested)
        {
            try
            {
                if (DateTime.UtcNow - lastLookup > TimeSpan.FromMilliseconds(250))
                {
                    lastLookup = DateTime.UtcNow;
                    var fresh = admin.GetMetadata(TimeSpan.FromSeconds(2)).Topics
                        .Where(t => t.Error.Code == ErrorCode.NoError)
                        .SelectMany(t => t.Partitions.Select(p => new TopicPartition(t.Topic, p.PartitionId)))
                        .Where(assigned.Add)
                        .Select(tp => new TopicPartitionOffset(tp, Offset.Beginning)).ToList();
                    if (fresh.Count > 0) consumer.IncrementalAssign(fresh);
                }
                var result = consumer.Consume(100);
                if (result?.Message != null) Save(result);
            }
            catch (KafkaException) { }
        }
    }

    private void Save(ConsumeResult<byte[], byte[]> result)
    {
        var value = result.Message.Value;
        int? schemaId = null;
        // Schema-registry serializers put a zero magic byte and a 4-byte schema id in front of the payload.
        if (value is { Length: >= 5 } && value[0] == 0)
        {
            schemaId = BinaryPrimitives.ReadInt32BigEndian(value.AsSpan(1));
            value = value[5..];
        }
        var item = new RecordedMessage(result.Topic, result.Partition.Value, result.Offset.Value,
            result.Message.Timestamp.UtcDateTime,
            result.Message.Key == null ? null : Encoding.UTF8.GetString(result.Message.Key),
            value == null ? null : Encoding.UTF8.GetString(value), schemaId);
        Messages.Enqueue(item);
        File.AppendAllText(Path.Combine(_dataFolder, result.Topic + ".jsonl"), JsonSerializer.Serialize(item) + "\n");
    }

    public void Dispose()
    {
        _stop.Cancel();
        _recorder.Join(TimeSpan.FromSeconds(5));
        _listener.Stop();
        rd_kafka_mock_cluster_destroy(_cluster);
        rd_kafka_destroy(_rk);
    }
}
