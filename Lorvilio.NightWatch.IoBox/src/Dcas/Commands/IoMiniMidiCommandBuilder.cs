/*
 * Builds text commands for a mini I/O card and hands each one to the base class's _AddIoCommand as
 * a pair of command type and command text. Most methods check a 1-based input number and turn it
 * into a zero-based index. With a module number, that index is offset by the module's count of
 * channels, written in hexadecimal and joined to a short letter code. Each method returns the same
 * builder, so calls chain and the commands are added in call order.
 */
using System;

namespace Lorvilio.NightWatch.IoBox.Dcas.Commands;

public class IoMiniMidiCommandBuilder : IoCardCommandBuilderBase
{
    public IoMiniMidiCommandBuilder(IoCardProperties cardProps, IoCommandBuilderModes mode = IoCommandBuilderModes.Unified)
        : base(cardProps, mode) { }

    public IoMiniMidiCommandBuilder(IoCardSubTypes cardType, IoCommandBuilderModes mode = IoCommandBuilderModes.Unified)
        : base(cardType, mode) { }

    /// <summary>
    /// The work-mode command is skipped without error when the card properties report no support,
    /// so the chain carries on unchanged. Otherwise the type and the text are both "CW" followed by
    /// the enum's integer value.
    /// </summary>
    public IoMiniMidiCommandBuilder WithWorkMode(IoMiniMidiWorkModes mode)
    {
        if (!CardProperties.SupportsWorkMode)
        {
            return this;
        }

        var cmdType = "CW" + ((int)mode);
        _AddIoCommand(cmdType, cmdType);
        return this;
    }

    public IoMiniMidiCommandBuilder WithOutput(bool value, int outputNo, int outputsPerModule = 4, int? moduleNo = null)
    {
        if (outputNo <= 0)
        {
            throw new ArgumentException("Output no should be greater than 0!");
        }

        string parameter = "";
        if (moduleNo != null)
        {
            // The result is a flat index across modules: module 3, output 3 with 4 outputs per
            // module gives (2*4)+2 = 10, which is written as "A".
            int actualOutputNumber = (((moduleNo - 1) * outputsPerModule) + (outputNo - 1)).Value;
            parameter = actualOutputNumber.ToString("X");
        }
        else
        {
            parameter = (outputNo - 1).ToString("X");
        }
        
        // The index follows the on/off code, so turning on that output gives "CEA" and turning it
        // off gives "CDA".
        var ioCmdType = (value ? "CE" : "CD") + parameter;
        var ioCmd = ioCmdType ?? "";

        _AddIoCommand(ioCmdType, ioCmd);
        return this;
    }

    public IoMiniMidiCommandBuilder ResetCounter(int counterNo, int countersPerModule = 2, int? moduleNo = null)
    {
        if (counterNo <= 0)
        {
            throw new ArgumentException("Counter no should be greater than 0!");
        }

        string parameter;
        if (moduleNo != null)
        {
            // With the default of 2 counters per module, module 2 counter 1 gives (1*2)+0 = 2, so
            // the command is "CZ2".
            int actualCounterNumber = (((moduleNo - 1) * countersPerModule) + (counterNo - 1)).Value;
            parameter = actualCounterNumber.ToString("X");
        }
        else
        {
            parameter = (counterNo - 1).ToString("X");
        }

        var ioCmdType = "CZ" + parameter;
        var ioCmd = ioCmdType ?? "";

        _AddIoCommand(ioCmdType, ioCmd);
        return this;
    }

    private IoMiniMidiCommandBuilder _StartStopCounter(bool start, int counterNo, int countersPerModule = 2, int? moduleNo = null)
    {
        if (counterNo <= 0)
        {
            throw new ArgumentException("Counter no should be greater than 0!");
        }

        string parameter = "";
        if (moduleNo != null)
        {
            int actualCounterNumber = (((moduleNo - 1) * countersPerModule) + (counterNo - 1)).Value;
            parameter = actualCounterNumber.ToString("X");
        }
        else
        {
            parameter = (counterNo - 1).ToString("X");
        }

        // Here the index sits between "C" and the suffix, so starting counter 1 gives "C0S" and
        // stopping it gives "C0F".
        var ioCmdType = "C" + parameter + (start ? "S" : "F");
        var ioCmd = ioCmdType ?? "";

        _AddIoCommand(ioCmdType, ioCmd);
        return this;
    }

    public IoMiniMidiCommandBuilder StartCounter(int counterNo, int countersPerModule = 2, int? moduleNo = null)
    {
        return _StartStopCounter(true, counterNo, countersPerModule, moduleNo);
    }

    public IoMiniMidiCommandBuilder StopCounter(int counterNo, int countersPerModule = 2, int? moduleNo = null)
    {
        return _StartStopCounter(false, counterNo, countersPerModule, moduleNo);
    }

    public IoMiniMidiCommandBuilder WithCounterValue(int counterNo, int value, int countersPerModule = 2, int? moduleNo = null)
    {
        if (counterNo <= 0)
        {
            throw new ArgumentException("Counter no should be greater than 0!");
        }
        if (value < 0)
        {
            throw new ArgumentException("Value should be a positive integer!");
        }

        string parameter;
        if (moduleNo != null)
        {
            int actualCounterNumber = (((moduleNo - 1) * countersPerModule) + (counterNo - 1)).Value;
            parameter = actualCounterNumber.ToString("X");
        }
        else
        {
            parameter = (counterNo - 1).ToString("X");
        }

        var ioCmdType = "CV" + parameter;
        // The type keeps only the counter code, while the text also holds the decimal value
        // between S and F. For example, counter 2 with value 150 gives type "CV1" and text
        // "CV1S150F".
        var ioCmd = $"{ioCmdType}S{value}F";

        _AddIoCommand(ioCmdType, ioCmd);
        return this;
    }

    public IoMiniMidiCommandBuilder WithCounterSampling(int counterNo, int samplingTimeInMilliseconds)
    {
        if (counterNo <= 0)
        {
            throw new ArgumentException("Counter no should be greater than 0!");
        }
        if(samplingTimeInMilliseconds <= 0)
        {
            throw new ArgumentException("Sampling time in milliseconds should be a positive value!");
        }

        // There is no module offset here, and the index is written in decimal, so counter 12 gives
        // "CP11" rather than "CPB".
        var ioCmdType = $"CP{counterNo - 1}";
        var ioCmd = $"{ioCmdType}S{samplingTimeInMilliseconds}F";

        _AddIoCommand(ioCmdType, ioCmd);
        return this;
    }

    public IoMiniMidiCommandBuilder Query()
    {
        var ioCmdType = "CAS";
        var ioCmd = ioCmdType;

        // The type is the fixed key "QUERY_INF" instead of the command text. The mode is passed as
        // Unified whatever mode this builder was created with.
        _AddIoCommand("QUERY_INF", ioCmd, IoCommandBuilderModes.Unified);
        return this;
    }
}
