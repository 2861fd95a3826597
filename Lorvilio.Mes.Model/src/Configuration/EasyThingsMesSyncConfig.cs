/*
 * Extends the EasyThings API settings with a sync polling interval, 5000 ms unless set, and an
 * identity client section that a property grid shows as expandable.
 */
using System.ComponentModel;
using Lorvilio.NightWatch.Models.EasyThings;

namespace Lorvilio.Mes.Model.Configuration;

public class EasyThingsMesSyncConfig : EasyThingsApiConfig
{
    public int IntervalInMilliseconds { get; set; } = 5000;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public EasyThingsMesSyncClientConfig IdentityClient { get; set; } = new(); 
}

public class EasyThingsMesSyncClientConfig : EasyThingsApiClientConfig
{
}
