/*
 * Passes each written line to the output callback given at construction, serializing objects to
 * JSON first, and lets a waiter learn the final HTTP status through a task that Terminate
 * completes.
 */
using System.Net;
using System.Threading.Tasks;
using Quanotra.Tools.Patty.Server.Interfaces;
using Newtonsoft.Json;
using System;

namespace Quanotra.Tools.Patty.Server.Communication
{
    internal class PattyResponse : IPattyResponse
    {
        private readonly Action<string> WriteOutput;
        private readonly TaskCompletionSource<HttpStatusCode> CompletionSource;

        public PattyResponse(Action<string> writeOutput)
        {
            WriteOutput = writeOutput;
            CompletionSource = new TaskCompletionSource<HttpStatusCode>();
        }

        public void WriteLine(string response)
        {
            WriteOutput(response);
        }

        public void WriteLine(object response)
        {
            WriteLine(JsonConvert.SerializeObject(response));
        }

        /// <summary>
        /// Completes the task only once; a second call makes SetResult throw
        /// InvalidOperationException.
        /// </summary>
        public void Terminate(HttpStatusCode code)
        {
            CompletionSource.SetResult(code);
            
        }

        /// <summary>
        /// Stays pending until Terminate is called.
        /// </summary>
        public async Task<HttpStatusCode> OnTermination()
        {
            return await CompletionSource.Task.ConfigureAwait(false);
        }
    }
}
