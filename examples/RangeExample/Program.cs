using Alririo;
using Range = Alririo.Range;

// Alririo.System: integer ranges (half-open [begin..end)) and a few string/LINQ helpers.
var text = args.Length > 0 ? string.Join(" ", args) : "1..5, 3..8, 10";
// Without arguments a built-in list is parsed. Arguments are joined with spaces first.
var parsed = Range.Parse(text);
Console.WriteLine($"Range.Parse(\"{text}\") = {parsed}");
Console.WriteLine($"contains 7 / 9          = {parsed.Contains(7)} / {parsed.Contains(9)}");

var merged = parsed.Add(Range.Create(8, 10));
Console.WriteLine($"+ [8..10)               = {merged}");

var cut = Range.Create(0, 10).Subtract(Range.Create(4, 6));
Console.WriteLine($"[0..10) - [4..6)        = {cut}");
Console.WriteLine($"[0..10) & (5..)         = {Range.Create(0, 10).Intersect(Range.Parse("5.."))}");

Console.WriteLine($"SubstringSafe(2, 3)     = {"abcdef".SubstringSafe(2, 3)}");
Console.WriteLine($"SubstringSafe(4, 10)    = {"abcdef".SubstringSafe(4, 10)}");
Console.WriteLine($"Join with 0             = {string.Join(" ", new[] { 1, 2, 3 }.Join(0))}");
Console.WriteLine($"QuoteAndJoin            = {new[] { "a b", "c" }.QuoteAndJoin()}");
Console.WriteLine($"Indent                  = {"line1\nline2".Indent(new Indent("  > "))}");
