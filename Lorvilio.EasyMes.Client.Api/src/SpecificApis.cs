// Imported by EasyThingsSinkActor; nothing from it is used.
namespace Lorvilio.EasyMes.Client.Api.SpecificApis
{
}
