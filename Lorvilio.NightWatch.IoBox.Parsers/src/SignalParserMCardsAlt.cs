/*
 * Reads the same pipe-separated card records as the M-card parser but returns compact array
 * signals. Each bitmap field becomes one bool[], each counter or cycle field one double[], and any
 * unsuffixed field a string signal. The regex both validates the record and labels its fields.
 * Parse rejects non-matching input with null, derives the card type from the Id field and walks
 * every capture of every named group. All results share one UTC receive time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lorvilio.NightWatch.IoBox.Dcas;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.IoBox.Parsers
{
    public sealed class SignalParserMCardsAlt : SignalParser
    {
        private readonly Regex _regexValidator;
        /// <summary>
        /// Holds the same three alternatives (M5-2, M2-4, M3-2); each record must end right after
        /// the output bits.
        /// </summary>
        private readonly string RegexPattern = "^(?<Id>M5-2)[|](?<CNT_i>[0-9]{1,})[|](?<CNT_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<IN_b>[0-1]{16})[|](?<OUT_b>[0-1]{4})\\z|^(?<Id>M2-4)[|](?<CNT_i>[0-9]{1,})[|](?<CNT_i>[0-9]{1,})[|](?<CNT_i>[0-9]{1,})[|](?<CNT_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<IN_b>[0-1]{8})[|](?<OUT_b>[0-1]{4})\\z|^(?<Id>M3-2)[|](?<CNT_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<IN_b>[0-1]{4})[|](?<OUT_b>[0-1]{2})\\z";

        public SignalParserMCardsAlt()
        {
            _regexValidator = new Regex(RegexPattern, RegexOptions.IgnoreCase|RegexOptions.Compiled|RegexOptions.Singleline);
        }

        public override bool CanParse(string data)
        {
            return _regexValidator.IsMatch(data);
        }

        public override List<Signal> Parse(string data)
        {
            return Parse(null, null, data);
        }

        public (IoCardSignalTypes, string) GetSignalType(string groupName)
        {
            if (groupName.EndsWith("_b"))
                return (IoCardSignalTypes.Bitmap, groupName.Replace("_b", ""));

            if (groupName.EndsWith("_i"))
                return (IoCardSignalTypes.Integer, groupName.Replace("_i", ""));

            return (IoCardSignalTypes.Status, groupName);
        }

        /// <summary>
        /// Returns null, not an empty list, when the data does not match.
        /// </summary>
        public override List<Signal> Parse(SignalSource source, string sender, string data)
        {
            if (!CanParse(data))
                return null;
            var utcNow = NwTimeService.UtcNow;

            var signalsFound = new List<Signal>();
            var match = _regexValidator.Match(data);

            // Drops numbered groups and Id, leaving CNT_i, CYC_i, IN_b and OUT_b.
            var allGroupNames = _regexValidator.GetGroupNames()
                                               .Where(v =>
                                               {
                                                   if (!int.TryParse(v, out int outV))
                                                       if(v != "Id")
                                                        return true;
                                               
                                                   return false;
                                               })
                                               .Select(v => v);

            // The type stays MCard unless the dash-free Id text parses as an IoCardTypes name.
            var inputCardType  = IoCardTypes.MCard;
            var inputCardIdVal = match.Groups["Id"];
            if (inputCardIdVal != null)
            {
                if (Enum.TryParse(inputCardIdVal.Value.Replace("-",""), out IoCardTypes resolvedInputIoCardType))
                    inputCardType = resolvedInputIoCardType;
            }

            foreach (var cardSignalGroupName in allGroupNames)
            {
                var cardSignalGroupVal   = match.Groups[cardSignalGroupName];
                // The counter restarts at 1 for every group name.
                int cardSignalGroupIndex = 1;
                foreach (var cardSignalGroupCaptureVal in cardSignalGroupVal.Captures)
                {
                    var val = cardSignalGroupCaptureVal.ToString();

                    (var sigType, var name) = GetSignalType(cardSignalGroupName);
                    if (sigType == IoCardSignalTypes.Bitmap)
                    {
                        var parseRes = ParseBitmapSignal(source, sender, name, val, inputCardType);
                        signalsFound.Add(parseRes);
                    }

                    // In an M2-4 record CNT_i has four captures. The first creates a double[4]
                    // signal "CNT" and the next three fill slots 1 to 3. CYC_i becomes a separate
                    // double[2] signal "CYC".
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
                        // TryParse only sees the digit strings the regex allowed; the counter is
                        // 1-based and the slot 0-based.
                        sig.Value[cardSignalGroupIndex - 1] = v;
                    }

                    // No group in the current pattern lacks a suffix, so this branch is not
                    // reached; it would keep the raw text as "name=value".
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

        private Signal ParseBitmapSignal(SignalSource source, string sender, string signalName,
            string input, IoCardTypes cardType)
        {
            // Index 0 is the rightmost character: an M3-2 IN field of "1000" gives Value[3]=true
            // and Value[0] to Value[2] false.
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
