namespace Lorvilio.NightWatch.IoBox.Dcas
{
    /// <summary>
    /// Signal names as the parsers give them (the regex group names without the "_b"/"_i" suffix).
    /// </summary>
    public enum IoCardSignalNames
    {
        IN,
        OUT,
        CNT,
        CYC,
        VN,
        INF_SPD,
        INF,
        HSC_MUL,
        HSC,
        HSC_DIF,
        HSC_FLT,
        HSC_IN,
        HSC_IN_MULT_MODE,
        WM,
        SMP
    }
}
