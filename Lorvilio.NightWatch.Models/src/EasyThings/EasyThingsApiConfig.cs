/*
 * Base settings naming the tenant and base URL for an EasyThings API.
 */
using System;

namespace Lorvilio.NightWatch.Models.EasyThings;

public abstract class EasyThingsApiConfig
{
    public Guid TenantId { get; set; }
    public string BaseUrl { get; set; }

    protected EasyThingsApiConfig() { }
}
