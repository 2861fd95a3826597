/*
 * Binds to a host and port, then serves until cancelled, reporting failed requests to a callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Tools.Patty.Server.Interfaces
{
    public interface IPattyServer
    {
        void Start(string host, int port);

        Task Listen(CancellationToken token, Action<Exception> onInvalidRequest);
    }
}
