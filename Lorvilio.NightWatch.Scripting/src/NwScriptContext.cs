/*
 * Holds the collector config, the device and a name-to-value variable table for one script run. It
 * also gives helpers that turn either a single value or a collection into typed arrays or lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Scripting
{
    public class NwScriptContext : IDisposable
    {
        public DataCollectorConfig Config { get; private set; }
        public Device Device { get; private set; }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was never set, because Variables is a
        /// Dictionary.
        /// </summary>
        public object this[string varName] => Variables?[varName];
        /// <summary>
        /// Calls ToExpando on every read instead of caching one result.
        /// </summary>
        public ExpandoObject Vars => Variables?.ToExpando();

        private IDictionary<string, object> Variables { get; } = new Dictionary<string, object>();

        private bool _disposedValue;

        public NwScriptContext(DataCollectorConfig config, Device device)
        {
            Device = device;
            Config = config;
        }

        public void ClearVariables()
        {
            Variables.Clear();
        }

        public void SetVariable(string varName, object value)
        {
            // Adds the name or overwrites it; a duplicate name replaces the earlier value.
            Variables[varName] = value;
        }

        // ReSharper disable once UnusedMember.Global
        public T[] ToArrayOf<T>(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is not ICollection coll)
            {
                return new T[] { (T)value };
            }

            return coll.Cast<T>().ToArray();
        }

        // ReSharper disable once UnusedMember.Global
        public List<T> ToListOf<T>(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is not ICollection coll)
            {
                return new List<T> { (T)value };
            }

            return coll.Cast<T>().ToList();
        }

        // ReSharper disable once UnusedMember.Global
        public T[] CastToArray<T>(object value, Func<object, T> convert)
        {
            return CastToList(value, convert)?.ToArray();
        }


        // ReSharper disable once UnusedMember.Global
        public List<T> CastToList<T>(object value, Func<object, T> convert)
        {
            if (value == null)
            {
                return null;
            }

            if (value is not ICollection<object> coll)
            {
                return new List<T> { convert(value) };
            }

            return coll.Select(m => convert(m)).ToList();
        }

        /// <summary>
        /// Clears the variables and drops the config and device, so Config and Device read null
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Variables?.Clear();

            Device = null;
            Config = null;
        }
    }
}
