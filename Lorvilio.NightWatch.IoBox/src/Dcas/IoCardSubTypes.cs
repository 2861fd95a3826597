namespace Lorvilio.NightWatch.IoBox.Dcas
{
    /// <summary>
    /// Card variants with their own properties in PredefinedIoCardProperties.
    /// </summary>
    public enum IoCardSubTypes
    {
        ID11,
        ID11_Cascade,
        ID21,
        ID21_Cascadce,
        M24,
        M25_Midi_Cns,
        M25_Midi_Cps,
        M25_Mini_Cns,
        M25_Mini_Cps,
        M32,
        M52
    }
}
