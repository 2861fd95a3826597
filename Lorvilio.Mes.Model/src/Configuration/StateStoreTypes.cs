namespace Lorvilio.Mes.Model.Configuration;

/// <summary>
/// Where MES keeps its state: the MES database (MesConfig.DbDataStore) or the EasyMES API
/// (MesConfig.EasyThingsDataStore).
/// </summary>
public enum StateStoreTypes
{
    MesDb = 0,
    EasyMesApi = 1
}
