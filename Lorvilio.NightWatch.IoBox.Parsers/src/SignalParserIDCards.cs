/*
 * Recognises one query-string-like status message from an I/O card and splits it into IoCardSignal
 * objects. A single regex with six alternatives validates the whole message and names its fields.
 * Each group name's suffix decides how its captured values are emitted: _b bitmaps become one Bool
 * signal per character, _i counters become one Int signal per repeated capture, and other named
 * groups become one SignalContainer signal each. The Id group is not emitted; instead it decides
 * the card type passed to every signal. CanParse and Parse share the same compiled regex, and
 * Parse returns null for messages that don't match.
 */
using System.Text.RegularExpressions;
using Lorvilio.NightWatch.IoBox.Dcas;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.IoBox.Parsers;

public sealed class SignalParserIDCards : SignalParser
{
    /// <summary>
    /// Six alternatives, each anchored with ^ and \z, so a trailing newline or an extra field fails
    /// the match. They cover D1 cards with 8-bit IN/INF and 8 counter/cycle pairs, and D2 cards
    /// with 12-bit IN/INF, 12 pairs and an X4/X2 mode suffix. They also cover M2-5 cards with 16-
    /// or 8-bit inputs, carrying either two counters or counter/cycle/sample triples. Reusing a
    /// name such as CNT_i for several fields makes .NET collect every occurrence as a capture of
    /// one group, in message order.
    /// </summary>
    readonly string RegexPattern = @"^ID=(?<Id>D1-[0-9])&VN=(?<VN>[0-9]{1,}[.][0-9]{1,})&WM=(?<WM>(\bFLT|N_FLT\b))&INF_SPD=(?<INF_SPD>[0-9]{1,})&IN=(?<IN_b>[0-1]{8})&INF=(?<INF_b>[0-1]{8})&OUT=(?<OUT_b>[0-1]{4,12})&CNT1=(?<CNT_i>[0-9]{1,})&CYC1=(?<CYC_i>[0-9]{1,})&CNT2=(?<CNT_i>[0-9]{1,})&CYC2=(?<CYC_i>[0-9]{1,})&CNT3=(?<CNT_i>[0-9]{1,})&CYC3=(?<CYC_i>[0-9]{1,})&CNT4=(?<CNT_i>[0-9]{1,})&CYC4=(?<CYC_i>[0-9]{1,})&CNT5=(?<CNT_i>[0-9]{1,})&CYC5=(?<CYC_i>[0-9]{1,})&CNT6=(?<CNT_i>[0-9]{1,})&CYC6=(?<CYC_i>[0-9]{1,})&CNT7=(?<CNT_i>[0-9]{1,})&CYC7=(?<CYC_i>[0-9]{1,})&CNT8=(?<CNT_i>[0-9]{1,})&CYC8=(?<CYC_i>[0-9]{1,})&HSC_MUL=(?<HSC_MUL>[0-9]{1,})&HSC=(?<HSC>((-?)[0-9]{1,}))&HSC_DIF=(?<HSC_DIF>((-?)[0-9]{1,}))&HSC_FLT=(?<HSC_FLT>[0-9]{1,})&HSC_IN=(?<HSC_IN_b>[0-1]{3})\z|^ID=(?<Id>D2-[0-9])&VN=(?<VN>[0-9]{1,}[.][0-9]{1,})&WM=(?<WM>(\bFLT|N_FLT\b))&INF_SPD=(?<INF_SPD>[0-9]{1,})&IN=(?<IN_b>[0-1]{12})&INF=(?<INF_b>[0-1]{12})&OUT=(?<OUT_b>[0-1]{4,12})&CNT1=(?<CNT_i>[0-9]{1,})&CYC1=(?<CYC_i>[0-9]{1,})&CNT2=(?<CNT_i>[0-9]{1,})&CYC2=(?<CYC_i>[0-9]{1,})&CNT3=(?<CNT_i>[0-9]{1,})&CYC3=(?<CYC_i>[0-9]{1,})&CNT4=(?<CNT_i>[0-9]{1,})&CYC4=(?<CYC_i>[0-9]{1,})&CNT5=(?<CNT_i>[0-9]{1,})&CYC5=(?<CYC_i>[0-9]{1,})&CNT6=(?<CNT_i>[0-9]{1,})&CYC6=(?<CYC_i>[0-9]{1,})&CNT7=(?<CNT_i>[0-9]{1,})&CYC7=(?<CYC_i>[0-9]{1,})&CNT8=(?<CNT_i>[0-9]{1,})&CYC8=(?<CYC_i>[0-9]{1,})&CNT9=(?<CNT_i>[0-9]{1,})&CYC9=(?<CYC_i>[0-9]{1,})&CNT10=(?<CNT_i>[0-9]{1,})&CYC10=(?<CYC_i>[0-9]{1,})&CNT11=(?<CNT_i>[0-9]{1,})&CYC11=(?<CYC_i>[0-9]{1,})&CNT12=(?<CNT_i>[0-9]{1,})&CYC12=(?<CYC_i>[0-9]{1,})&HSC_MUL=(?<HSC_MUL>[0-9]{1,})&HSC=(?<HSC>((-?)[0-9]{1,}))&HSC_DIF=(?<HSC_DIF>((-?)[0-9]{1,}))&HSC_FLT=(?<HSC_FLT>[0-9]{1,})&HSC_IN=(?<HSC_IN_b>[0-1]{3})-(?<HSC_IN_MULT_MODE>(\bX4|X2\b))\z|^ID=(?<Id>M2-5)&WM=(\b0|1\b)&IN=(?<IN_b>[0-1]{16})&OUT=(?<OUT_b>[0-1]{4})&CNT0=(?<CNT_i>[0-9]{1,})&CNT1=(?<CNT_i>[0-9]{1,})\z|^ID=(?<Id>M2-5)&WM=(\b0|1\b)&IN=(?<IN_b>[0-1]{16})&OUT=(?<OUT_b>[0-1]{4})&CNT0=(?<CNT_i>[0-9]{1,})&CYC0=(?<CYC_i>[0-9]{1,})&SMP0=(?<SMP_i>[0-9]{1,})&CNT1=(?<CNT_i>[0-9]{1,})&CYC1=(?<CYC_i>[0-9]{1,})&SMP1=(?<SMP_i>[0-9]{1,})&CNT2=(?<CNT_i>[0-9]{1,})&CYC2=(?<CYC_i>[0-9]{1,})&SMP2=(?<SMP_i>[0-9]{1,})&CNT3=(?<CNT_i>[0-9]{1,})&CYC3=(?<CYC_i>[0-9]{1,})&SMP3=(?<SMP_i>[0-9]{1,})&CNT4=(?<CNT_i>[0-9]{1,})&CYC4=(?<CYC_i>[0-9]{1,})&SMP4=(?<SMP_i>[0-9]{1,})&CNT5=(?<CNT_i>[0-9]{1,})&CYC5=(?<CYC_i>[0-9]{1,})&SMP5=(?<SMP_i>[0-9]{1,})&CNT6=(?<CNT_i>[0-9]{1,})&CYC6=(?<CYC_i>[0-9]{1,})&SMP6=(?<SMP_i>[0-9]{1,})&CNT7=(?<CNT_i>[0-9]{1,})&CYC7=(?<CYC_i>[0-9]{1,})&SMP7=(?<SMP_i>[0-9]{1,})&CNT8=(?<CNT_i>[0-9]{1,})&CYC8=(?<CYC_i>[0-9]{1,})&SMP8=(?<SMP_i>[0-9]{1,})&CNT9=(?<CNT_i>[0-9]{1,})&CYC9=(?<CYC_i>[0-9]{1,})&SMP9=(?<SMP_i>[0-9]{1,})&CNT10=(?<CNT_i>[0-9]{1,})&CYC10=(?<CYC_i>[0-9]{1,})&SMP10=(?<SMP_i>[0-9]{1,})&CNT11=(?<CNT_i>[0-9]{1,})&CYC11=(?<CYC_i>[0-9]{1,})&SMP11=(?<SMP_i>[0-9]{1,})&CNT12=(?<CNT_i>[0-9]{1,})&CYC12=(?<CYC_i>[0-9]{1,})&SMP12=(?<SMP_i>[0-9]{1,})&CNT13=(?<CNT_i>[0-9]{1,})&CYC13=(?<CYC_i>[0-9]{1,})&SMP13=(?<SMP_i>[0-9]{1,})&CNT14=(?<CNT_i>[0-9]{1,})&CYC14=(?<CYC_i>[0-9]{1,})&SMP14=(?<SMP_i>[0-9]{1,})&CNT15=(?<CNT_i>[0-9]{1,})&CYC15=(?<CYC_i>[0-9]{1,})&SMP15=(?<SMP_i>[0-9]{1,})\z|^ID=(?<Id>M2-5)&WM=(\b0|1\b)&IN=(?<IN_b>[0-1]{8})&OUT=(?<OUT_b>[0-1]{4})&CNT0=(?<CNT_i>[0-9]{1,})&CNT1=(?<CNT_i>[0-9]{1,})\z|^ID=(?<Id>M2-5)&WM=(\b0|1\b)&IN=(?<IN_b>[0-1]{8})&OUT=(?<OUT_b>[0-1]{4})&CNT0=(?<CNT_i>[0-9]{1,})&CYC0=(?<CYC_i>[0-9]{1,})&SMP0=(?<SMP_i>[0-9]{1,})&CNT1=(?<CNT_i>[0-9]{1,})&CYC1=(?<CYC_i>[0-9]{1,})&SMP1=(?<SMP_i>[0-9]{1,})&CNT2=(?<CNT_i>[0-9]{1,})&CYC2=(?<CYC_i>[0-9]{1,})&SMP2=(?<SMP_i>[0-9]{1,})&CNT3=(?<CNT_i>[0-9]{1,})&CYC3=(?<CYC_i>[0-9]{1,})&SMP3=(?<SMP_i>[0-9]{1,})&CNT4=(?<CNT_i>[0-9]{1,})&CYC4=(?<CYC_i>[0-9]{1,})&SMP4=(?<SMP_i>[0-9]{1,})&CNT5=(?<CNT_i>[0-9]{1,})&CYC5=(?<CYC_i>[0-9]{1,})&SMP5=(?<SMP_i>[0-9]{1,})&CNT6=(?<CNT_i>[0-9]{1,})&CYC6=(?<CYC_i>[0-9]{1,})&SMP6=(?<SMP_i>[0-9]{1,})&CNT7=(?<CNT_i>[0-9]{1,})&CYC7=(?<CYC_i>[0-9]{1,})&SMP7=(?<SMP_i>[0-9]{1,})\z";

    private readonly Regex _regexValidator;

    public SignalParserIDCards()
    {
        // IgnoreCase lets lowercase keys and ids match as well. The pattern is compiled once per
        // parser instance.
        _regexValidator = new Regex(RegexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    }

    public override bool CanParse(string data)
    {
        // Regex.IsMatch throws ArgumentNullException for null input, so null is not reported as
        // false here.
        return _regexValidator.IsMatch(data);
    }

    public override List<Signal> Parse(string data)
    {
        return Parse(null, null, data);
    }

    /// <summary>
    /// The suffix decides the signal kind, and every occurrence of it is removed from the name. For
    /// example, "HSC_IN_b" gives (Bool, "HSC_IN"), "CYC_i" gives (Int, "CYC"), and "VN" stays a
    /// SignalContainer.
    /// </summary>
    public (IoCardSignalTypes, string) GetSignalType(string groupName)
    {
        if (groupName.EndsWith("_b"))
            return (IoCardSignalTypes.Bool, groupName.Replace("_b", ""));

        if (groupName.EndsWith("_i"))
            return (IoCardSignalTypes.Int, groupName.Replace("_i", ""));

        return (IoCardSignalTypes.SignalContainer, groupName);
    }

    public override List<Signal> Parse(SignalSource source, string sender, string data)
    {
        if (!CanParse(data))
            return null;

        var now = NwTimeService.UtcNow;
        var result = new List<Signal>();
        // Only groups in the alternative that matched have captures, so SMP_i, for example,
        // contributes nothing to a D1 message.
        var match = _regexValidator.Match(data);

        // Numeric names belong to the unnamed groups, such as the WM alternation wrappers, and are
        // skipped. Id is skipped too, because it only sets the card type.
        var groupNames = _regexValidator.GetGroupNames()
                                        .Where(v => !int.TryParse(v, out _) && v != "Id")
                                        .Select(v => v);

        // Stays in effect when the id text doesn't parse as an IoCardTypes name.
        IoCardTypes cardType = IoCardTypes.D1_1;
        var idGroup = match.Groups["Id"];
        if (idGroup is not null)
        {
            // The hyphen is dropped before parsing, so "M2-5" is tried as "M25". The parse is
            // case-sensitive, so a lowercase id that the regex accepted leaves the default in
            // place.
            if (Enum.TryParse(idGroup.Value.Replace("-", ""), out IoCardTypes ioCardType))
            {
                cardType = ioCardType;
            }
        }

        foreach (var groupName in groupNames)
        {
            var group = match.Groups[groupName];
            // Counts this group's captures from 1, and the zero-based form becomes the signal
            // index. So CNT1 to CNT8 of a D1 message get indexes 0 to 7.
            int seq = 1;
            foreach (Capture capture in group.Captures)
            {
                var value = capture.Value.ToString();

                var (signalType, name) = GetSignalType(groupName);

                if (signalType == IoCardSignalTypes.Bool)
                {
                    var signals = ParseBitmapSignal(source, sender, name, value, cardType);
                    result.AddRange(signals);
                }
                else if (signalType == IoCardSignalTypes.Int)
                {
                    // The raw text is rebuilt with the zero-based index. For example, the first
                    // CNT capture with value 12 gives "CNT0=12", whatever number the message used.
                    var signal = new IoCardSignal(source, sender, name, value, seq - 1, seq, $"{name}{(seq - 1)}={value}", IoCardSignalTypes.Int, cardType);
                    result.Add(signal);
                }
                else if (signalType == IoCardSignalTypes.SignalContainer)
                {
                    // Container values carry no index or position.
                    var signal = new IoCardSignal(source, sender, name, value, null, null, name + "=" + value, IoCardSignalTypes.SignalContainer, cardType);
                    result.Add(signal);
                }
                seq++;
            }
        }

        // Stamped after building, so every signal of the message shares the time read before
        // matching.
        result.ForEach(s => s.ReceivedOnUtc = now);
        return result;
    }

    /// <summary>
    /// Emits one Bool signal per character of a 0/1 string, each carrying the whole bitmap as its
    /// raw text.
    /// </summary>
    private List<Signal> ParseBitmapSignal(SignalSource source, string sender, string signalName, string input, IoCardTypes cardType)
    {
        var result = new List<Signal>();
        // Reversed so that index 0 is the rightmost bit.
        var chars = input.ToCharArray().Reverse().ToArray();
        for (int i = 0; i < chars.Length; i++)
        {
            // endPos maps back to the character's 1-based position from the left. For "100", i=0
            // is the final '0' at position 3, and i=2 is the '1' at position 1.
            int endPos = input.Length - i;
            var signal = new IoCardSignal(source, sender, signalName, chars[i].ToString(), i, endPos, signalName + "=" + input, IoCardSignalTypes.Bool, cardType);
            result.Add(signal);
        }

        return result;
    }
}
