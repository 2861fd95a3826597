/*
 * Query input: the base fields plus an optional alert index.
 */
namespace Lorvilio.Mes.Model.Dto.Alert;

public class MesAlertGetSignalStartDto : CoreMesBaseDto
{
    public int? Index { get; set; }
}
