/*
 * Holds per-unit flags for unit power and test production.
 */
using System;
namespace Lorvilio.Mes.Model; 

public class MesGlobalUnitState {
    public Boolean IsUnitOn { get; set; }
    public Boolean IsTestProd { get; set; }

}
