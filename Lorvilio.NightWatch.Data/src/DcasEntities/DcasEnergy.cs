using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.DcasEntities;

/// <summary>
/// One energy reading row of the DCAS database. Times are local (no time zone).
/// </summary>
[Table("DCAS_ENERGY")]
public class DcasEnergy
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long TransactionID { get; set; }

    [Column(TypeName = "timestamp")]
    public DateTime INSERTDATE { get; set; }

    [Column(TypeName = "timestamp")]
    public DateTime ENERGYREADON { get; set; }

    public short PWORKSTATIONID { get; set; }

    public int COMPANYID { get; set; }

    public double? ENERGYQTY_TOTAL { get; set; }

    public double? ENERGYQTY { get; set; }

    public byte? ENERGYMODE { get; set; }
}
