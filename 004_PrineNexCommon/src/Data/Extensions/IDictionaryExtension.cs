/*
 * Extension methods for dictionaries whose keys and values share one type: a lookup with a
 * fallback default, and a flattening of every pair into one string.
 */
namespace PrineNex.Common.Data.Extensions
{
    using System.Collections.Generic;
    using System.Linq;

    public static class IDictionaryExtension
    {
        public static T ValueOrDefault<T>(this IDictionary<T, T> dict, T key, T defaultValue)
        {
            return dict.ValueOrDefault(new List<T> { key }, defaultValue);
        }

        /// <summary>
        /// Keys are tried in order and the first one present wins, so an empty key list returns
        /// defaultValue.
        /// </summary>
        public static T ValueOrDefault<T>(this IDictionary<T, T> dict, IEnumerable<T> keys, T defaultValue)
        {
            foreach (var key in keys)
            {
                if (dict.ContainsKey(key))
                {
                    return dict[key];
                }
            }

            return defaultValue;
        }

        public static string JoinToString<T>(this IDictionary<T, T> dict, string seperatorKeyValue, string seperator)
        {
            var ret = string.Empty;

            System.Array.ForEach(dict.Keys.ToArray(), k =>
            {
                // Every pair ends with seperator, so {a:1,b:2} with "=" and ";" gives "a=1;b=2;".
                ret += k + seperatorKeyValue + dict[k] + seperator;
            });

            return ret;
        }
    }
}
