/*
 * Registers AutoMapper type maps between the MES entities, their API DTOs, create DTOs, sync-state
 * DTOs and one reading payload type, all set up once in the constructor. Most entity/DTO pairs map
 * both ways by member-name convention. Inbound create and sync maps skip a fixed set of identity
 * and bookkeeping members (Id, RemoteId, Purge, Sync, Remove), so those members keep whatever
 * value the destination already holds. The configuration takes effect only once this profile is
 * added to a mapper configuration.
 */
using AutoMapper;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model.Dto.Alert;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Dto.Definitions;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.Mes.Model.Dto.SystemStatus;
using Lorvilio.Mes.Model.Dto.TestProd;
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.Model.Mappings;

public class MesAutomapperProfile : Profile
{

    /// <summary>
    /// Map order here does not matter to AutoMapper; all maps are built together when the
    /// configuration is compiled.
    /// </summary>
    public MesAutomapperProfile()
    {
        // One-way only: unlike the pairs below, a counter slice DTO has no map back to the entity,
        // so mapping in that direction fails at runtime.
        CreateMap<MesCounterSliceEntity, MesCounterSliceDto>();

        // ReverseMap also builds the DTO-to-entity map by convention, and that map copies every
        // matching member, including the Id and sync flags that the create and sync maps below
        // ignore.
        CreateMap<MesStoppageEntity, MesStoppageDto>().ReverseMap();
        CreateMap<MesStoppageSliceEntity, MesStoppageSliceDto>().ReverseMap();
        CreateMap<MesAlertEntity, MesAlertDto>().ReverseMap();
        CreateMap<MesWorkOrderEntity, MesWorkOrderDto>().ReverseMap();
        CreateMap<MesCounterStatusEntity, MesCounterStatusDto>().ReverseMap();
        CreateMap<MesTestProductionEntity, MesTestProductionDto>().ReverseMap();
        CreateMap<MesSystemStatusEntity, MesSystemStatusDto>().ReverseMap();

        // With the next map, this forms a two-step route: an API stoppage slice DTO can be turned
        // into a create DTO and then into a new entity.
        CreateMap<MesStoppageSliceDto, MesStoppageSliceCreateDto>();
        // Ignored members are left at their default on a new entity, or unchanged when mapping
        // onto an existing one; Ignore also keeps configuration validation from reporting them as
        // unmapped.
        CreateMap<MesStoppageSliceCreateDto, MesStoppageSliceEntity>()
        .ForMember(d => d.Id, o => o.Ignore())
        .ForMember(d => d.RemoteId, o => o.Ignore())
        .ForMember(d => d.Purge, o => o.Ignore())
        .ForMember(d => d.Sync, o => o.Ignore())
        .ForMember(d => d.Remove, o => o.Ignore());

        // When ReadingDefExtraProps is null, SignalType becomes null instead of throwing; for
        // example, a payload with no extra props yields a DTO whose SignalType is null, and other
        // members still map by name.
        CreateMap<ReadingPayload, MesCounterSliceGetLastDto>()
            .ForMember(d => d.SignalType, o => o.MapFrom(s => (s.ReadingDefExtraProps == null ? null : s.ReadingDefExtraProps.SignalType)));

        CreateMap<MesCounterSliceCreateDto, MesCounterSliceEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        // These definition pairs are two-way by convention, like the entity/DTO pairs above.
        CreateMap<MesDeviceEntity, MesDeviceDto>().ReverseMap();
        CreateMap<MesReadingDefEntity, MesReadingDefDto>().ReverseMap();
        CreateMap<MesUnitEntity, MesUnitDto>().ReverseMap();

        // Sync

        CreateMap<MesCounterStatusDto, MesCounterStatusCreateOrUpdateDto>();
        // Unlike the other inbound maps, this one ignores nothing, so every entity member with a
        // matching source member is overwritten.
        CreateMap<MesCounterStatusCreateOrUpdateDto, MesCounterStatusEntity>();
        // The outbound sync maps copy everything by convention; only the reverse direction
        // restricts which members it writes.
        CreateMap<MesAlertEntity, MesAlertSyncStateDto>();
        // Mapping an incoming alert sync state onto a stored alert updates its data but keeps the
        // local Id, RemoteId and Purge/Sync/Remove flags.
        CreateMap<MesAlertSyncStateDto, MesAlertEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        CreateMap<MesCounterSliceEntity, MesCounterSliceSyncStateDto>();
        CreateMap<MesCounterSliceSyncStateDto, MesCounterSliceEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        CreateMap<MesCounterStatusEntity, MesCounterStatusSyncStateDto>();
        CreateMap<MesCounterStatusSyncStateDto, MesCounterStatusEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        CreateMap<MesStoppageEntity, MesStoppageSyncStateDto>();
        CreateMap<MesStoppageSyncStateDto, MesStoppageEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        CreateMap<MesStoppageSliceEntity, MesStoppageSliceSyncStateDto>();
        CreateMap<MesStoppageSliceSyncStateDto, MesStoppageSliceEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        CreateMap<MesWorkOrderEntity, MesWorkOrderSyncStateDto>();
        CreateMap<MesWorkOrderSyncStateDto, MesWorkOrderEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        CreateMap<MesTestProductionEntity, MesTestProductionSyncStateDto>();
        CreateMap<MesTestProductionSyncStateDto, MesTestProductionEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        CreateMap<MesSystemStatusEntity, MesSystemStatusSyncStateDto>();
        CreateMap<MesSystemStatusSyncStateDto, MesSystemStatusEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore());

        // Device, unit and reading-definition sync maps also ignore Timestamp, so the destination
        // entity keeps its own Timestamp value rather than taking the incoming one.
        CreateMap<MesDeviceEntity, MesDeviceStateSyncDto>();
        CreateMap<MesDeviceStateSyncDto, MesDeviceEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore())
            .ForMember(d => d.Timestamp, o => o.Ignore());

        // Same rule as the device map: the five bookkeeping members plus Timestamp are left
        // untouched.
        CreateMap<MesUnitEntity, MesUnitStateSyncDto>();
        CreateMap<MesUnitStateSyncDto, MesUnitEntity>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.RemoteId, o => o.Ignore())
            .ForMember(d => d.Purge, o => o.Ignore())
            .ForMember(d => d.Sync, o => o.Ignore())
            .ForMember(d => d.Remove, o => o.Ignore())
            .ForMember(d => d.Timestamp, o => o.Ignore());

        // Last of the definition sync maps; its ignore list matches the device and unit maps.
        CreateMap<MesReadingDefEntity, MesReadingDefStateSyncDto>();
        CreateMap<MesReadingDefStateSyncDto, MesReadingDefEntity>()
           .ForMember(d => d.Id, o => o.Ignore())
           .ForMember(d => d.RemoteId, o => o.Ignore())
           .ForMember(d => d.Purge, o => o.Ignore())
           .ForMember(d => d.Sync, o => o.Ignore())
           .ForMember(d => d.Remove, o => o.Ignore())
           .ForMember(d => d.Timestamp, o => o.Ignore());
    }




}
