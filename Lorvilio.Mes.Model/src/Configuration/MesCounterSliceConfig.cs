/*
 * Counter slice behaviour: a switch shown as "Enabled", a cron schedule, and whether only changes
 * are evaluated.
 */
namespace Lorvilio.Mes.Model.Configuration;

using System.ComponentModel;

public class MesCounterSliceConfig
{
    [DisplayName("Enabled")]
    public bool UseCachedStateService { get; set; } = true;

    [Description("0/10 * * * * * => Every 10 seconds. For example 10:00:00, 10:00:10 etc")]
    public string Cron { get; set; } = "0 0/5 * * * *";


    [DisplayName("Evaluate Only Changes")]
    public bool ChangesOnly { get; set; } = true; 
}
