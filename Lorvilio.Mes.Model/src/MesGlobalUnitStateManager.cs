/*
 * Keeps one MesGlobalUnitState per unit key in a concurrent dictionary behind a static instance.
 * Reads never create entries, while the setters create a default state on first write and then
 * change one flag.
 */
using System;
using System.Collections.Concurrent;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Model;

/// <summary>
/// Process-wide singleton holding per-unit flags, safe for concurrent units.
/// </summary>
public class MesGlobalUnitStateManager
{
    #region Instance

    private static readonly MesGlobalUnitStateManager instance;

    static MesGlobalUnitStateManager() {
        instance = new MesGlobalUnitStateManager();
    }

    #endregion
    
    private ConcurrentDictionary<ReadingPayloadUnitKey, MesGlobalUnitState> _state = new ConcurrentDictionary<ReadingPayloadUnitKey, MesGlobalUnitState>();
    
    private MesGlobalUnitStateManager() {

    }
    
    public static MesGlobalUnitStateManager Instance { get { return instance; } }
    
    /// <summary>
    /// Returns null for a null key or for a unit that has never been set.
    /// </summary>
    public MesGlobalUnitState this[ReadingPayloadUnitKey unitKey] {
        get {
            if (unitKey == null) return null;
            return _state.ContainsKey(unitKey) ? _state[unitKey] : null;
        }
    }

    /// <summary>
    /// A null reading gives a null key and therefore a null result.
    /// </summary>
    public MesGlobalUnitState this[ReadingPayload reading] {
        get {
            var unitKey = reading?.UnitKey();
            return this[unitKey];
        }
    }

    /// <summary>
    /// Returns false only for a null key or action, and otherwise true after the action has run on
    /// the stored state.
    /// </summary>
    private Boolean MutateState(ReadingPayloadUnitKey unitKey, Action<MesGlobalUnitState> action) {
        if (action == null) return false;
        if (unitKey == null) return false;

        action.Invoke(_state.GetOrAdd(unitKey, _ => new MesGlobalUnitState()));
        return true;
    }
    
    public Boolean SetUnitOn(ReadingPayloadUnitKey unitKey, Boolean value) =>
        MutateState(unitKey, s => {
            s.IsUnitOn = value;
        });
    
    public Boolean SetTestProdOn(ReadingPayloadUnitKey unitKey, Boolean value) =>
        MutateState(unitKey, s => {
            s.IsTestProd = value;
        });
}
