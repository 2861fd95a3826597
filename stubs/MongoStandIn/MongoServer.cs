// Stand-in MongoDB server (no MongoDB package can be had here): a loopback TCP endpoint that speaks
// the part of the MongoDB wire protocol that MongoDB.Driver 3.x uses for the MongoDB sink
// (MongoDbPublishService): the legacy OP_QUERY isMaster handshake and OP_MSG commands hello,
// saslStart/saslContinue (SCRAM-SHA-256 against one user), ping, buildInfo, listCollections,
// create (time-series options kept), insert, find/getMore, update (replacement, upsert),
// killCursors and endSessions. It reports itself as a standalone MongoDB 7.0 (wire version 21).
// Data lives in a MongoStore (memory + JSON files). Tests start it in-process:
//   await using var mongo = MongoServer.Start(0, dataFolder); ... mongo.Port, mongo.Store.Documents(db, coll)
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoStandIn;

public sealed class MongoServer : IAsyncDisposable
{
    public const string DefaultUser = "nightwatch";
    public const string DefaultPassword = "nightwatch";
    private const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;

    private readonly TcpListener _listener;
    private readonly CancellationTokenSource _stop = new();
    private readonly string _user, _password;
    private int _connectionId, _requestId;

    public MongoStore Store { get; }
    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    private MongoServer(int port, string dataFolder, string user, string password)
    {
        Store = new MongoStore(dataFolder);
        _user = user;
        _password = password;
        _listener = new TcpListener(IPAddress.Loopback, port);
    }

    /// <summary>Listens on 127.0.0.1:port (0 = a free port); the one user is admin-authenticated.</summary>
    public static MongoServer Start(int port = 0, string dataFolder = null, string user = DefaultUser, string password = DefaultPassword)
    {
        var server = new MongoServer(port, dataFolder, user, password);
        server._listener.Start();
        _ = server.AcceptLoop();
        return server;
    }

    public ValueTask DisposeAsync()
    {
        _stop.Cancel();
        _listener.Stop();
        return ValueTask.CompletedTask;
    }

    private async Task AcceptLoop()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
            catch { return; }
            _ = Serve(client);
        }
    }

    private async Task Serve(TcpClient client)
    {
        var connection = new Connection { Id = Interlocked.Increment(ref _connectionId) };
        using (client)
        {
            var stream = client.GetStream();
            try
            {
                var header = new byte[16];
                while (!_stop.IsCancellationRequested)
                {
                    await stream.ReadExactlyAsync(header, _stop.Token);
                    var length = BinaryPrimitives.ReadInt32LittleEndian(header);
                    var requestId = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(4));
                    var opCode = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(12));
                    var body = new byte[length - 16];
                    await stream.ReadExactlyAsync(body, _stop.Token);

                    byte[] reply = opCode switch
                    {
                        OpMsg => ReplyMsg(requestId, Run(ReadMsg(body), connection)),
                        OpQuery => ReplyQuery(requestId, Run(ReadQuery(body), connection)),
                        _ => throw new NotSupportedException($"opCode {opCode}"),
                    };
                    // A reply is written for every request, even when the client set the
                    // moreToCome flag; MongoDB sends no reply to such a message.
                    await stream.WriteAsync(reply, _stop.Token);
                }
            }
            catch (Exception e) when (e is IOException or EndOfStreamException or OperationCanceledException or SocketException or ObjectDisposedException)
            {
                // The client closed the connection or the server stops.
            }
        }
    }

    // ---- wire format

    /// <summary>OP_MSG: flags, a body section (kind 0) and document sequences (kind 1) merged into the body as arrays.</summary>
    private static BsonDocument ReadMsg(byte[] message)
    {
        var flags = BinaryPrimitives.ReadUInt32LittleEndian(message);
        // The CRC-32C checksum that flag bit 0 appends is only cut off here, whereas MongoDB
        // verifies it.
        var end = message.Length - ((flags & 1) != 0 ? 4 : 0);
        BsonDocument command = null;
        var sequences = new List<(string, BsonArray)>();
        for (var pos = 4; pos < end;)
        {
            var kind = message[pos++];
            var size = BinaryPrimitives.ReadInt32LittleEndian(message.AsSpan(pos));
            if (kind == 0)
                command = Document(message, pos, size);
            else
            {
                var nameEnd = Array.IndexOf(message, (byte)0, pos + 4);
                var documents = new BsonArray();
                for (var p = nameEnd + 1; p < pos + size; p += BinaryPrimitives.ReadInt32LittleEndian(message.AsSpan(p)))
                    documents.Add(Document(message, p, BinaryPrimitives.ReadInt32LittleEndian(message.AsSpan(p))));
                sequences.Add((Encoding.UTF8.GetString(message, pos + 4, nameEnd - pos - 4), documents));
            }
            pos += size;
        }
        foreach (var (name, documents) in sequences) command![name] = documents;
        return command;
    }

    /// <summary>OP_QUERY on "db.$cmd" (only the driver's first isMaster comes this way).</summary>
    private static BsonDocument ReadQuery(byte[] message)
    {
        var nameEnd = Array.IndexOf(message, (byte)0, 4);
        var db = Encoding.UTF8.GetString(message, 4, nameEnd - 4).Split('.')[0];
        var pos = nameEnd + 1 + 8;
        var query = Document(message, pos, BinaryPrimitives.ReadInt32LittleEndian(message.AsSpan(pos)));
        if (query.ElementCount > 0 && query.GetElement(0).Name == "$query") query = query["$query"].AsBsonDocument;
        query["$db"] = db;
        return query;
    }

    private static BsonDocument Document(byte[] bytes, int offset, int size)
        => BsonSerializer.Deserialize<BsonDocument>(bytes.AsSpan(offset, size).ToArray());

    private byte[] ReplyMsg(int responseTo, BsonDocument reply)
    {
        var doc = reply.ToBson();
        var bytes = new byte[16 + 4 + 1 + doc.Length];
        Header(bytes, responseTo, OpMsg);
        bytes[20] = 0;
        doc.CopyTo(bytes, 21);
        return bytes;
    }

    private byte[] ReplyQuery(int responseTo, BsonDocument reply)
    {
        var doc = reply.ToBson();
        var bytes = new byte[16 + 20 + doc.Length];
        Header(bytes, responseTo, OpReply);
        BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(32), 1); // numberReturned
        doc.CopyTo(bytes, 36);
        return bytes;
    }

    private void Header(byte[] bytes, int responseTo, int opCode)
    {
        BinaryPrimitives.WriteInt32LittleEndian(bytes, bytes.Length);
        BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(4), Interlocked.Increment(ref _requestId));
        BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(8), responseTo);
        BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(12), opCode);
    }

    // ---- commands

    private class Connection
    {
        public int Id;
        public bool Authenticated;
        public string ClientFirstBare, ServerFirst;
    }

    private static readonly HashSet<string> OpenCommands = new(StringComparer.OrdinalIgnoreCase)
        { "hello", "isMaster", "saslStart", "saslContinue", "ping", "buildInfo", "endSessions" };

    private BsonDocument Run(BsonDocument command, Connection connection)
    {
        var name = command.GetElement(0).Name;
        var db = command.GetValue("$db", "admin").AsString;
        try
        {
            if (!connection.Authenticated && !OpenCommands.Contains(name))
                return Error(13, "Unauthorized", $"Command {name} requires authentication");
            // find returns every match, after skip and limit, in its first batch with cursor id 0,
            // so getMore always answers with an empty batch and killCursors does nothing; MongoDB
            // instead hands out results in batches and keeps cursors open.
            return name switch
            {
                "hello" or "isMaster" or "ismaster" => Hello(command, connection),
                "saslStart" => SaslStart(command, connection),
                "saslContinue" => SaslContinue(command, connection),
                "ping" or "endSessions" or "killCursors" => Ok(),
                "buildInfo" or "buildinfo" => Ok(new BsonDocument { { "version", "7.0.0" }, { "versionArray", new BsonArray { 7, 0, 0, 0 } }, { "maxBsonObjectSize", 16 * 1024 * 1024 } }),
                "listCollections" => Cursor(db, "$cmd.listCollections", Store.ListCollections(db)),
                "create" => Store.Create(db, command["create"].AsString, Options(command))
                    ? Ok() : Error(48, "NamespaceExists", $"Collection {db}.{command["create"]} already exists."),
                "insert" => Ok(new BsonDocument("n", Store.Insert(db, command["insert"].AsString, command["documents"].AsBsonArray.Select(d => d.AsBsonDocument)))),
                "find" => Cursor(db, command["find"].AsString, Store.Find(db, command["find"].AsString,
                    command.GetValue("filter", new BsonDocument()).AsBsonDocument, command.GetValue("skip", 0).ToInt32(), Math.Abs(command.GetValue("limit", 0).ToInt32()))),
                "getMore" => Ok(new BsonDocument("cursor", new BsonDocument { { "nextBatch", new BsonArray() }, { "id", 0L }, { "ns", $"{db}.{command["collection"]}" } })),
                "update" => Update(db, command),
                _ => Error(59, "CommandNotFound", $"no such command: '{name}'"),
            };
        }
        catch (Exception e)
        {
            // Any failure, a rejected time-series document included, becomes code 2 BadValue for
            // the whole command, where MongoDB gives specific codes and reports insert and update
            // failures per document in writeErrors.
            return Error(2, "BadValue", e.Message);
        }
    }

    private BsonDocument Hello(BsonDocument command, Connection connection)
    {
        var reply = new BsonDocument
        {
            { "helloOk", true },
            { "isWritablePrimary", true },
            { "ismaster", true },
            { "maxBsonObjectSize", 16 * 1024 * 1024 },
            { "maxMessageSizeBytes", 48_000_000 },
            { "maxWriteBatchSize", 100_000 },
            { "localTime", DateTime.UtcNow },
            { "logicalSessionTimeoutMinutes", 30 },
            { "connectionId", connection.Id },
            { "minWireVersion", 0 },
            { "maxWireVersion", 21 },
            { "readOnly", false },
        };
        // Only SCRAM-SHA-256 is offered, while MongoDB by default lists SCRAM-SHA-1 as well.
        if (command.Contains("saslSupportedMechs")) reply["saslSupportedMechs"] = new BsonArray { "SCRAM-SHA-256" };
        return Ok(reply);
    }

    private BsonDocument Update(string db, BsonDocument command)
    {
        var collection = command["update"].AsString;
        int matched = 0, modified = 0;
        var upserted = new BsonArray();
        var updates = command["updates"].AsBsonArray;
        for (var i = 0; i < updates.Count; i++)
        {
            var u = updates[i].AsBsonDocument;
            var (n, id) = Store.Replace(db, collection, u["q"].AsBsonDocument, u["u"].AsBsonDocument, u.GetValue("upsert", false).ToBoolean());
            matched += n;
            // nModified counts every matched replacement, while MongoDB leaves out documents that
            // the replacement does not change.
            modified += n;
            if (id != null) upserted.Add(new BsonDocument { { "index", i }, { "_id", id } });
        }
        var reply = new BsonDocument { { "n", matched + upserted.Count }, { "nModified", modified } };
        if (upserted.Count > 0) reply["upserted"] = upserted;
        return Ok(reply);
    }

    /// <summary>
    /// Every other field of the create command is stored as a collection option, whereas MongoDB
    /// keeps only real options and not, for example, a write concern.
    /// </summary>
    private static BsonDocument Options(BsonDocument command)
        => new(command.Elements.Where(e => e.Name is not ("create" or "$db" or "lsid" or "$clusterTime" or "$readPreference")));

    private static BsonDocument Cursor(string db, string collection, List<BsonDocument> documents)
        => Ok(new BsonDocument("cursor", new BsonDocument { { "firstBatch", new BsonArray(documents) }, { "id", 0L }, { "ns", $"{db}.{collection}" } }));

    private static BsonDocument Ok(BsonDocument reply = null) => (reply ?? new BsonDocument()).Add("ok", 1.0);

    private static BsonDocument Error(int code, string codeName, string message)
        => new() { { "ok", 0.0 }, { "errmsg", message }, { "code", code }, { "codeName", codeName } };

    // ---- SCRAM-SHA-256 (RFC 5802/7677), the one user authenticates against admin

    private BsonDocument SaslStart(BsonDocument command, Connection connection)
    {
        if (command["mechanism"].AsString != "SCRAM-SHA-256")
            return Error(2, "BadValue", $"Unsupported mechanism {command["mechanism"]}");
        var clientFirst = Encoding.UTF8.GetString(command["payload"].AsByteArray);
        connection.ClientFirstBare = clientFirst.Substring(clientFirst.IndexOf(",,", StringComparison.Ordinal) + 2);
        var fields = Fields(connection.ClientFirstBare);
        // Only this server's one user name is checked, and the database the command runs on plays
        // no part, unlike MongoDB, which looks the user up in that database.
        if (fields["n"].Replace("=2C", ",").Replace("=3D", "=") != _user)
            return Error(18, "AuthenticationFailed", "Authentication failed.");
        connection.ServerFirst = $"r={fields["r"]}{Convert.ToBase64String(RandomNumberGenerator.GetBytes(18))},s={Convert.ToBase64String(Salt)},i={Iterations}";
        return Ok(new BsonDocument { { "conversationId", 1 }, { "done", false }, { "payload", new BsonBinaryData(Encoding.UTF8.GetBytes(connection.ServerFirst)) } });
    }

    private BsonDocument SaslContinue(BsonDocument command, Connection connection)
    {
        var clientFinal = Encoding.UTF8.GetString(command["payload"].AsByteArray);
        if (clientFinal.Length == 0 && connection.Authenticated)
            return Ok(new BsonDocument { { "conversationId", 1 }, { "done", true }, { "payload", new BsonBinaryData(Array.Empty<byte>()) } });
        if (connection.ServerFirst == null)
            return Error(17, "ProtocolError", "No SASL session state found");

        var withoutProof = clientFinal.Substring(0, clientFinal.LastIndexOf(",p=", StringComparison.Ordinal));
        var proof = Convert.FromBase64String(Fields(clientFinal)["p"]);
        var authMessage = Encoding.UTF8.GetBytes($"{connection.ClientFirstBare},{connection.ServerFirst},{withoutProof}");
        var salted = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(_password), Salt, Iterations, HashAlgorithmName.SHA256, 32);
        var storedKey = SHA256.HashData(HMACSHA256.HashData(salted, "Client Key"u8));
        var signature = HMACSHA256.HashData(storedKey, authMessage);
        var clientKey = proof.Select((b, i) => (byte)(b ^ signature[i])).ToArray();
        if (!SHA256.HashData(clientKey).SequenceEqual(storedKey) || !withoutProof.Contains($"r={Fields(connection.ServerFirst)["r"]}"))
            return Error(18, "AuthenticationFailed", "Authentication failed.");

        connection.Authenticated = true;
        var serverSignature = HMACSHA256.HashData(HMACSHA256.HashData(salted, "Server Key"u8), authMessage);
        return Ok(new BsonDocument
        {
            { "conversationId", 1 }, { "done", true },
            { "payload", new BsonBinaryData(Encoding.UTF8.GetBytes("v=" + Convert.ToBase64String(serverSignature))) },
        });
    }

    /// <summary>
    /// Salt and iteration count are the same for every run, unlike MongoDB, which stores a random
    /// salt per user and uses 15000 iterations for SCRAM-SHA-256 by default.
    /// </summary>
    private static readonly byte[] Salt = Encoding.UTF8.GetBytes("mongo-standin-salt");
    private const int Iterations = 4096;

    private static Dictionary<string, string> Fields(string message)
        => message.Split(',').Where(p => p.Length > 1 && p[1] == '=').ToDictionary(p => p.Substring(0, 1), p => p.Substring(2));
}
