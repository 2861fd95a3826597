/*
 * Small helpers shared across the solution: reflection-based flattening of objects into name/value
 * maps, URL and string helpers, list and dictionary helpers, JSON serialisation with the shared
 * defaults, C#-style type names, and conversion of Modbus register words into numbers. The methods
 * are independent of each other, except that Flatten relies on the private FlattenInto and IsLeaf,
 * and the register conversions build on one another (ToInt32 and ToFloat on ToUInt32).
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;

namespace Lorvilio.NightWatch.Commons;

public static class UtilityExtensions
{
    /// <summary>
    /// Public properties of <paramref name="type"/> as name/value pairs; nested objects are walked and their names
    /// joined with <paramref name="separator"/> (e.g. Device.Time → "DeviceTime" with ""). Null nested objects add nothing.
    /// </summary>
    public static IDictionary<string, object> Flatten(this object o, Type type, string prefix, string separator)
    {
        var result = new Dictionary<string, object>();
        // A null prefix or separator is treated as empty, so flattened names are plain
        // concatenations.
        FlattenInto(result, o, type, prefix ?? "", separator ?? "");
        return result;
    }

    private static void FlattenInto(Dictionary<string, object> result, object o, Type type, string prefix, string separator)
    {
        // A null nested object ends the recursion here, which is why null nested values add no
        // keys.
        if (o == null) { return; }
        // Indexers are skipped because GetValue without index arguments throws for them.
        foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
        {
            var name = prefix + p.Name;
            var value = p.GetValue(o);
            // Leaf values are stored even when null. Other values recurse with their runtime type
            // when present, so properties of a derived type are included; for example prefix
            // "Device", separator "" and property "Time" give "DeviceTime". A later property with
            // the same flattened name overwrites an earlier one.
            if (IsLeaf(p.PropertyType)) { result[name] = value; }
            else { FlattenInto(result, value, value?.GetType() ?? p.PropertyType, name + separator, separator); }
        }
    }

    private static bool IsLeaf(Type t)
    {
        // Nullable<T> is unwrapped first, so int? and DateTime? count as leaves. Any IEnumerable,
        // including arrays and lists, is a leaf and is stored whole rather than walked.
        t = Nullable.GetUnderlyingType(t) ?? t;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
            || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || typeof(IEnumerable).IsAssignableFrom(t);
    }

    /// <summary>Joins with exactly one '/'.</summary>
    public static string CombineUrlPath(string baseUrl, string path)
    {
        if (string.IsNullOrEmpty(path)) { return baseUrl; }
        if (string.IsNullOrEmpty(baseUrl)) { return path; }
        return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
    }

    public static bool HasItems<T>(this IEnumerable<T> source) => source != null && source.Any();

    public static void SafeAddRange<T>(this List<T> list, IEnumerable<T> items)
    {
        if (list != null && items != null) { list.AddRange(items); }
    }

    public static void AddIfNotContains<T>(this List<T> list, T item)
    {
        // Uses the default equality of T and a linear scan of the list.
        if (!list.Contains(item)) { list.Add(item); }
    }

    /// <summary>
    /// An existing value for the key is replaced by the given one, not merged.
    /// </summary>
    public static void AddOrSet<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> d, TKey key, TValue value)
        => d.AddOrUpdate(key, value, (_, _) => value);

    public static bool Equal_Invariant_CI(this string a, string b) => string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);

    /// <summary>System.Text.Json with <see cref="JsonConstants.Default"/>; optionally indented and/or camelCase names.</summary>
    public static string SerializeAsJson<T>(this T value, bool writeIndented = false, bool camelCase = false)
    {
        // A fresh options object on each call, so setting WriteIndented and the naming policy here
        // does not affect other callers.
        var options = JsonConstants.Default();
        options.WriteIndented = writeIndented;
        if (camelCase) { options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase; }
        return JsonSerializer.Serialize(value, options);
    }

    /// <summary>
    /// The four-part check is needed because IPAddress.TryParse also accepts shortened forms such
    /// as "10.1".
    /// </summary>
    public static bool IsValidIpV4(this string s)
        => !string.IsNullOrWhiteSpace(s) && s.Split('.').Length == 4
           && IPAddress.TryParse(s, out var ip) && ip.AddressFamily == AddressFamily.InterNetwork;

    /// <summary>"[prefix] text", the tag style of the config validation messages (e.g. "[Device] …").</summary>
    public static string Prefix(this string text, string prefix) => string.IsNullOrEmpty(prefix) ? text : $"[{prefix}] {text}";

    /// <summary>
    /// Keeps the first max characters and leaves null as null; when s is longer, a negative max
    /// makes Substring throw.
    /// </summary>
    public static string Truncate(this string s, int max) => s == null || s.Length <= max ? s : s.Substring(0, max);

    public static string ToErrorMessage(this Exception e)
    {
        var messages = new List<string>();
        // Walks the InnerException chain outermost first, e.g. "outer --> inner".
        for (var x = e; x != null; x = x.InnerException) { messages.Add(x.Message); }
        return string.Join(" --> ", messages);
    }

    /// <summary>C#-style type name, e.g. "List&lt;int?&gt;".</summary>
    public static string GetDisplayName(this Type t)
    {
        if (t == null) { return null; }
        var underlying = Nullable.GetUnderlyingType(t);
        if (underlying != null) { return underlying.GetDisplayName() + "?"; }
        if (t.IsArray) { return t.GetElementType().GetDisplayName() + "[]"; }
        if (!t.IsGenericType) { return t.Name; }
        // Strips the generic arity suffix ("List`1" becomes "List") and renders the arguments
        // recursively, so List<Nullable<Int32>> gives "List<Int32?>".
        var name = t.Name.Substring(0, t.Name.IndexOf('`') is var i && i > 0 ? i : t.Name.Length);
        return name + "<" + string.Join(", ", t.GetGenericArguments().Select(GetDisplayName)) + ">";
    }

    /// <summary>
    /// Null gives an empty array. "\r\n" is listed before "\r" so that a Windows line break counts
    /// once, and empty lines are kept.
    /// </summary>
    public static string[] SplitToLines(this string s)
        => s == null ? [] : s.Split(["\r\n", "\r", "\n"], StringSplitOptions.None);

    public static ExpandoObject ToExpando(this IDictionary<string, object> d)
    {
        var expando = new ExpandoObject();
        var target = (IDictionary<string, object>)expando;
        // Each key becomes a dynamic member name of the expando.
        foreach (var kv in d) { target[kv.Key] = kv.Value; }
        return expando;
    }

    /// <summary>True while less than <paramref name="seconds"/> have passed since <paramref name="last"/> (local time).</summary>
    public static bool WithinWaitInterval(this DateTime? last, int? seconds)
        => last.HasValue && seconds is > 0 && DateTime.Now - last.Value < TimeSpan.FromSeconds(seconds.Value);

    // Modbus register words → numbers. Multi-register values are big-endian word order: registers[0] is the high word.
    public static ushort ToUInt16(this ushort register) => register;

    /// <summary>
    /// Reinterprets the 16 bits as two's complement, e.g. 0xFFFF gives -1.
    /// </summary>
    public static short ToInt16(this ushort register) => unchecked((short)register);

    /// <summary>
    /// Needs at least two registers, and any further ones are ignored; e.g. [0x0001, 0x0002] gives
    /// 0x00010002 = 65538.
    /// </summary>
    public static uint ToUInt32(this ushort[] registers) => ((uint)registers[0] << 16) | registers[1];

    /// <summary>
    /// Uses the same bits as ToUInt32, read as signed: [0xFFFF, 0xFFFE] gives -2.
    /// </summary>
    public static int ToInt32(this ushort[] registers) => unchecked((int)registers.ToUInt32());

    /// <summary>
    /// Needs at least four registers, with registers[0] as the highest 16 bits.
    /// </summary>
    public static ulong ToUInt64(this ushort[] registers)
        => ((ulong)registers[0] << 48) | ((ulong)registers[1] << 32) | ((ulong)registers[2] << 16) | registers[3];

    /// <summary>
    /// Reinterprets the 32 bits as an IEEE 754 single, e.g. [0x3F80, 0x0000] gives 1.0f.
    /// </summary>
    public static float ToFloat(this ushort[] registers) => BitConverter.Int32BitsToSingle(registers.ToInt32());
}
