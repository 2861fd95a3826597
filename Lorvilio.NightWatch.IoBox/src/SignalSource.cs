/*
 * Abstract source of raw text that subclasses feed into ExecuteParsers, which hands the data to
 * registered SignalParser instances and raises DataReceived with the signals they produce. Parsers
 * sit in one dictionary keyed by their runtime type's full name, so at most one parser per
 * concrete type can be registered. Subclasses implement StartReceiving and StopReceiving, set
 * IsReceiving, and may override Dispose(bool) to release resources.
 */
using System;
using System.Collections.Generic;
using Lorvilio.NightWatch.IoBox.Commons;

namespace Lorvilio.NightWatch.IoBox;

public abstract class SignalSource : IDisposable
{
    public event EventHandler<SignalSourceDataReceivedArgs>? DataReceived;
    
    protected Dictionary<string, SignalParser> _signalParsers = new();

    public bool IsReceiving { get; protected set; }
    
    public string Name { get; private set; }
    
    protected SignalSource(string name)
    {
        // Null, empty and whitespace-only names all throw ArgumentNullException.
        Checks.ExecuteIf(() => string.IsNullOrWhiteSpace(name),
            () => { throw new ArgumentNullException(nameof(name)); });
        Name = name;
    }
    
    public void RegisterParser(SignalParser parser)
    {
        // A null parser fails here with NullReferenceException; a second instance of the same
        // concrete type throws LorvilioException.
        var key = parser.GetType().FullName;
        Checks.ExecuteIf(() => _signalParsers.ContainsKey(key),
            () => { throw new LorvilioException($"Signal parser '{key}' already registered!"); });
        
        _signalParsers.Add(key, parser);
    }
    
    public void UnregisterParser<T>(T? parser = null) where T : class
    {
        // With an instance, its runtime type gives the key; without one, typeof(T) does, so
        // passing only a base type argument will not remove a derived parser. Unknown keys are
        // ignored.
        var key = parser?.GetType().FullName ?? typeof(T).FullName!;
        if (_signalParsers.ContainsKey(key))
            _signalParsers.Remove(key);
    }

    public bool IsParserRegistered<T>(T? parser = null) where T : class
    {
        var key = parser?.GetType().FullName ?? typeof(T).FullName!;
        return _signalParsers.ContainsKey(key);
    }
    
    public abstract void StartReceiving();
    
    public abstract void StopReceiving();
    
    protected void ExecuteParsers(string sender, string data)
    {
        if (_signalParsers.Count == 0)
            return;
        
        // Only the first parser whose CanParse accepts the data, in dictionary enumeration order,
        // runs; if its result is empty, no event fires and no other parser is tried. Exceptions
        // from parsers or event handlers reach the caller.
        foreach(var signalParser in _signalParsers.Values )
        {
            try
            {
                if (!signalParser.CanParse(data)) 
                    continue;
                
                var signals = signalParser.Parse(this, sender, data);
                OnDataReceived(sender, signals);
                
                return;
            }
            catch (Exception)
            {
                throw;
            }
        }
        
    }

    protected virtual void OnDataReceived(string sender, List<Signal> signals)
    {
        // Lists that HasItems rejects raise no event.
        if(!signals.HasItems()) return;

        var eventArgs = new SignalSourceDataReceivedArgs(sender) { Signals = signals };
        DataReceived?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// No-op hook that subclasses override to free resources; the public Dispose calls it with
    /// true.
    /// </summary>
    protected virtual void Dispose(bool disposing) { }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
