// Stand-in for the unserved RethinkDb.Driver package: only the calls ReThinkDbPublishService makes.
// There is no RethinkDB server here; the connection's Hostname names a local folder, and each database is a
// sub-folder of it holding one JSON file per table (<Hostname>/<db>/<table>.json, a JSON array of rows).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RethinkDb.Driver.Ast;
using RethinkDb.Driver.Model;
using RethinkDb.Driver.Net;

namespace RethinkDb.Driver
{
    public class RethinkDB
    {
        public static readonly RethinkDB R = new RethinkDB();

        public Connection.Builder Connection() => new Connection.Builder();

        public ReqlExpr DbList() => new ReqlExpr("dbList", null, null);

        public ReqlExpr DbCreate(string db) => new ReqlExpr("dbCreate", db, null);

        public ReqlExpr Db(string db) => new ReqlExpr("db", db, null);
    }
}

namespace RethinkDb.Driver.Ast
{
    /// <summary>One query: the step (Kind), the database and table it works on, its filter and its argument.</summary>
    public class ReqlExpr
    {
        private static readonly object FileLock = new object();
        private readonly string _kind, _db, _table;
        private JObject _filter;
        private object _arg;

        internal ReqlExpr(string kind, string db, string table)
        {
            _kind = kind;
            _db = db;
            _table = table;
        }

        private ReqlExpr Next(string kind, string table = null, object arg = null) =>
            new ReqlExpr(kind, _db, table ?? _table) { _filter = _filter, _arg = arg };

        public ReqlExpr TableList() => Next("tableList");

        public ReqlExpr TableCreate(string table) => Next("tableCreate", table);

        public ReqlExpr Table(string table) => Next("table", table);

        public ReqlExpr Filter(object filter) => new ReqlExpr("filter", _db, _table) { _filter = (JObject)Parse(filter) };

        public ReqlExpr Update(object doc) => Next("update", arg: doc);

        public ReqlExpr Insert(object docs) => Next("insert", arg: docs);

        /// <summary>Runs dbList, dbCreate, tableList and tableCreate; the lists come back as a JSON array.</summary>
        public object Run(Connection conn)
        {
            lock (FileLock)
            {
                var dbFolder = Path.Combine(conn.Folder, _db ?? "");
                switch (_kind)
                {
                    case "dbList":
                        return new JArray(Directory.GetDirectories(conn.Folder).Select(Path.GetFileName));
                    case "dbCreate":
                        Directory.CreateDirectory(dbFolder);
                        return new JObject { ["dbs_created"] = 1 };
                    case "tableList":
                        return new JArray(Directory.GetFiles(dbFolder, "*.json").Select(Path.GetFileNameWithoutExtension));
                    case "tableCreate":
                        File.WriteAllText(TableFile(conn), "[]");
                        return new JObject { ["tables_created"] = 1 };
                    default:
                        throw new NotSupportedException($"Run of {_kind}");
                }
            }
        }

        /// <summary>Returns the rows of the table that match the filter (every filter field equal).</summary>
        public Task<Cursor<T>> RunCursorAsync<T>(Connection conn)
        {
            lock (FileLock)
            {
                var rows = ReadRows(conn).Where(Matches).Select(r => r.ToObject<T>()).ToList();
                return Task.FromResult(new Cursor<T> { BufferedItems = rows });
            }
        }

        /// <summary>Insert appends the document or each document of a list; update merges the document's
        /// fields into every row matching the filter and counts the rows it changed as replaced.</summary>
        public Task<Result> RunWriteAsync(Connection conn)
        {
            lock (FileLock)
            {
                var rows = ReadRows(conn);
                var result = new Result();
                var arg = Parse(_arg);
                if (_kind == "insert")
                {
                    var docs = arg is JArray a ? a.Children<JObject>().ToList() : new List<JObject> { (JObject)arg };
                    docs.ForEach(rows.Add);
                    result.Inserted = (ulong)docs.Count;
                }
                else if (_kind == "update")
                {
                    foreach (var row in rows.Where(Matches))
                    {
                        var before = row.DeepClone();
                        row.Merge(arg, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                        if (!JToken.DeepEquals(before, row)) result.Replaced++;
                    }
                }
                else
                {
                    throw new NotSupportedException($"RunWrite of {_kind}");
                }
                File.WriteAllText(TableFile(conn), new JArray(rows).ToString());
                return Task.FromResult(result);
            }
        }

        private string TableFile(Connection conn) => Path.Combine(conn.Folder, _db, _table + ".json");

        private bool Matches(JObject row) =>
            _filter == null || _filter.Properties().All(p => JToken.DeepEquals(row[p.Name], p.Value));

        private List<JObject> ReadRows(Connection conn)
        {
            var file = TableFile(conn);
            if (!File.Exists(file))
                throw new InvalidOperationException($"Table `{_db}.{_table}` does not exist.");
            return ((JArray)ParseText(File.ReadAllText(file))).Children<JObject>().ToList();
        }

        /// <summary>Documents go through JSON text, so they compare the same way as rows read from a file.</summary>
        private static JToken Parse(object doc) => ParseText(JsonConvert.SerializeObject(doc));

        private static JToken ParseText(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }
    }
}
