/*
 * Parses one "&"-separated key=value record from a D1, D2 or M2-5 card into Signal objects. A
 * single regex with several anchored alternatives both validates the record and labels each field
 * by the suffix of its group name. Parse uses CanParse as its gate, then resolves the card type
 * from the Id field. Each bitmap field (_b) becomes one bool[] signal, each integer field (_i) one
 * double[] signal holding all its captures, and every other named field a string signal. All
 * signals from one record get the same UTC receive time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lorvilio.NightWatch.IoBox.Dcas;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.IoBox.Parsers
{
    public sealed class SignalParserIDCardsAlt : SignalParser
    {
        /// <summary>
        /// Built once in the constructor and shared by CanParse and Parse, so validation and
        /// extraction always use the same compiled pattern.
        /// </summary>
        private readonly Regex _regexValidator;
        /// <summary>
        /// Each alternative is anchored with ^ and \z, so the whole string must be exactly one
        /// record, with no trailing text or newline. When a name such as CNT_i or CYC_i repeats
        /// inside one alternative, .NET collects every occurrence as a separate capture of one
        /// group, in left-to-right order. The suffix _b or _i, or no suffix, decides how Parse
        /// builds the signal.
        /// </summary>
        private readonly string RegexPattern = "^ID=(?<Id>D1-[0-9])&VN=(?<VN>[0-9]{1,}[.][0-9]{1,})&WM=(?<WM>(\\bFLT|N_FLT\\b))&INF_SPD=(?<INF_SPD>[0-9]{1,})&IN=(?<IN_b>[0-1]{8})&INF=(?<INF_b>[0-1]{8})&OUT=(?<OUT_b>[0-1]{4,12})&CNT1=(?<CNT_i>[0-9]{1,})&CYC1=(?<CYC_i>[0-9]{1,})&CNT2=(?<CNT_i>[0-9]{1,})&CYC2=(?<CYC_i>[0-9]{1,})&CNT3=(?<CNT_i>[0-9]{1,})&CYC3=(?<CYC_i>[0-9]{1,})&CNT4=(?<CNT_i>[0-9]{1,})&CYC4=(?<CYC_i>[0-9]{1,})&CNT5=(?<CNT_i>[0-9]{1,})&CYC5=(?<CYC_i>[0-9]{1,})&CNT6=(?<CNT_i>[0-9]{1,})&CYC6=(?<CYC_i>[0-9]{1,})&CNT7=(?<CNT_i>[0-9]{1,})&CYC7=(?<CYC_i>[0-9]{1,})&CNT8=(?<CNT_i>[0-9]{1,})&CYC8=(?<CYC_i>[0-9]{1,})&HSC_MUL=(?<HSC_MUL>[0-9]{1,})&HSC=(?<HSC>((-?)[0-9]{1,}))&HSC_DIF=(?<HSC_DIF>((-?)[0-9]{1,}))&HSC_FLT=(?<HSC_FLT>[0-9]{1,})&HSC_IN=(?<HSC_IN_b>[0-1]{3})\\z|^ID=(?<Id>D2-[0-9])&VN=(?<VN>[0-9]{1,}[.][0-9]{1,})&WM=(?<WM>(\\bFLT|N_FLT\\b))&INF_SPD=(?<INF_SPD>[0-9]{1,})&IN=(?<IN_b>[0-1]{12})&INF=(?<INF_b>[0-1]{12})&OUT=(?<OUT_b>[0-1]{4,12})&CNT1=(?<CNT_i>[0-9]{1,})&CYC1=(?<CYC_i>[0-9]{1,})&CNT2=(?<CNT_i>[0-9]{1,})&CYC2=(?<CYC_i>[0-9]{1,})&CNT3=(?<CNT_i>[0-9]{1,})&CYC3=(?<CYC_i>[0-9]{1,})&CNT4=(?<CNT_i>[0-9]{1,})&CYC4=(?<CYC_i>[0-9]{1,})&CNT5=(?<CNT_i>[0-9]{1,})&CYC5=(?<CYC_i>[0-9]{1,})&CNT6=(?<CNT_i>[0-9]{1,})&CYC6=(?<CYC_i>[0-9]{1,})&CNT7=(?<CNT_i>[0-9]{1,})&CYC7=(?<CYC_i>[0-9]{1,})&CNT8=(?<CNT_i>[0-9]{1,})&CYC8=(?<CYC_i>[0-9]{1,})&CNT9=(?<CNT_i>[0-9]{1,})&CYC9=(?<CYC_i>[0-9]{1,})&CNT10=(?<CNT_i>[0-9]{1,})&CYC10=(?<CYC_i>[0-9]{1,})&CNT11=(?<CNT_i>[0-9]{1,})&CYC11=(?<CYC_i>[0-9]{1,})&CNT12=(?<CNT_i>[0-9]{1,})&CYC12=(?<CYC_i>[0-9]{1,})&HSC_MUL=(?<HSC_MUL>[0-9]{1,})&HSC=(?<HSC>((-?)[0-9]{1,}))&HSC_DIF=(?<HSC_DIF>((-?)[0-9]{1,}))&HSC_FLT=(?<HSC_FLT>[0-9]{1,})&HSC_IN=(?<HSC_IN_b>[0-1]{3})-(?<HSC_IN_MULT_MODE>(\\bX4|X2\\b))\\z|^ID=(?<Id>M2-5)&WM=(\\b0|1\\b)&IN=(?<IN_b>[0-1]{16})&OUT=(?<OUT_b>[0-1]{4})&CNT0=(?<CNT_i>[0-9]{1,})&CNT1=(?<CNT_i>[0-9]{1,})\\z|^ID=(?<Id>M2-5)&WM=(\\b0|1\\b)&IN=(?<IN_b>[0-1]{16})&OUT=(?<OUT_b>[0-1]{4})&CNT0=(?<CNT_i>[0-9]{1,})&CYC0=(?<CYC_i>[0-9]{1,})&SMP0=(?<SMP_i>[0-9]{1,})&CNT1=(?<CNT_i>[0-9]{1,})&CYC1=(?<CYC_i>[0-9]{1,})&SMP1=(?<SMP_i>[0-9]{1,})&CNT2=(?<CNT_i>[0-9]{1,})&CYC2=(?<CYC_i>[0-9]{1,})&SMP2=(?<SMP_i>[0-9]{1,})&CNT3=(?<CNT_i>[0-9]{1,})&CYC3=(?<CYC_i>[0-9]{1,})&SMP3=(?<SMP_i>[0-9]{1,})&CNT4=(?<CNT_i>[0-9]{1,})&CYC4=(?<CYC_i>[0-9]{1,})&SMP4=(?<SMP_i>[0-9]{1,})&CNT5=(?<CNT_i>[0-9]{1,})&CYC5=(?<CYC_i>[0-9]{1,})&SMP5=(?<SMP_i>[0-9]{1,})&CNT6=(?<CNT_i>[0-9]{1,})&CYC6=(?<CYC_i>[0-9]{1,})&SMP6=(?<SMP_i>[0-9]{1,})&CNT7=(?<CNT_i>[0-9]{1,})&CYC7=(?<CYC_i>[0-9]{1,})&SMP7=(?<SMP_i>[0-9]{1,})&CNT8=(?<CNT_i>[0-9]{1,})&CYC8=(?<CYC_i>[0-9]{1,})&SMP8=(?<SMP_i>[0-9]{1,})&CNT9=(?<CNT_i>[0-9]{1,})&CYC9=(?<CYC_i>[0-9]{1,})&SMP9=(?<SMP_i>[0-9]{1,})&CNT10=(?<CNT_i>[0-9]{1,})&CYC10=(?<CYC_i>[0-9]{1,})&SMP10=(?<SMP_i>[0-9]{1,})&CNT11=(?<CNT_i>[0-9]{1,})&CYC11=(?<CYC_i>[0-9]{1,})&SMP11=(?<SMP_i>[0-9]{1,})&CNT12=(?<CNT_i>[0-9]{1,})&CYC12=(?<CYC_i>[0-9]{1,})&SMP12=(?<SMP_i>[0-9]{1,})&CNT13=(?<CNT_i>[0-9]{1,})&CYC13=(?<CYC_i>[0-9]{1,})&SMP13=(?<SMP_i>[0-9]{1,})&CNT14=(?<CNT_i>[0-9]{1,})&CYC14=(?<CYC_i>[0-9]{1,})&SMP14=(?<SMP_i>[0-9]{1,})&CNT15=(?<CNT_i>[0-9]{1,})&CYC15=(?<CYC_i>[0-9]{1,})&SMP15=(?<SMP_i>[0-9]{1,})\\z|^ID=(?<Id>M2-5)&WM=(\\b0|1\\b)&IN=(?<IN_b>[0-1]{8})&OUT=(?<OUT_b>[0-1]{4})&CNT0=(?<CNT_i>[0-9]{1,})&CNT1=(?<CNT_i>[0-9]{1,})\\z|^ID=(?<Id>M2-5)&WM=(\\b0|1\\b)&IN=(?<IN_b>[0-1]{8})&OUT=(?<OUT_b>[0-1]{4})&CNT0=(?<CNT_i>[0-9]{1,})&CYC0=(?<CYC_i>[0-9]{1,})&SMP0=(?<SMP_i>[0-9]{1,})&CNT1=(?<CNT_i>[0-9]{1,})&CYC1=(?<CYC_i>[0-9]{1,})&SMP1=(?<SMP_i>[0-9]{1,})&CNT2=(?<CNT_i>[0-9]{1,})&CYC2=(?<CYC_i>[0-9]{1,})&SMP2=(?<SMP_i>[0-9]{1,})&CNT3=(?<CNT_i>[0-9]{1,})&CYC3=(?<CYC_i>[0-9]{1,})&SMP3=(?<SMP_i>[0-9]{1,})&CNT4=(?<CNT_i>[0-9]{1,})&CYC4=(?<CYC_i>[0-9]{1,})&SMP4=(?<SMP_i>[0-9]{1,})&CNT5=(?<CNT_i>[0-9]{1,})&CYC5=(?<CYC_i>[0-9]{1,})&SMP5=(?<SMP_i>[0-9]{1,})&CNT6=(?<CNT_i>[0-9]{1,})&CYC6=(?<CYC_i>[0-9]{1,})&SMP6=(?<SMP_i>[0-9]{1,})&CNT7=(?<CNT_i>[0-9]{1,})&CYC7=(?<CYC_i>[0-9]{1,})&SMP7=(?<SMP_i>[0-9]{1,})\\z";

        public SignalParserIDCardsAlt()
        {
            _regexValidator = new Regex(RegexPattern, RegexOptions.IgnoreCase|RegexOptions.Compiled|RegexOptions.Singleline);
        }

        /// <summary>
        /// True only when the entire string matches one of the alternatives.
        /// </summary>
        public override bool CanParse(string data)
        {
                return _regexValidator.IsMatch(data);
        }
    
        /// <summary>
        /// The signals returned by this overload carry a null source and sender.
        /// </summary>
        public override List<Signal> Parse(string data)
        {
            return Parse(null, null, data);
        }

        /// <summary>
        /// Classifies a group name by its suffix and strips it. "IN_b" gives (Bitmap, "IN"),
        /// "CNT_i" gives (Integer, "CNT"), and "VN" has no suffix, so it stays a Status signal
        /// named "VN". Replace removes every "_b" or "_i" in the name, not only the trailing one.
        /// </summary>
        public (IoCardSignalTypes, string) GetSignalType(string groupName)
        {
            if (groupName.EndsWith("_b"))
                return (IoCardSignalTypes.Bitmap, groupName.Replace("_b", ""));

            if (groupName.EndsWith("_i"))
                return (IoCardSignalTypes.Integer, groupName.Replace("_i", ""));

            return (IoCardSignalTypes.Status, groupName);
        }

        /// <summary>
        /// Returns null, not an empty list, for data that fails the pattern, so callers must check
        /// for null. The timestamp is read once before any signal is built.
        /// </summary>
        public override List<Signal> Parse(SignalSource source, string sender, string data)
        {
            if (!CanParse(data))
                return null;
            var utcNow = NwTimeService.UtcNow;

            var signalsFound = new List<Signal>();
            var match = _regexValidator.Match(data);

            // GetGroupNames also lists numbered groups, such as 0 for the whole match and the
            // unnamed WM alternatives of M2-5, and int.TryParse drops these; Id is dropped because
            // it only selects the card type. Groups from alternatives that did not match have no
            // captures, so a D1 record yields nothing for SMP.
            var allGroupNames = _regexValidator.GetGroupNames()
                                               .Where(v =>
                                               {
                                                   if (!int.TryParse(v, out int outV))
                                                       if (v != "Id")
                                                           return true;

                                                   return false;
                                               })
                                               .Select(v => v);

            // MCard is kept when the Id text, with its dashes removed, is not an IoCardTypes name;
            // for example "D1-3" is tried as "D13".
            var inputCardType  = IoCardTypes.MCard;
            var inputCardIdVal = match.Groups["Id"];
            if (inputCardIdVal != null)
            {
                if (Enum.TryParse(inputCardIdVal.Value.Replace("-", ""), out IoCardTypes resolvedInputIoCardType))
                    inputCardType = resolvedInputIoCardType;
            }

            foreach (var cardSignalGroupName in allGroupNames)
            {
                var cardSignalGroupVal   = match.Groups[cardSignalGroupName];
                // The 1-based counter restarts for each group name and advances once per capture.
                int cardSignalGroupIndex = 1;
                foreach (var cardSignalGroupCaptureVal in cardSignalGroupVal.Captures)
                {
                    var val = cardSignalGroupCaptureVal.ToString();

                    (var sigType, var name) = GetSignalType(cardSignalGroupName);
                    // Every bitmap group occurs once per alternative, so each capture becomes its
                    // own bool[] signal.
                    if (sigType == IoCardSignalTypes.Bitmap)
                    {
                        var parseRes = ParseBitmapSignal(source, sender, name, val, inputCardType);
                        signalsFound.Add(parseRes);
                    }

                    // All captures of one integer group share one double[] signal named after the
                    // group. The first capture finds no such signal and creates one sized to the
                    // group's capture count, and later captures fill the next slots. In a D1
                    // record, CNT1..CNT8 land in CNT[0]..CNT[7].
                    if (sigType == IoCardSignalTypes.Integer)
                    {
                        //Encontrar o pai do valor inteiro
                        var sig = signalsFound.Where(x => x.RealValueType == typeof(double[]))
                                              .Cast<Signal<double[]>>()
                                              .FirstOrDefault(x => x.Name == name);
                        if (sig == null)
                        {
                            //Se não existir o pai, cria o pai
                            sig = new Signal<double[]>(source, sender, name, new double[cardSignalGroupVal.Captures.Count])
                            {
                                ValueRank = 1
                            };
                            signalsFound.Add(sig);
                        }

                        //Aponta o filho para dentro do campo Data do pai 
                        double.TryParse(val, out double v);
                        // The regex admits only digits here, so TryParse succeeds; the 1-based
                        // counter is shifted to the 0-based slot.
                        sig.Value[cardSignalGroupIndex - 1] = v;
                    }

                    // Unsuffixed groups such as VN, WM, HSC or HSC_IN_MULT_MODE keep their raw
                    // text, with "name=value" as the signal text, e.g. "VN=1.2".
                    if (sigType == IoCardSignalTypes.Status)
                    {
                        var parseRes = new Signal<string>(source, sender, name, val, $"{name}={val}");
                        signalsFound.Add(parseRes);
                    }

                    cardSignalGroupIndex++;
                }
            }
            signalsFound.ForEach(s => s.ReceivedOnUtc = utcNow);
            return signalsFound;
        }

        /// <summary>
        /// Reverses the bit string so that index 0 is its rightmost character: "00000101" gives
        /// Value[0]=true, Value[1]=false, Value[2]=true and the rest false. The array length
        /// follows the captured string, so OUT gives 4 to 12 entries.
        /// </summary>
        private Signal ParseBitmapSignal(SignalSource source, string sender, string signalName,
            string input, IoCardTypes cardType)
        {
            var asArray = input.ToCharArray().Reverse().ToArray();
            var sig = new Signal<bool[]>(source, sender, signalName, new bool[asArray.Length])
            {
                ValueRank = 1
            };

            for (int i = 0; i < asArray.Length; i++)
                sig.Value[i] = asArray[i] == '1';

            return sig;
        }
    }
}
