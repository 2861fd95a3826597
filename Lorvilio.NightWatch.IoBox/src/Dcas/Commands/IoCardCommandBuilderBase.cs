namespace Lorvilio.NightWatch.IoBox.Dcas.Commands;

/// <summary>
/// Collects keyed card commands; Build hands them out in the order they were first added, ready
/// for SerialPortSignalSource.WriteCommands.
/// </summary>
public abstract class IoCardCommandBuilderBase
{
    private readonly List<IoCardCommand> _commands = new List<IoCardCommand>();

    public IoCardProperties CardProperties { get; private set; }

    private readonly IoCommandBuilderModes _mode;

    protected IoCardCommandBuilderBase(IoCardProperties cardProps, IoCommandBuilderModes mode)
    {
        CardProperties = cardProps;
        _mode = mode;
    }

    protected IoCardCommandBuilderBase(IoCardSubTypes cardSubType, IoCommandBuilderModes mode)
        : this(PredefinedIoCardProperties.GetProps(cardSubType), mode)
    {
    }

    protected void _AddIoCommand(string key, string value) => _AddIoCommand(key, value, _mode);

    /// <summary>
    /// Unified: a command with a key already present replaces the earlier one in its place.
    /// </summary>
    protected void _AddIoCommand(string key, string value, IoCommandBuilderModes mode)
    {
        var command = _commands.FirstOrDefault(c => c.Key == key);
        if (command == null)
        {
            command = new IoCardCommand { Key = key };
            _commands.Add(command);
        }
        command.Value = CommandValueDecorator(value);
    }

    /// <summary>
    /// Turns a command value into the text sent to the card.
    /// </summary>
    protected virtual string CommandValueDecorator(string value) => value;

    public List<IoCardCommand> Build()
    {
        return _commands.Select((c, i) => new IoCardCommand { Order = i + 1, Key = c.Key, Value = c.Value }).ToList();
    }
}
