/*
 * Writes response lines and ends the response with an HTTP status.
 */
using System.Net;

namespace Quanotra.Tools.Patty.Server.Interfaces
{
    public interface IPattyResponse
    {
        void WriteLine(string response);

        void WriteLine(object response);

        void Terminate(HttpStatusCode code);
    }
}
