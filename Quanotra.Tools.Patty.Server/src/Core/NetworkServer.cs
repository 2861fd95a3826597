/*
 * Binds a TCP listener and accepts clients one at a time, handing each to an HttpProcessor
 * together with this server, whose abstract GET and PUT handlers subclasses supply. Socket
 * failures while binding become Patty exceptions, failures for a single client go to a callback,
 * and cancelling the token stops the listener. Start must run before Listen.
 */
using Quanotra.Tools.Patty.Server.Exceptions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Tools.Patty.Server.Core
{
    internal abstract class NetworkServer
    {
        private TcpListener Listener;

        public void Start(string host, int port)
        {
            try
            {
                // IPAddress.Parse reads only address literals, so "localhost" is mapped by hand;
                // any other host name fails to parse and surfaces as PattyException.
                this.Listener = new TcpListener(IPAddress.Parse(host == "localhost" ? "127.0.0.1" : host), port);
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    this.Listener.ExclusiveAddressUse = true;
                }
                this.Listener.Start();
            }
            catch (SocketException se)
            {
                // Only a port that is already bound gets its own exception type; other socket
                // errors become a plain PattyException.
                if (se.SocketErrorCode == SocketError.AddressAlreadyInUse) {
                    throw new PattyUnavailablePortException(se.Message, se);
                }
                throw new PattyException(se.Message, se);
            }
            catch (Exception e)
            {
                throw new PattyException(e.Message, e);
            }
        }

        public async Task Listen(CancellationToken token, Action<Exception> onInvalidRequest)
        {
            try
            {
                // Stopping the listener makes a pending accept fail, and that exception leaves
                // through the outer catch as a PattyException.
                token.Register(() => this.Listener.Stop());
                while (!token.IsCancellationRequested)
                {
                    TcpClient client = await this.Listener.AcceptTcpClientAsync().ConfigureAwait(false);
                    try
                    {
                        HttpProcessor httpProcessor = new HttpProcessor(client, this);
                        // Awaited before the next accept, so one slow client holds up the rest.
                        await httpProcessor.ProcessAsync(token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        // handled by triggering Stop()
                    }
                    catch (Exception e)
                    {
                        onInvalidRequest(e);
                    }
                }
            }
            catch (Exception e)
            {
                throw new PattyException("Error during client handling", e);
            }
        }

        public abstract Task<HttpStatusCode> HandleGETRequest(string url, System.Action<string> writeOutput);

        public abstract Task<HttpStatusCode> HandlePUTRequest(string url, StreamReader inputData, System.Action<string> writeOutput);
    }
}
