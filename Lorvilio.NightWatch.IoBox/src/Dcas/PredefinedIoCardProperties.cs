/*
 * Holds the built-in property set for each known card subtype and the mapping from each subtype to
 * its card type, both filled once by the static constructor. GetProps hands out the stored
 * IoCardProperties object itself, so every caller for a subtype shares one instance and sees
 * changes made through it. GetCardType backs IoCardProperties.CardType, and GetSubTypes runs the
 * mapping in reverse. Looking up a subtype that is missing from a table throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorvilio.NightWatch.IoBox.Dcas
{
    public static class PredefinedIoCardProperties
    {
        /// <summary>
        /// Add in PrepareProps throws on a repeated key, which would fail the whole static
        /// initialisation with a TypeInitializationException.
        /// </summary>
        private static Dictionary<IoCardSubTypes, IoCardProperties> _props;
        /// <summary>
        /// Many-to-one: several subtypes share a card type, for example the four M25 subtypes all
        /// map to M25.
        /// </summary>
        private static Dictionary<IoCardSubTypes, IoCardTypes> _subTypeMap;

        static PredefinedIoCardProperties()
        {
            _props = new Dictionary<IoCardSubTypes, IoCardProperties>();
            _subTypeMap = new Dictionary<IoCardSubTypes, IoCardTypes>();

            // The two fills are independent, because the object initialisers only set CardSubType
            // and never read CardType.
            PrepareProps();

            PrepareIoCardTypeSubTypeMappings();
        }

        private static void PrepareProps()
        {
            // Modules, CountersPerModule and OutputsPerModule are set for no subtype here, so
            // HasModules is false for all of them.
            _props.Add(IoCardSubTypes.ID11,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.ID11,
                    Inputs = 8,
                    Outputs = 4,
                    Counters = 8,
                    HasHsc = true,
                    SupportsInputFilterTiming = true,
                    SupportsInputTiming = true,
                    SupportsInformationSpeed = true,
                    SupportsCounterFilterMode = true,
                    SupportsCounterFilterTiming = true,
                    SupportsCounterStartStop = true,
                    SupportsQuery = true
                });

            // Outputs are 4 + 1 * 8 = 12; every other value matches ID11.
            _props.Add(IoCardSubTypes.ID11_Cascade,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.ID11_Cascade,
                    Inputs = 8,
                    Outputs = 4 + (1 * 8),
                    Counters = 8,
                    HasHsc = true,
                    SupportsInputFilterTiming = true,
                    SupportsInputTiming = true,
                    SupportsInformationSpeed = true,
                    SupportsCounterFilterMode = true,
                    SupportsCounterFilterTiming = true,
                    SupportsCounterStartStop = true,
                    SupportsQuery = true
                });

            _props.Add(IoCardSubTypes.ID21,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.ID21,
                    Inputs = 12,
                    Outputs = 4,
                    Counters = 12,
                    HasHsc = true,
                    SupportsInputFilterTiming = true,
                    SupportsInputTiming = true,
                    SupportsInformationSpeed = true,
                    SupportsCounterFilterMode = true,
                    SupportsCounterFilterTiming = true,
                    SupportsCounterStartStop = true,
                    SupportsQuery = true
                });

            // Same 12 outputs as ID11_Cascade; the other values match ID21.
            _props.Add(IoCardSubTypes.ID21_Cascadce,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.ID21_Cascadce,
                    Inputs = 12,
                    Outputs = 4 + (1 * 8),
                    Counters = 12,
                    HasHsc = true,
                    SupportsInputFilterTiming = true,
                    SupportsInputTiming = true,
                    SupportsInformationSpeed = true,
                    SupportsCounterFilterMode = true,
                    SupportsCounterFilterTiming = true,
                    SupportsCounterStartStop = true,
                    SupportsQuery = true
                });

            // M24, M32 and M52 set only counts and SupportsWorkMode, so every other Supports flag
            // and HasHsc stay false.
            _props.Add(IoCardSubTypes.M24,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.M24,
                    Inputs = 8,
                    Outputs = 4,
                    Counters = 4,
                    SupportsWorkMode = true
                });

            // The four M25 subtypes set no feature flag at all; they differ only in Inputs (16 or
            // 8) and Counters.
            _props.Add(IoCardSubTypes.M25_Midi_Cns,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.M25_Midi_Cns,
                    Inputs = 16,
                    Outputs = 4,
                    Counters = 2
                });

            _props.Add(IoCardSubTypes.M25_Midi_Cps,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.M25_Midi_Cps,
                    Inputs = 16,
                    Outputs = 4,
                    Counters = 16
                });

            _props.Add(IoCardSubTypes.M25_Mini_Cns,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.M25_Mini_Cns,
                    Inputs = 8,
                    Outputs = 4,
                    Counters = 2
                });

            _props.Add(IoCardSubTypes.M25_Mini_Cps,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.M25_Mini_Cps,
                    Inputs = 8,
                    Outputs = 4,
                    Counters = 8
                });

            _props.Add(IoCardSubTypes.M32,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.M32,
                    Inputs = 4,
                    Outputs = 2,
                    Counters = 1,
                    SupportsWorkMode = true
                });

            _props.Add(IoCardSubTypes.M52,
                new IoCardProperties
                {
                    CardSubType = IoCardSubTypes.M52,
                    Inputs = 16,
                    Outputs = 4,
                    Counters = 2,
                    SupportsWorkMode = true
                });
        }

        /// <summary>
        /// Returns the shared stored instance, not a copy.
        /// </summary>
        public static IoCardProperties GetProps(IoCardSubTypes cardSubType)
        {            
            return _props[cardSubType];
        }

        /// <summary>
        /// For example, ID21_Cascadce gives D21 and M25_Mini_Cps gives M25.
        /// </summary>
        public static IoCardTypes GetCardType(IoCardSubTypes cardSubType)
        {
            return _subTypeMap[cardSubType];
        }

        /// <summary>
        /// Dictionary keys are unique, so each matching subtype appears once. D11 gives ID11 and
        /// ID11_Cascade, and a card type with no subtype, such as All, gives an empty list.
        /// </summary>
        public static List<IoCardSubTypes> GetSubTypes(IoCardTypes cardType)
        {
            return _subTypeMap.Where(x => x.Value == cardType).Select(x => x.Key).Distinct().ToList();
        }

        /// <summary>
        /// Every subtype given properties in PrepareProps also gets a card type here, so GetProps
        /// and GetCardType succeed for the same eleven subtypes.
        /// </summary>
        private static void PrepareIoCardTypeSubTypeMappings()
        {
            _subTypeMap.Add(IoCardSubTypes.ID11, IoCardTypes.D11);
            _subTypeMap.Add(IoCardSubTypes.ID11_Cascade, IoCardTypes.D11);
            _subTypeMap.Add(IoCardSubTypes.ID21, IoCardTypes.D21);
            _subTypeMap.Add(IoCardSubTypes.ID21_Cascadce, IoCardTypes.D21);
            _subTypeMap.Add(IoCardSubTypes.M24, IoCardTypes.M24);
            _subTypeMap.Add(IoCardSubTypes.M32, IoCardTypes.M32);
            _subTypeMap.Add(IoCardSubTypes.M52, IoCardTypes.M52);
            _subTypeMap.Add(IoCardSubTypes.M25_Midi_Cns, IoCardTypes.M25);
            _subTypeMap.Add(IoCardSubTypes.M25_Midi_Cps, IoCardTypes.M25);
            _subTypeMap.Add(IoCardSubTypes.M25_Mini_Cns, IoCardTypes.M25);
            _subTypeMap.Add(IoCardSubTypes.M25_Mini_Cps, IoCardTypes.M25);
        }
    }
}
