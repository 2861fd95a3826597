// Stand-in for the unserved RethinkDb.Driver package: connection, cursor and write result (see RethinkDB.cs).
namespace RethinkDb.Driver.Net
{
    /// <summary>A "connection" to the folder named by Hostname; the folder is created on Connect.</summary>
    public class Connection
    {
        internal string Folder { get; private set; }

        public bool Open { get; private set; }

        public void Reconnect()
        {
            Directory.CreateDirectory(Folder);
            Open = true;
        }

        public class Builder
        {
            private string _hostname = "localhost";

            public Builder Hostname(string hostname)
            {
                _hostname = hostname;
                return this;
            }

            public Builder Port(int port) => this;

            public Builder User(string user, string password) => this;

            public Builder Db(string db) => this;

            public Builder Timeout(int seconds) => this;

            public Connection Connect()
            {
                var conn = new Connection { Folder = _hostname };
                conn.Reconnect();
                return conn;
            }
        }
    }

    public class Cursor<T>
    {
        public List<T> BufferedItems { get; set; }
    }
}

namespace RethinkDb.Driver.Model
{
    public class Result
    {
        public ulong Inserted { get; set; }

        public ulong Replaced { get; set; }
    }
}
