/*
 * Input for starting a stoppage, carrying the planned flag, trigger, priority, planned duration
 * and optional unit and test flags. The nullable fields can be left unset.
 */
namespace Lorvilio.Mes.Model.Dto.Stoppage;

public class MesStoppageCreateDto
{
    public bool IsPlanned { get; set; }

    public string? TriggeredBy { get; set; }

    public int? Priority { get; set; }

    public double? PlannedDurationMilliseconds { get; set; }

    /// <summary>
    /// Machine on/off during stoppage
    /// </summary>
    public bool? IsUnitOn { get; set; }

    #region Oee flags

    public bool? IsTestProd { get; set; }

    #endregion
}
