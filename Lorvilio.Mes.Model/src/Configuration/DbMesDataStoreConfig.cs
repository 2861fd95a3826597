/*
 * Database store settings: a list of database entries, a key defaulting to "Default", and a ping
 * flag.
 */
namespace Lorvilio.Mes.Model.Configuration;

public class DbMesDataStoreConfig
{
    public string DatabaseKey { get; set; } = "Default";
    public List<MesDbConfig> Databases { get; set; } = new();
    public bool PingEnabled { get; set; }
}
