/*
 * Exposes an incoming request's URL, verb and body, raw or typed.
 */
namespace Quanotra.Tools.Patty.Server.Interfaces
{
    public interface IPattyRequest
    {
        string Url { get; }
        PattyVerbs Verb { get; }

        T Data<T>();

        string Data();
    }
}
