using System;

namespace Lorvilio.NightWatch.Models
{
    public static class NwCycleTypeExtensions
    {
        //Processamento do código para identificação do tipo de ciclo utilizado no sistema.
        public static string Code(this NwCycleTypes? cycleType)
        {
            return cycleType switch { 
                NwCycleTypes.Speed => "S",
                NwCycleTypes.Cycle => "C",
                NwCycleTypes.Duration => "D",
                null => null,
                _ => throw new NotImplementedException(),
            };
        }
    }
}
