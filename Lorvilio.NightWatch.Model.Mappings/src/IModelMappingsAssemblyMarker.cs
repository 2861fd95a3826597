namespace Lorvilio.NightWatch.Model.Mappings;

/// <summary>
/// Marks this assembly; MapperProvider loads every AutoMapper profile found in it.
/// </summary>
public interface IModelMappingsAssemblyMarker
{
}
