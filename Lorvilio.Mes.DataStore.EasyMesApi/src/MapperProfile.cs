/*
 * Defines the one AutoMapper map in this assembly, from a reading payload to the outbound payload
 * type that the alert store posts.
 */
using AutoMapper;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.EasyThings;

namespace Lorvilio.Mes.DataStore.EasyMesApi
{
    public class MapperProfile : AutoMapper.Profile
    {

        public MapperProfile()
        {
            // Each destination member that has no source counterpart is ignored, so the
            // configuration check in MapperProvider passes. The alert store sets IsUnitOn itself
            // after mapping, and the other ignored members keep their defaults. ExcludeFromOee
            // falls back to false when ReadingDefExtraProps is null.
            CreateMap<ReadingPayload, NwReadingPayload>()
                .ForMember(d => d.IsUnitOn, o => o.Ignore())
                .ForMember(d => d.IsStock, o => o.Ignore())
                .ForMember(d => d.IsWorkOrder, o => o.Ignore())
                .ForMember(d => d.IsUnitStatus, o => o.Ignore())
                .ForMember(d => d.IsPlanned, o => o.Ignore())
                .ForMember(d => d.TriggeredBy, o => o.Ignore())
                .ForMember(d => d.Priority, o => o.Ignore())
                .ForMember(d => d.PlannedDurationMilliseconds, o => o.Ignore())
                .ForMember(d => d.SignalType, o => o.Ignore())
                .ForMember(d => d.StockCycle, o => o.Ignore())
                .ForMember(d => d.StockCycleType, o => o.Ignore())
                .ForMember(d => d.StockCycleDurationType, o => o.Ignore())
                .ForMember(d => d.ExcludeFromOee, o => o.MapFrom(src => src.ReadingDefExtraProps == null ? false : src.ReadingDefExtraProps.ExcludeFromOee))
                ;
        }


    }
}
