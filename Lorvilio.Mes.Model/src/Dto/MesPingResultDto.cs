/*
 * Holds two server timestamps, ServerTime and ServerTimeUtc, with no behaviour.
 */
namespace Lorvilio.Mes.Model.Dto;

public class MesPingResultDto
{
    public DateTimeOffset ServerTime { get; set; }

    public DateTimeOffset ServerTimeUtc { get; set; }
}
