namespace Lorvilio.NightWatch.Commons.Configuration;

public interface INwConfigLoader<T>
{
    /// <summary>Loads from a file path or an http(s) URL; null when it cannot be loaded.</summary>
    Task<NwConfigurationWrapper<T>> Load(string url);

    /// <summary>True when the configuration behind <paramref name="checkUrl"/> no longer has <paramref name="md5"/>.</summary>
    Task<bool> ShouldReload(string checkUrl, string md5);
}

public class NwConfigurationWrapper<T>
{
    public T Configuration { get; set; }

    /// <summary>MD5 (lower-case hex) of the raw configuration bytes.</summary>
    public string Md5 { get; set; }
}
