namespace Lorvilio.NightWatch.Models;

public static class VersionNumber
{
    /// <summary>
    /// "major.minor.patch" as one comparable number: "1.2.3" gives 10203, "2" gives 20000; parts
    /// after the third are ignored. Fails for missing text or a part that is not a whole number.
    /// </summary>
    public static bool TryParse(string text, out int number)
    {
        number = 0;
        if (string.IsNullOrWhiteSpace(text)) return false;

        var parts = text.Trim().Split('.');
        for (var i = 0; i < 3; i++)
        {
            var part = 0;
            if (i < parts.Length && (!int.TryParse(parts[i], out part) || part < 0)) return false;
            number = number * 100 + part;
        }
        return true;
    }
}
