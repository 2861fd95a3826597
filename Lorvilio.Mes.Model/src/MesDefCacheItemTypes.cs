namespace Lorvilio.Mes.Model;

/// <summary>
/// Kinds of definitions held in MesDefinitionsCache.
/// </summary>
public enum MesDefCacheItemTypes
{
    Device,
    Unit,
    ReadingDefinition
}
