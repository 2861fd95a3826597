// Imported by 003 MesBaseMqPublisherActor; nothing from it is used.
namespace Lorvilio.Mes.Core.Services
{
}
