/*
 * Builds text commands for an IO card through a fluent API. Each With, Set, Start, Stop or Query
 * method checks a capability flag or count in CardProperties, validates its numbers, and passes a
 * key plus the command text to the base class's _AddIoCommand. When the card lacks the feature, or
 * a number falls outside the card's range, the call is dropped and the builder is returned
 * unchanged; invalid arguments throw ArgumentException instead. The overridden
 * CommandValueDecorator wraps command values with the CMD+ prefix and a newline for the base
 * class.
 */
using System;
using Lorvilio.NightWatch.IoBox.Commons;

namespace Lorvilio.NightWatch.IoBox.Dcas.Commands;

public class IoBoxCommandBuilder : IoCardCommandBuilderBase
{
    /// <summary>
    /// Prefix and terminator that CommandValueDecorator puts around a command value.
    /// </summary>
    private static string CMD = "CMD+";
    private static string NEW_LINE = "\n";
    
    /// <summary>
    /// Both constructors only forward to the base, one with explicit card properties and one with a
    /// card subtype; mode defaults to Unified.
    /// </summary>
    public IoBoxCommandBuilder(IoCardProperties cardProps, IoCommandBuilderModes mode = IoCommandBuilderModes.Unified)
        : base(cardProps, mode)
    {
    }

    public IoBoxCommandBuilder(IoCardSubTypes cardType, IoCommandBuilderModes mode = IoCommandBuilderModes.Unified)
        : base(cardType, mode)
    {
    }

    public IoBoxCommandBuilder WithHscMode(IoCardHscModes mode)
    {
        if (!CardProperties.HasHsc)
            return this;
        
        // The enum member's name is embedded in the value, so a mode named X yields HSC_X_MODE;
        // unlike the other HSC commands this value carries no '=' part.
        var value = $"HSC_{mode}_MODE";
        _AddIoCommand("HSC_MODE",value);
        return this;
    }
    
    public IoBoxCommandBuilder WithHscFilter(IoCardHscFilters filter = IoCardHscFilters.ClockDivide_1)
    {
        if (!CardProperties.HasHsc)
            return this;
        
        // The filter is sent as its underlying integer, not its name.
        var value = $"HSC_FLT={((int)filter)}";
        _AddIoCommand("HSC_FLT", value);
        return this;
    }

    public IoBoxCommandBuilder WithHscCounter(int value)
    {
        if (!CardProperties.HasHsc)
            return this;
        
        // Zero passes; only negative counts throw.
        if(value < 0)
            throw new ArgumentException("HSC counter value should be greater than 0!");
        
        var cmd = $"HSC_CNT={value}";
        _AddIoCommand("HSC_CNT", cmd);
        return this;
    }
        
    public IoBoxCommandBuilder SetHscMultiplier(int multiplier)
    {
        if (!CardProperties.HasHsc)
            return this;
        
        // Bounds are inclusive and fit one byte: 255 is accepted, while 256 or -1 throws.
        if(multiplier < 0 || multiplier > 0xFF)
            throw new ArgumentException("Invalid HSC multiplier. Valid values are 0 <= multiplier <= 255" );
        
        var cmd = $"HSC_MUL={multiplier}";
        _AddIoCommand("HSC_MUL", cmd);
        return this;
    }
    
    public IoBoxCommandBuilder WithOutput(bool value, int? outputNo = null )
    {
        // This pattern is false for null, so a missing number passes and selects the all-outputs
        // form below.
        if(outputNo is <= 0 )
            throw new ArgumentException("Output no should be greater than 0!");
        
        // A number outside 1..Outputs, as judged by NotBetween, is ignored rather than rejected.
        if (outputNo.HasValue && outputNo.NotBetween(1, CardProperties.Outputs))
            return this;
        
        // Example: WithOutput(true, 3) gives OUT3=1, and WithOutput(false) gives OUTS=0.
        var n = outputNo.HasValue ? outputNo.ToString() : "S";
        var cmd = $"OUT{n}={(value ? 1 : 0)}";
        // The whole command is its own key, so OUT3=1 and OUT3=0 are registered under different
        // keys.
        _AddIoCommand(cmd,cmd);

        return this;
    }

    public IoBoxCommandBuilder WithInputFilterTiming(IoCardFilterTypes type,int inputNo, int timingInMilliseconds)
    {
        // Support is checked before validation here, so bad arguments are silently ignored on
        // cards without input filter timing, while WithCounterValue and the counter methods
        // validate first and throw either way.
        if (!CardProperties.SupportsInputFilterTiming)
            return this;

        if (inputNo <= 0)
            throw new ArgumentException("Input no should be greater than 0!");

        if (timingInMilliseconds <= 0)
            throw new ArgumentException("Timing in milliseconds should be greater than 0!");

        // The filter type's name is embedded and inputNo has only a lower bound; input 2 with 50
        // ms gives IN2_CF_<type>=50.
        var key = $"IN{inputNo}_CF_{type}";
        var value = $"{key}={timingInMilliseconds}";
        _AddIoCommand(key, value);
        
        return this;
    }
    
    public IoBoxCommandBuilder WithInputTiming( int inputNo, int timingInMilliseconds)
    {
        if (!CardProperties.SupportsInputTiming)
            return this;

        if (inputNo <= 0)
            throw new ArgumentException("Input no should be greater than 0!");

        if (timingInMilliseconds <= 0)
            throw new ArgumentException("Timing in milliseconds should be greater than 0!");
        
        // Example: input 4 with 100 ms gives key IN4_ST and command IN4_ST=100.
        var key = $"IN{inputNo}_ST";
        var value = $"{key}={timingInMilliseconds}";
        
        _AddIoCommand(key, value);
        return this;
    }

    public IoBoxCommandBuilder WithCounterValue(int counterNo, int value)
    {
        // Arguments are validated before the range check, so a negative value throws even when
        // counterNo exceeds the card's counters and would otherwise be skipped.
        if(counterNo <= 0)
            throw new ArgumentException("Counter no should be greater than 0!");

        if (value < 0)
            throw new ArgumentException("Value should be a positive integer!");
        
        if(counterNo.NotBetween(1, CardProperties.Counters))
            return this;
        
        var key = $"CNT{counterNo}";
        var com = $"{key}={value}";
        _AddIoCommand(key,com);
        
        return this;
    }
    
    public IoBoxCommandBuilder WithSpeed(IoCradSpeedModes speed)
    {
        if (!CardProperties.SupportsInformationSpeed)
            return this;

        var key = $"INF_SPEED";
        // The speed mode goes out as its integer value under key INF_SPEED.
        var com = $"{key}={(int)speed}";
        _AddIoCommand(key, com);

        return this;
    }
    
    public IoBoxCommandBuilder WithCounterFilterMode(IoCardCounterFilterModes mode)
    {
        if(!CardProperties.SupportsCounterFilterMode)
            return this;
        
        // The mode name alone serves as both key and command, so each mode gets its own key.
        var com = $"{mode}";
        
        _AddIoCommand(com, com);
        return this;
    }
    
    public IoBoxCommandBuilder WithCounterFilterTiming(IoCardFilterTypes type, int counterNo, int timingInMilliseconds )
    {
        if(counterNo <= 0)
            throw new ArgumentException("Counter no should be greater than 0!");
        
        if (timingInMilliseconds <= 0) 
            throw new ArgumentException("Timing in milliseconds should be greater than 0!");

        if (!CardProperties.SupportsCounterFilterTiming) 
            return this;
        
        if (counterNo.NotBetween(1, CardProperties.Counters)) 
            return this;

        // Counter filters share the IN prefix with input filters but add _CNT_; counter 1 gives
        // IN1_CNT_<type>=<ms>.
        var key = $"IN{counterNo}_CNT_{type}";
        var com = $"{key}={timingInMilliseconds}";
        
        _AddIoCommand(key, com);
        return this;
    }
    
    /// <summary>
    /// Start and stop share the key CNT{n}_START_STOP and differ only in the SC or NC suffix;
    /// StopCounter(2) adds CNT2_NC.
    /// </summary>
    private IoBoxCommandBuilder SetStartStopCounter(int counterNo, bool start)
    {
        if(counterNo <= 0)
            throw new ArgumentException("Counter no should be greater than 0!");
        
        if(!CardProperties.SupportsCounterStartStop) 
            return this;

        if (counterNo.NotBetween(1, CardProperties.Counters)) 
            return this;

        var startStop = start ?"SC" : "NC";
        var key = $"CNT{counterNo}";
        var com = $"{key}_{startStop}";
        
        _AddIoCommand($"{key}_START_STOP", com);
        
        return this;
    }
    
    public IoBoxCommandBuilder StartCounter( int counterNo ) => SetStartStopCounter(counterNo, true);
    
    public IoBoxCommandBuilder StopCounter( int counterNo ) => SetStartStopCounter(counterNo, false);
    
    /// <summary>
    /// HSC counterpart of SetStartStopCounter: key HSC_START_STOP with command HSC_SC or HSC_NC,
    /// and no counter number.
    /// </summary>
    private IoBoxCommandBuilder SetStartStopHsc(bool start)
    {
        if(!CardProperties.HasHsc) 
            return this;
        
        var startStop = start ?"SC" : "NC";
        var com = $"HSC_{startStop}";
        
        _AddIoCommand($"HSC_START_STOP", com);
        
        return this;
    }
    
    public IoBoxCommandBuilder StartHsc() => SetStartStopHsc(true);
    
    public IoBoxCommandBuilder StopHsc() => SetStartStopHsc(false);

    public IoBoxCommandBuilder Query()
    {
        if(!CardProperties.SupportsQuery)
            return this;
        
        var com = $"INF";
        
        // The only call in this class that passes a mode to _AddIoCommand, fixing it to Unified.
        _AddIoCommand($"QUERY_INF", com, IoCommandBuilderModes.Unified);
        return this;
    }

    /// <summary>
    /// Example: HSC_CNT=5 becomes CMD+HSC_CNT=5 followed by NEW_LINE through the Append extension.
    /// </summary>
    protected override string CommandValueDecorator(string value) => $"{CMD}{value}".Append(NEW_LINE);
}
