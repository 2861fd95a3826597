/*
 * Turns a pipe-separated card record (id, counters, cycles, input bits, output bits) into a flat
 * list of IoCardSignal objects, one per counter or cycle value and one per bit. A single anchored
 * regex with three alternatives validates the record and tags each field through its group name
 * suffix. Parse returns null for records that fail the pattern. Otherwise it resolves the card
 * type from the Id field, expands every capture into signals and stamps them all with one UTC
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lorvilio.NightWatch.IoBox.Dcas;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.IoBox.Parsers
{
    public sealed class SignalParserMCards : SignalParser
    {
        private readonly Regex _regexValidator;
        /// <summary>
        /// For example "M3-2|7|9|1010|01" matches the third alternative: one CNT, one CYC, four
        /// input bits and two output bits. Every named group other than Id ends in _b or _i.
        /// </summary>
        private readonly string RegexPattern = "^(?<Id>M5-2)[|](?<CNT_i>[0-9]{1,})[|](?<CNT_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<IN_b>[0-1]{16})[|](?<OUT_b>[0-1]{4})\\z|^(?<Id>M2-4)[|](?<CNT_i>[0-9]{1,})[|](?<CNT_i>[0-9]{1,})[|](?<CNT_i>[0-9]{1,})[|](?<CNT_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<IN_b>[0-1]{8})[|](?<OUT_b>[0-1]{4})\\z|^(?<Id>M3-2)[|](?<CNT_i>[0-9]{1,})[|](?<CYC_i>[0-9]{1,})[|](?<IN_b>[0-1]{4})[|](?<OUT_b>[0-1]{2})\\z";

        public SignalParserMCards()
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

            // Leaves only the named field groups: the numeric whole-match group and Id are
            // removed.
            var allGroupNames = _regexValidator.GetGroupNames()
                                               .Where(v =>
                                               {
                                                   if (!int.TryParse(v, out int outV))
                                                       if (v != "Id")
                                                           return true;

                                                   return false;
                                               })
                                               .Select(v => v);

            // Falls back to MCard when the dash-free Id is not an IoCardTypes name; "M5-2" is
            // tried as "M52".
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
                int cardSignalGroupIndex = 1;
                foreach (var cardSignalGroupCaptureVal in cardSignalGroupVal.Captures)
                {
                    var val = cardSignalGroupCaptureVal.ToString();

                    (var sigType, var name) = GetSignalType(cardSignalGroupName);
                    // A bitmap expands into one signal per bit, hence AddRange.
                    if (sigType == IoCardSignalTypes.Bitmap)
                    {
                        var parseRes = ParseBitmapSignal(source, sender, name, val, inputCardType);
                        signalsFound.AddRange(parseRes);
                    }

                    // Each integer capture becomes its own signal carrying the 0-based capture
                    // index and the 1-based counter. For "M5-2|10|20|...", CNT yields "CNT0=10" at
                    // index 0 and "CNT1=20" at index 1.
                    if (sigType == IoCardSignalTypes.Integer)
                    {
                        var sig = new IoCardSignal(source, sender, name, val,
                            cardSignalGroupIndex-  1, cardSignalGroupIndex, $"{name}{cardSignalGroupIndex - 1}={val}", 
                            IoCardSignalTypes.Integer, inputCardType);

                        signalsFound.Add(sig);
                    }

                    // With the current pattern no group reaches this branch, because every field
                    // group carries a suffix.
                    if (sigType == IoCardSignalTypes.Status)
                    {
                        var sig = new IoCardSignal(source, sender, name, val, null, null, $"{name}{cardSignalGroupIndex - 1}={val}", 
                                                   IoCardSignalTypes.Status, inputCardType);
                        signalsFound.Add(sig);
                        
                    }

                    cardSignalGroupIndex++;
                }
            }

            signalsFound.ForEach(s => s.ReceivedOnUtc = utcNow);
            return signalsFound;
        }

        /// <summary>
        /// Each character becomes a signal with value "0" or "1". The index i counts from the
        /// right, and bit = length - i counts 1-based from the left. For "0101", i=0 is the last
        /// '1' with bit 4, and i=3 is the first '0' with bit 1. Every bit signal keeps the whole
        /// field as its text, e.g. "IN=0101".
        /// </summary>
        private List<Signal> ParseBitmapSignal(SignalSource source, string sender, string signalName, 
            string input, IoCardTypes cardType)
        {
            var signalsList = new List<Signal>();
            var ar = input.ToCharArray().Reverse().ToArray();
            for (int i = 0; i < ar.Length; i++)
            {
                int bit = input.Length - i;
                var sig = new IoCardSignal(source, sender, signalName, ar[i].ToString(), i, bit, $"{signalName}={input}", 
                    IoCardSignalTypes.Bitmap, cardType);
                signalsList.Add(sig);
            }

            return signalsList;
        }
    }
}
