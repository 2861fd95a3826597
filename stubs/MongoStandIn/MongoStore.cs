// Data of the MongoDB stand-in: databases of collections of BSON documents kept in memory, and each
// collection also written to <data>/<database>/<collection>.json ({ "options": …, "documents": [...] }
// in relaxed extended JSON) after every change, so a run or a test can read back what arrived.
// Filters support what the sink's queries send: field equalities.
using MongoDB.Bson;
using MongoDB.Bson.IO;

namespace MongoStandIn;

public class MongoStore
{
    private class Collection
    {
        public BsonDocument Options = new();
        public List<BsonDocument> Documents = new();
    }

    private readonly string _folder;
    private readonly Dictionary<(string Db, string Name), Collection> _collections = new();

    public MongoStore(string folder)
    {
        _folder = folder;
    }

    /// <summary>A copy of the collection's documents (empty when it does not exist).</summary>
    public List<BsonDocument> Documents(string db, string collection)
    {
        lock (_collections)
            return _collections.TryGetValue((db, collection), out var c) ? c.Documents.Select(d => d.DeepClone().AsBsonDocument).ToList() : new();
    }

    /// <summary>The options the collection was created with (e.g. "timeseries"); null when it does not exist.</summary>
    public BsonDocument CollectionOptions(string db, string collection)
    {
        lock (_collections) return _collections.TryGetValue((db, collection), out var c) ? c.Options.DeepClone().AsBsonDocument : null;
    }

    public List<BsonDocument> ListCollections(string db)
    {
        lock (_collections)
            return _collections.Where(c => c.Key.Db == db).Select(c => new BsonDocument
            {
                { "name", c.Key.Name },
                { "type", c.Value.Options.Contains("timeseries") ? "timeseries" : "collection" },
                { "options", c.Value.Options.DeepClone() },
                { "info", new BsonDocument("readOnly", false) },
            }).ToList();
    }

    /// <summary>Creates the collection; false when it exists already.</summary>
    public bool Create(string db, string name, BsonDocument options)
    {
        lock (_collections)
        {
            if (_collections.ContainsKey((db, name))) return false;
            _collections[(db, name)] = new Collection { Options = options };
            Save(db, name);
            return true;
        }
    }

    /// <summary>
    /// Adds the documents (an ObjectId _id first when they have none); the collection is made on first use.
    /// A time-series collection takes only documents whose time field is a date.
    /// </summary>
    public int Insert(string db, string name, IEnumerable<BsonDocument> documents)
    {
        lock (_collections)
        {
            var collection = Get(db, name);
            var count = 0;
            var timeField = collection.Options.TryGetValue("timeseries", out var ts) ? ts["timeField"].AsString : null;
            foreach (var document in documents)
            {
                if (timeField != null && !(document.TryGetValue(timeField, out var time) && time.IsValidDateTime))
                    throw new InvalidOperationException($"'{timeField}' must be present and contain a valid BSON UTC datetime value");
                if (!document.Contains("_id")) document.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                collection.Documents.Add(document);
                count++;
            }
            Save(db, name);
            return count;
        }
    }

    public List<BsonDocument> Find(string db, string name, BsonDocument filter, int skip = 0, int limit = 0)
    {
        lock (_collections)
        {
            var found = Get(db, name).Documents.Where(d => Matches(d, filter)).Skip(skip);
            return (limit > 0 ? found.Take(limit) : found).Select(d => d.DeepClone().AsBsonDocument).ToList();
        }
    }

    /// <summary>
    /// Replaces the first document matching the filter, keeping its _id. With upsert and no match the
    /// replacement is inserted, its _id taken from the replacement, the filter, or a new ObjectId.
    /// Returns the number replaced and the upserted _id.
    /// </summary>
    public (int Replaced, BsonValue UpsertedId) Replace(string db, string name, BsonDocument filter, BsonDocument replacement, bool upsert)
    {
        if (replacement.Names.Any(n => n.StartsWith('$')))
            throw new NotSupportedException("update operators are not supported by the stand-in, only replacements");
        lock (_collections)
        {
            var collection = Get(db, name);
            var index = collection.Documents.FindIndex(d => Matches(d, filter));
            var document = replacement.DeepClone().AsBsonDocument;
            if (index >= 0)
            {
                document.Remove("_id");
                document.InsertAt(0, new BsonElement("_id", collection.Documents[index]["_id"]));
                collection.Documents[index] = document;
                Save(db, name);
                return (1, null);
            }
            if (!upsert) return (0, null);
            if (!document.Contains("_id"))
                document.InsertAt(0, new BsonElement("_id", filter.TryGetValue("_id", out var id) && !id.IsBsonDocument ? id : ObjectId.GenerateNewId()));
            collection.Documents.Add(document);
            Save(db, name);
            return (0, document["_id"]);
        }
    }

    private Collection Get(string db, string name)
    {
        if (!_collections.TryGetValue((db, name), out var collection))
            _collections[(db, name)] = collection = new Collection();
        return collection;
    }

    private void Save(string db, string name)
    {
        if (_folder == null) return;
        var collection = _collections[(db, name)];
        Directory.CreateDirectory(Path.Combine(_folder, db));
        var file = new BsonDocument { { "options", collection.Options }, { "documents", new BsonArray(collection.Documents) } };
        File.WriteAllText(Path.Combine(_folder, db, name + ".json"),
            file.ToJson(new JsonWriterSettings { OutputMode = JsonOutputMode.RelaxedExtendedJson, Indent = true }));
    }

    // ---- filters

    /// <summary>The driver's filters here are field equalities; null matches a missing field.</summary>
    public static bool Matches(BsonDocument document, BsonDocument filter) => filter.All(e =>
        e.Name.StartsWith('$') || e.Value is BsonDocument { ElementCount: > 0 } d && d.GetElement(0).Name.StartsWith('$')
            ? throw new NotSupportedException($"filter {e} is not supported by the stand-in, only field equalities")
            : document.TryGetValue(e.Name, out var value) ? value.Equals(e.Value) : e.Value.IsBsonNull);
}
