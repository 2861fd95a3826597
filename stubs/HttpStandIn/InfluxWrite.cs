// Stand-in of the InfluxDB 2 write endpoint (Debian's influxdb 1.6 has no /api/v2/write):
// POST /api/v2/write?org=&bucket=&precision= with line protocol and an "Authorization: Token …"
// header answers 204, as InfluxDB 2 does; without a token 401, without org or bucket or with a line
// that does not parse 400. The accepted writes stay in the Recorder; Points(recorder) parses them
// into points (measurement, tags, fields, timestamp) per bucket for tests.
using System.Globalization;
using System.Text;

namespace HttpStandIn;

public record InfluxPoint(string Org, string Bucket, string Measurement, Dictionary<string, string> Tags,
    Dictionary<string, object> Fields, long? Timestamp, string Precision)
{
    /// <summary>The timestamp as a time; null when the line had none (the server would use its clock).</summary>
    public DateTimeOffset? Time => Timestamp is { } t
        ? DateTimeOffset.UnixEpoch.AddTicks(Precision switch { "s" => t * 10_000_000, "ms" => t * 10_000, "us" => t * 10, _ => t / 100 })
        : null;
}

public static class InfluxWrite
{
    private const string Path = "/api/v2/write";

    public static void Map(WebApplication app)
    {
        app.MapPost(Path, async (HttpRequest request) =>
        {
            var (_, error, status) = Accept(request.Query["org"], request.Query["bucket"], request.Query["precision"],
                request.Headers.Authorization.ToString(), await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync());
            return error == null ? Results.NoContent() : Results.Json(new { code = status == 401 ? "unauthorized" : "invalid", message = error }, statusCode: status);
        });
    }

    /// <summary>The points of the writes the stand-in accepted, in arrival order; only the bucket's when one is given.</summary>
    public static List<InfluxPoint> Points(Recorder recorder, string bucket = null) => recorder.For(Path)
        .Where(r => r.Method == "POST")
        .Select(r =>
        {
            var query = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(r.Query);
            return Accept(query.GetValueOrDefault("org"), query.GetValueOrDefault("bucket"), query.GetValueOrDefault("precision"),
                r.Headers.GetValueOrDefault("Authorization"), r.Body).Points;
        })
        .Where(points => points != null)
        .SelectMany(points => points)
        .Where(p => bucket == null || p.Bucket == bucket)
        .ToList();

    private static (List<InfluxPoint> Points, string Error, int Status) Accept(string org, string bucket, string precision, string authorization, string body)
    {
        if (authorization?.StartsWith("Token ", StringComparison.Ordinal) != true || authorization.Length <= "Token ".Length)
            return (null, "unauthorized access", 401);
        if (string.IsNullOrEmpty(org) || string.IsNullOrEmpty(bucket))
            return (null, "Please provide org and bucket", 400);
        precision = string.IsNullOrEmpty(precision) ? "ns" : precision;
        var points = new List<InfluxPoint>();
        foreach (var line in body.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length > 0 && !l.StartsWith('#')))
        {
            try
            {
                points.Add(Parse(line, org, bucket, precision));
            }
            catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException or OverflowException)
            {
                return (null, $"unable to parse '{line}': {e.Message}", 400);
            }
        }
        return (points, null, 204);
    }

    /// <summary>measurement[,tag=value…] field=value[,field=value…] [timestamp], with backslash escapes and quoted strings.</summary>
    private static InfluxPoint Parse(string line, string org, string bucket, string precision)
    {
        var seriesAndRest = Split(line, ' ', quotes: false, once: true);
        var parts = Split(seriesAndRest[^1], ' ');
        if (seriesAndRest.Count != 2 || parts.Count > 2) throw new FormatException("expected measurement, fields and an optional timestamp");
        var series = Split(seriesAndRest[0], ',', quotes: false);
        var tags = series.Skip(1).Select(t => Pair(t, quotes: false)).ToDictionary(t => Unescape(t[0]), t => Unescape(t[1]));
        var fields = Split(parts[0], ',').Select(f => Pair(f, quotes: true)).ToDictionary(f => Unescape(f[0]), f => FieldValue(f[1]));
        long? timestamp = parts.Count == 2 ? long.Parse(parts[1], CultureInfo.InvariantCulture) : null;
        return new InfluxPoint(org, bucket, Unescape(series[0]), tags, fields, timestamp, precision);
    }

    private static object FieldValue(string text)
    {
        if (text.Length >= 2 && text[0] == '"' && text[^1] == '"')
            return text[1..^1].Replace("\\\"", "\"").Replace("\\\\", "\\");
        if (text.EndsWith('i')) return long.Parse(text[..^1], CultureInfo.InvariantCulture);
        if (text.EndsWith('u')) return ulong.Parse(text[..^1], CultureInfo.InvariantCulture);
        return text switch
        {
            "t" or "T" or "true" or "True" or "TRUE" => true,
            "f" or "F" or "false" or "False" or "FALSE" => false,
            _ => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture),
        };
    }

    /// <summary>
    /// Splits at the separator where it is not escaped (nor inside a quoted string, in the field set);
    /// each piece keeps its escapes.
    /// </summary>
    private static List<string> Split(string text, char separator, bool quotes = true, bool once = false)
    {
        var pieces = new List<string>();
        var start = 0;
        var quoted = false;
        for (var i = 0; i < text.Length && !(once && pieces.Count == 1); i++)
        {
            if (text[i] == '\\') i++;
            else if (text[i] == '"' && quotes) quoted = !quoted;
            else if (text[i] == separator && !quoted)
            {
                pieces.Add(text[start..i]);
                start = i + 1;
            }
        }
        pieces.Add(text[start..]);
        return pieces;
    }

    /// <summary>key=value, split at the first unescaped '='.</summary>
    private static List<string> Pair(string text, bool quotes)
    {
        var pair = Split(text, '=', quotes, once: true);
        if (pair.Count != 2 || pair[0].Length == 0) throw new FormatException($"expected key=value in '{text}'");
        return pair;
    }

    private static string Unescape(string text) => text.Replace("\\,", ",").Replace("\\=", "=").Replace("\\ ", " ").Replace("\\\\", "\\");
}
