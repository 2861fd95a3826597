/*
 * Pairs a Redis key with an optional array of values. The key must be non-blank. Values are
 * trimmed of null or whitespace entries and then turned into RedisValue items.
 */
using System.Collections.Generic;
using System.Linq;
using StackExchange.Redis;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.ActorModel.Support
{
    public class RedisPayload
    {
        public RedisKey Key { get; private set; }


        public RedisValue[] Values { get; private set; }


        /// <summary>
        /// With this constructor Values stays null; only the key is set.
        /// </summary>
        public RedisPayload(string key)
        {
            SetKey(key);
        }


        public RedisPayload(string key, params string[] values)
        {
            SetKey(key);
            SetValues(values);
        }


        private void SetKey(string key)
        {
            // Null, empty or whitespace-only keys are all rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new System.ArgumentNullException(nameof(key));
            }

            Key = new RedisKey(key);
        }

        private void SetValues(ICollection<string> values)
        {
            // Blank entries are dropped, so { "x", " ", null } leaves only "x".
            List<string> valuesToUse = values?.Where(v => !string.IsNullOrWhiteSpace(v)).ToList();

            if (!values.HasItems())
            {
                throw new System.ArgumentException("Values should contain one or more non whitespace and non null values!");
            }

            Values = valuesToUse?.Select(v => new RedisValue(v.ToString())).ToArray();
        }
    }
}
