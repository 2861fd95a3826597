/*
 * Resolves the host environment name from two environment variables, falling back to "Production"
 * when neither is set.
 */
namespace Lorvilio.NightWatch.Commons;

public static class Env
{
    /// <summary>DOTNET_ENVIRONMENT, else ASPNETCORE_ENVIRONMENT, else "Production".</summary>
    public static string EnvironmentName =>
        Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT")
        ?? Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT")
        ?? "Production";
}
