using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.NightWatch.Model.Mappings;
using Xunit;

namespace Backend.Tests.Mes
{
    // The AutoMapper profiles every MES store maps entities and DTOs with.
    public class MappingTests
    {
        [Fact]
        public void Mapper_configuration_of_the_model_mappings_is_valid()
        {
            // MapperProvider validates while it is built; validate again to fail here with the
            // AutoMapper message rather than a TypeInitializationException.
            MapperProvider.Instance.Mapper.ConfigurationProvider.AssertConfigurationIsValid();
        }

        [Fact]
        public void Sync_state_applied_to_an_entity_keeps_its_key_remote_id_and_sync_flags()
        {
            var entity = new MesStoppageEntity { Id = Guid.NewGuid(), RemoteId = Guid.NewGuid(), Sync = true, Purge = true };
            var (id, remoteId) = (entity.Id, entity.RemoteId);
            var dto = new MesStoppageSyncStateDto { Id = Guid.NewGuid(), RemoteId = Guid.NewGuid(), Sync = false, Purge = false, Priority = 3 };

            MapperProvider.Instance.Mapper.Map(dto, entity);

            Assert.Equal((id, remoteId, true, true, 3), (entity.Id, entity.RemoteId, entity.Sync, entity.Purge, entity.Priority));
        }
    }
}
