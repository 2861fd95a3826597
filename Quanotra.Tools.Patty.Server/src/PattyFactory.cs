using System;
using System.Threading.Tasks;
using Quanotra.Tools.Patty.Server.Core;
using Quanotra.Tools.Patty.Server.Interfaces;

namespace Quanotra.Tools.Patty.Server
{
    /// <summary>
    /// This class creates pattys for the user so that the pattys' instances are made inside this package/project.
    /// </summary>
    public class PattyFactory
    {
        /// <summary>
        /// Creates an instance of IPattyServer. This is the first method called when the user wants to initiate PATTY.
        /// </summary>
        /// <param name="onRequest">Function to be called when a request is made to this server.</param>
        /// <returns>An instance of IPattyServer.</returns>
        public IPattyServer CreateServer(Func<IPattyRequest, IPattyResponse, Task> onRequest)
        {
            // The handler is stored as given; it is invoked once per GET or PUT request.
            return new PattyServer(onRequest);
        }
    }

    /// <summary>
    /// This class inherits NetworkServer and forwards the requests it receives to the registered function.
    /// </summary>
    /// It implements the interface IPattyServer
    /// <seealso cref="Quanotra.Tools.Patty.Server.Core.NetworkServer" />
    /// <seealso cref="Quanotra.Tools.Patty.Server.Interfaces.IPattyServer" />
    internal class PattyServer : NetworkServer, IPattyServer
    {
        /// <summary>
        /// Function called when a client makes a request.
        /// </summary>
        private Func<IPattyRequest, IPattyResponse, Task> OnRequest;

        /// <summary>
        /// Initializes a new instance of the <see cref="PattyServer"/> class.
        /// </summary>
        /// <param name="onRequest">The function that is called when a request from a user is registered.</param>
        public PattyServer(Func<IPattyRequest, IPattyResponse, Task> onRequest)
        {
            // Kept for WrapOnRequest, which invokes it for every request.
            OnRequest = onRequest;
        }

        /// <summary>
        /// This method is called in the background when a client makes a GET request.
        /// </summary>
        /// <param name="url">The url used in the GET request.</param>
        /// <param name="writeOutput">The action to execute if there is any output from the registered function from the user.</param>
        /// <returns>HttpStatusCode corresponding to the status of the request.</returns>
        public async override Task<System.Net.HttpStatusCode> HandleGETRequest(string url, Action<string> writeOutput) =>
             await HandleRequest(url, PattyVerbs.Get, "", writeOutput).ConfigureAwait(false);

        /// <summary>
        /// This method is called in the background when a client makes a PUT request.
        /// </summary>
        /// <param name="url">The url used in the PUT request.</param>
        /// <param name="inputData">The data associated with the PUT request.</param>
        /// <param name="writeOutput">The action to execute if there is any output from the registered function from the user.</param>
        /// <returns>HttpStatusCode corresponding to the status of the request.</returns>
        public async override Task<System.Net.HttpStatusCode> HandlePUTRequest(string url, System.IO.StreamReader inputData, Action<string> writeOutput) =>
            await HandleRequest(url, PattyVerbs.Put, inputData.ReadToEnd(), writeOutput).ConfigureAwait(false);

        /// <summary>
        /// Method that instanciates the IPattyRequest and IPattyResponse objects, calls the registered function and then terminates the response.
        /// </summary>
        /// <param name="url">The url used when in any request and associated with the request's verb.</param>
        /// <param name="verb">GET or PUT.</param>
        /// <param name="data">The data associated with the request, if any. Needed for PUT requests.</param>
        /// <param name="writeOutput">The action to execute if there is any output from the registered function from the user.</param>
        /// <returns>HttpStatusCode corresponding to the status of the request.</returns>
        private async Task<System.Net.HttpStatusCode> HandleRequest(string url, PattyVerbs verb, string data, Action<string> writeOutput)
        {
            // The verb is fixed by the caller; GET requests always carry an empty data string.
            var request = new Communication.PattyRequest(url, verb, data);
            // The response writes through the given action, which appends to the processor's
            // output list that WriteResult later sends.
            var response = new Communication.PattyResponse(writeOutput);

            // Call the onRequest method
            await WrapOnRequest(request, response).ConfigureAwait(false);
            
            // If the response has not been sent, send a default response with the status code OK
            return await response.OnTermination().ConfigureAwait(false);
        }

        /// <summary>
        /// Calls the registered OnRequest function.
        /// </summary>
        /// <param name="request">The IPattyRequest contains the data associated with the current request (like the verb, or the url).</param>
        /// <param name="response">The IPattyResponse is a future response. You can modify it and finally the HandleRequest method will send it to the user.</param>
        private async Task WrapOnRequest(IPattyRequest request, IPattyResponse response)
        {
            // The handler is awaited, so its output is in before the response is sent.
            await OnRequest(request, response).ConfigureAwait(false);
        }
    }
}
