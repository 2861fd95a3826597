/*
 * Database settings for the sync service, with the same fields as MesDbConfig and nothing added.
 */
namespace Lorvilio.Mes.Model.Configuration;

public class SyncDbConfig : MesDbConfig
{
}
