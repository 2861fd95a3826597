/*
 * Keeps a fixed catalogue, built once by the static constructor, of which value type each signal
 * name carries and on which card types it occurs. Lookups filter that catalogue by card type,
 * signal name or both. An entry listed under All matches every card type, so such entries appear
 * for whatever card type is asked for. Each lookup returns a new list, but its elements are the
 * same entry objects the catalogue holds.
 */
namespace Lorvilio.NightWatch.IoBox.Dcas
{
    public static class IoCardSignalValueTypeMap
    {
        private static HashSet<IoCardSignalDataType> _map;

        static IoCardSignalValueTypeMap()
        {
            PopulateMap();
        }

        private static void PopulateMap()
        {
            var list = new HashSet<IoCardSignalDataType>();

            // Entries tagged All apply to every card type through the All checks in Get and
            // GetAll.
            list.Add(new IoCardSignalDataType(IoCardSignalNames.IN, typeof(bool), IoCardTypes.All));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.OUT, typeof(bool), IoCardTypes.All));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.CNT, typeof(int), IoCardTypes.All));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.CYC, typeof(int), IoCardTypes.All));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.VN, typeof(double), IoCardTypes.D11, IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.INF_SPD, typeof(bool), IoCardTypes.D11, IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.INF, typeof(bool), IoCardTypes.D11, IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.HSC_MUL, typeof(int), IoCardTypes.D11, IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.HSC, typeof(int), IoCardTypes.D11, IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.HSC_DIF, typeof(int), IoCardTypes.D11, IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.HSC_FLT, typeof(int), IoCardTypes.D11, IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.HSC_IN, typeof(bool), IoCardTypes.D11, IoCardTypes.D21));
            // This is the only entry limited to D21 alone, so Get(D11, HSC_IN_MULT_MODE) returns
            // null.
            list.Add(new IoCardSignalDataType(IoCardSignalNames.HSC_IN_MULT_MODE, typeof(bool), IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.WM, typeof(string), IoCardTypes.D11, IoCardTypes.D21));
            list.Add(new IoCardSignalDataType(IoCardSignalNames.SMP, typeof(int), IoCardTypes.M25));

            _map = list;
        }

        /// <summary>
        /// For M25 this yields the four All entries IN, OUT, CNT and CYC plus SMP.
        /// </summary>
        public static List<IoCardSignalDataType> Get(IoCardTypes cardType)
        {
            return _map.Where(mp => mp.CardTypes.Contains(cardType) || mp.CardTypes.Contains(IoCardTypes.All)).ToList();
        }

        public static List<IoCardSignalDataType> Get(IoCardSignalNames signalName)
        {
            return _map.Where(mp => mp.SignalName == signalName).ToList();
        }

        /// <summary>
        /// Returns null when nothing matches; since each name is added once above, at most one
        /// entry can match.
        /// </summary>
        public static IoCardSignalDataType Get(IoCardTypes cardType, IoCardSignalNames signalName)
        {
            return GetAll(cardType, signalName).FirstOrDefault();
        }

        public static List<IoCardSignalDataType> GetAll(IoCardTypes cardType, IoCardSignalNames signalName)
        {
            return _map.Where(mp =>
                mp.SignalName == signalName &&
                (mp.CardTypes.Contains(cardType) ||
                mp.CardTypes.Contains(IoCardTypes.All))).ToList();
        }

        public static List<IoCardSignalDataType> GetAll()
        {
            return _map.ToList();
        }
    }
}
