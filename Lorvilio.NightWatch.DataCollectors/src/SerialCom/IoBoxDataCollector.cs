using System.Collections.Concurrent;
using System.Globalization;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.Commons;
using Lorvilio.NightWatch.DataCollector.Simulation;
using Lorvilio.NightWatch.IoBox;
using Lorvilio.NightWatch.IoBox.Dcas;
using Lorvilio.NightWatch.IoBox.Dcas.Commands;
using Lorvilio.NightWatch.IoBox.Parsers;
using Lorvilio.NightWatch.IoBox.Serial;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.DataCollector.SerialCom;

/// <summary>
/// Collects IoBox cards (D1/D2, M2-4/M2-5/M3-2/M5-2) and DatLog loggers on Device.ComPort with the
/// settings of Device.SerialPortConfg: per device a SerialPortSignalSource with a
/// LorvilioSerialPort and the IoBox parsers. The status query of the IoBox command builders is sent
/// when collection starts and on every interval; until the card has answered both queries are
/// sent (CMD+INF for D cards, CAS for mini/midi cards). Every parsed status line, asked for or
/// not, becomes readings named as the MQ IotBox path names them, "&lt;ComPort&gt;.&lt;signal&gt;"
/// (COM3.IN, COM3.CNT; matched case-insensitively), bit and counter signals with their Index and
/// values typed by IoCardSignalValueTypeMap. A port that does not open, or a query still
/// unanswered at the next one, is retried per SerialPortRetryPolicy and reported.
/// </summary>
public class IoBoxDataCollector : DataCollectorBase
{
    private readonly ConcurrentDictionary<Guid, Card> _cards = new();

    private sealed class Card
    {
        public SerialPortSignalSource Source;
        public List<IoCardCommand> Query = QueryOf(null);
        public volatile bool Waiting;
    }

    public IoBoxDataCollector(DataCollectorConfig config, INightWatchLogger logger) : base(config, logger)
    {
    }

    public override bool SupportOnDemandData => false;

    protected override bool IsPushSource(Device device) => true;

    protected override NwRetryPolicyBase RetryPolicy => _config.SerialPortRetryPolicy;

    protected override Task ConnectPushSourceAsync(Device device, CancellationToken ct)
    {
        var card = _cards.GetOrAdd(device.Uid, _ => NewCard(device));
        card.Source.StartReceiving();
        if (!card.Source.IsReceiving || !card.Source.TryToOpenClosedPorts())
        {
            throw new NightWatchException($"Can not open serial port '{device.ComPort}'. Device={device}");
        }

        var unanswered = card.Waiting;
        card.Waiting = true;
        card.Source.WriteCommands(device.ComPort, card.Query);
        // Writing blocks (100 ms a command): a stop meanwhile must not be reported as no answer.
        ct.ThrowIfCancellationRequested();
        if (unanswered) throw new TimeoutException($"No answer to the status query on '{device.ComPort}'. Device={device}");

        return Task.CompletedTask;
    }

    private Card NewCard(Device device)
    {
        var settings = device.SerialPortConfg ?? new Models.NwSerialPortConfig();
        var card = new Card { Source = new SerialPortSignalSource($"IoBox {device.Uid}", _log) };
        card.Source.RegisterPort<LorvilioSerialPort>(new SerialPortConfig
        {
            PortName = device.ComPort,
            NewLine = settings.NewLine,
            BaudRate = settings.BaudRate,
            Parity = settings.Parity?.ToIoParity(),
            DataBits = settings.DataBits,
            StopBits = settings.StopBits?.ToIoStopBits()
        });
        card.Source.RegisterParser(new SignalParserIDCards());
        card.Source.RegisterParser(new SignalParserMCards());
        card.Source.RegisterParser(new DatLogSignalParser());
        card.Source.DataReceived += (_, e) => OnSignals(device, card, e.Signals);
        return card;
    }

    /// <summary>
    /// The card's own query once its type is known from a status line, else both.
    /// </summary>
    private static List<IoCardCommand> QueryOf(IoCardTypes? cardType) => cardType switch
    {
        null => QueryOf(IoCardTypes.D11).Concat(QueryOf(IoCardTypes.MCard)).ToList(),
        IoCardTypes.D11 or IoCardTypes.D21 => new IoBoxCommandBuilder(PredefinedIoCardProperties.GetSubTypes(cardType.Value).First()).Query().Build(),
        _ => new IoMiniMidiCommandBuilder(PredefinedIoCardProperties.GetSubTypes(cardType.Value).DefaultIfEmpty(IoCardSubTypes.M24).First()).Query().Build()
    };

    private void OnSignals(Device device, Card card, List<Signal> signals)
    {
        try
        {
            card.Waiting = false;
            var cardType = signals.OfType<IoCardSignal>().FirstOrDefault()?.CardType;
            if (cardType != null) card.Query = QueryOf(cardType);

            var readings = EnabledReadings(device).Where(x => !x.ReadingDef.IsExpression).ToList();
            var items = (from s in signals
                         let name = $"{device.ComPort?.Trim()}.{s.Name?.Trim()}"
                         from x in readings
                         where string.Equals(x.ReadingDef.Name, name, StringComparison.OrdinalIgnoreCase)
                         select new RawDataItem
                         {
                             Unit = x.Unit,
                             ReadingDef = x.ReadingDef,
                             Value = s is IoCardSignal c ? ValueOf(c) : s.ValueUntyped,
                             Index = s is IoCardSignal { SignalType: not IoCardSignalTypes.Status } ? s.Index : null,
                             ReceivedOnUtc = s.ReceivedOnUtc
                         }).ToList();

            EnqueueRawData(device, items);
        }
        catch (Exception ex)
        {
            // This runs on the port's read callback, where an exception would end the process.
            RaiseError(DataCollectorError.FromException(ex, $"Can not process data. Device={device}", device.Uid));
        }
    }

    /// <summary>
    /// The card sends text; the value map gives the type of each signal name.
    /// </summary>
    private static object ValueOf(IoCardSignal signal)
    {
        var type = Enum.TryParse<IoCardSignalNames>(signal.Name, true, out var name) ? IoCardSignalValueTypeMap.Get(signal.CardType, name)?.DataType : null;
        if (type == typeof(bool) && signal.Value is "0" or "1") return signal.Value == "1";
        if (type == typeof(int) && int.TryParse(signal.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
        if (type == typeof(double) && double.TryParse(signal.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
        return signal.Value;
    }

    protected override Task StopPushSourceAsync(Device device)
    {
        if (_cards.TryRemove(device.Uid, out var card))
        {
            card.Source.UnregisterPort(device.ComPort);
            card.Source.Dispose();
        }

        return Task.CompletedTask;
    }
}
