using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Tools.Patty.Server.Core
{
    /// <summary>
    /// This class runs in a thread and handles all the connection processing for each clients.
    /// </summary>
    internal class HttpProcessor
    {
        /// <summary>
        /// The client's socket.
        /// </summary>
        private readonly TcpClient ClientSocket;

        /// <summary>
        /// The network server where this thread is used.
        /// </summary>
        private readonly NetworkServer NetworkServer;

        /// <summary>
        /// The maximum size of incoming data in PUT requests.
        /// </summary>
        private static int MaxPutSize = 10 * 1024 * 1024;

        /// <summary>
        /// The size of the buffer.
        /// </summary>
        private const int BUF_SIZE = 4096;

        /// <summary>
        /// The output the back-end may want to send as string.
        /// </summary>
        private List<string> UserOutput;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpProcessor"/> class.
        /// Initialize the client's socket and the network server this thread is subscribed to.
        /// </summary>
        /// <param name="clientSocket">The client's socket.</param>
        /// <param name="networkServer">The network server.</param>
        public HttpProcessor(TcpClient clientSocket, NetworkServer networkServer)
        {
            ClientSocket = clientSocket;
            NetworkServer = networkServer;

            UserOutput = new List<string>();
        }

        /// <summary>
        /// This method is the entry point for this class.
        /// It handles all the HTTP requests of a single client.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        public async Task ProcessAsync(CancellationToken token)
        {
            // Both streams wrap the same socket stream; the writer is buffered and only reaches
            // the client on the Flush in WriteResult.
            var inputStream = new BufferedStream(ClientSocket.GetStream());
            var outputStream = new StreamWriter(new BufferedStream(ClientSocket.GetStream()));

            System.Net.HttpStatusCode status;
            try
            {
                // Parse the HTTP request
                var request = ParseRequest(inputStream, token);

                // Header names are lower-cased so that they can be looked up regardless of their case.
                var headers = ReadHeaders(inputStream, token).ToDictionary(pair => pair.Key.ToLower(), pair => pair.Value);

                // A cancelled token makes StreamReadLine return partial text, so the request is
                // dropped without a reply rather than handled on incomplete input.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // Any verb other than GET or PUT falls through and is answered with 404.
                status = System.Net.HttpStatusCode.NotFound;

                // Handle the request using the simple switch case
                switch (request.Item1)
                {
                    case "GET":
                        status = await HandleGETRequest(request.Item2);
                        break;
                    case "PUT":
                        status = await HandlePUTRequest(request.Item2, headers, inputStream, token);
                        break;
                }

                // Reply the client with the appropriate status and its data
                WriteResult(outputStream, status);

                // Clearing these references has no effect on the reply, which has already been
                // written.
                request = null;
                headers = null;
            }
            catch (Exception exception)
            {
                // The exception message goes out as the body of the 500 reply, and the exception
                // is then rethrown to the caller.
                UserOutput.Add(exception.Message);
                WriteResult(outputStream, System.Net.HttpStatusCode.InternalServerError);

                throw;
            }
            finally
            {
                // Force cleaning up
                inputStream.Dispose();
                // One request per connection: the socket is closed after every reply, which
                // matches the "Connection: close" header.
                ClientSocket.Dispose();
            }
        }

        /// <summary>
        /// This method parses the HTTP request received from the client.
        /// </summary>
        /// <param name="inputStream">The sockets's input stream.</param>
        /// <param name="token">Cancellation token.</param>
        /// <exception cref="System.ArgumentException">The request does not contain exactly three elements in the first line.</exception>
        /// <returns>A tuple, where Item1 is the request type and Item2 is the url.
        /// The request is in the form of Request Type, Url, HTTP version. e.g.: GET /hello.html HTTP/1.1.</returns>
        private Tuple<string, string> ParseRequest(Stream inputStream, CancellationToken token)
        {

            // A null here means the stream ended before any byte arrived.
            var request = StreamReadLine(inputStream, token);
            if (request == null)
            {
                throw new System.ArgumentException("Missing http request line");
            }
            // Splitting on single spaces means a doubled space yields an empty token and fails the
            // length-3 check.
            var tokens = request.Split(' ');
            if (tokens.Length != 3)
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid http request line: {0}", request));
            }

            // Example of the three variables:
            // GET /hello.html HTTP/1.1
            var verb = tokens[0].ToUpper();
            // The HTTP version in tokens[2] is checked only for being present and is otherwise
            // ignored.
            var url = tokens[1];

            return new Tuple<string, string>(verb, url);
        }

        /// <summary>
        /// This methods gets headers from the HTTP request.
        /// </summary>
        /// <param name="inputStream">The sockets's input stream.</param>
        /// <param name="token">Cancellation token.</param>
        /// <exception cref="System.ArgumentException">There is a parsing error in the request. There is a ":" missing.</exception>
        /// <returns>A dictionary of "key, value" headers. e.g.: "Host", "localhost:8080".</returns>
        private Dictionary<string, string> ReadHeaders(Stream inputStream, CancellationToken token)
        {
            var headers = new Dictionary<string, string>();
            string line;
            long totalLength = 0;
            // A null line means end of stream; headers read up to that point are returned without
            // a blank terminator line.
            while ((line = StreamReadLine(inputStream, token)) != null)
            {
                // Empty line signifies the end of the headers
                if (line.Equals(""))
                {
                    break;
                }

                // The sum counts characters only, with no line breaks, and it shares the 10 MiB
                // limit used for PUT bodies.
                totalLength += line.Length;
                if (totalLength > MaxPutSize)
                {
                    throw new System.ArgumentException("Http headers too big for this simple server");
                }

                // Parsing the key of the current header
                var separator = line.IndexOf(':');
                // A header line with no colon aborts the whole request, and the client gets a 500
                // reply.
                if (separator == -1)
                {
                    throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid http header line: {0}", line));
                }
                var name = line.Substring(0, separator);

                // Parsing the value of the current header
                var position = separator + 1;
                // Only spaces after the colon are skipped; tabs stay in the value. For "Host:  x"
                // the value is "x".
                while ((position < line.Length) && (line[position] == ' '))
                {
                    position++;
                }
                var value = line.Substring(position, line.Length - position);

                // If a name repeats, the last value wins. Names keep their case here and are
                // lower-cased by the caller.
                headers[name] = value;
            }

            return headers;
        }

        /// <summary>
        /// Handles GET requests with the given url.
        /// </summary>
        /// <param name="url">The url to handle.</param>
        /// <returns>HttpStatusCode returned by the network server.</returns>
        private async Task<System.Net.HttpStatusCode> HandleGETRequest(string url)
        {
            // User will be able to write output in UserOutput throughout the registered OnRequest function.
            Action<string> writeOutput = (line) =>
            {
                UserOutput.Add(line);
            };

            return await NetworkServer.HandleGETRequest(url, writeOutput);
        }

        /// <summary>
        /// Handles PUT requests with the given url and returns status message.
        /// The client also sends data we can use them throughout the registered OnRequest function.
        /// </summary>
        /// <param name="url">The url to handle.</param>
        /// <param name="headers">The headers of the PUT request.</param>
        /// <param name="inputStream">The sockets's input stream.</param>
        /// <param name="token">Cancellation token.</param>
        /// <exception cref="System.ArgumentException">The request does not have a Content-Length header or the length of the data is too big.</exception>
        /// <returns>HttpStatusCode returned by the network server.</returns>
        private async Task<System.Net.HttpStatusCode> HandlePUTRequest(string url, Dictionary<string, string> headers, Stream inputStream, CancellationToken token)
        {
            // The key is lower-case because ProcessAsync lower-cases header names before this
            // call.
            if (!headers.ContainsKey("content-length"))
            {
                throw new System.ArgumentException("PUT request does not have a Content-Length header");
            }

            // Read the data.
            var contentLength = Convert.ToInt32(headers["content-length"]);
            // Values up to 10 * 1024 * 1024 = 10485760 bytes are accepted. A non-numeric value
            // throws from Convert.ToInt32 before this check runs.
            if (contentLength > MaxPutSize)
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "PUT Content-Length({0}) too big for this simple server", contentLength));
            }
            // The full body is buffered in memory before the handler runs.
            var content = ReadContent(inputStream, contentLength);
            
            // User will be able to write output in UserOutput throughout the registered OnRequest function.
            Action<string> writeOutput = (line) =>
            {
                UserOutput.Add(line);
            };

            return await NetworkServer.HandlePUTRequest(url, new StreamReader(content), writeOutput);
        }

        /// <summary>
        /// Uses the sockets's input stream to read the data associated with a PUT request.
        /// </summary>
        /// <param name="inputStream">
        /// The socket's input stream.
        /// The stream extracts (or delete) bytes that have been received so the next time we call StreamReadLine or ReadContent, we are sure those data will be this method's only. 
        /// </param>
        /// <param name="contentLength">The length of the content in bytes.</param>
        /// <returns>Content data as a memory stream.</returns>
        private MemoryStream ReadContent(Stream inputStream, int contentLength)
        {
            var ms = new MemoryStream();
            var buf = new byte[BUF_SIZE];
            var toRead = contentLength;
            while (toRead > 0)
            {
                // Never asks for more than what is left, so bytes past the body stay unread in the
                // stream.
                var numRead = inputStream.Read(buf, 0, Math.Min(BUF_SIZE, toRead));
                if (numRead == 0)
                {
                    // Inside the loop toRead is always positive, so a zero-byte read always ends
                    // in the exception.
                    if (toRead == 0)
                    {
                        // Flows here if the PUT content was empty
                        break;
                    }
                    else
                    {
                        // Flows here if the client is disconnected during put
                        throw new Exception("Client disconnected during put");
                    }
                }
                toRead -= numRead;

                ms.Write(buf, 0, numRead);
            }
            // Rewinds so the StreamReader passed on reads from the first byte of the body.
            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }

        /// <summary>
        /// Writes the result to the client.
        /// This is the last method of the handling of a request.
        /// </summary>
        /// <param name="outputStream">The output stream. We can write on it the data requested by the client.</param>
        /// <param name="code">The status msg we send back to the client.</param>
        private void WriteResult(StreamWriter outputStream, HttpStatusCode code)
        {
            // First write the status
            outputStream.Write(string.Format(CultureInfo.InvariantCulture, "HTTP/1.1 {0} {1}\r\n", (int)code, code.ToString()));

            // If there is any data from the back-end, write it.
            if (UserOutput.Count > 0)
            {
                // This header is sent only when there is body output; no Content-Length is
                // written, so the client finds the end of the body when the connection closes.
                outputStream.Write("Content-Type: text/html\r\n");
            }

            // And write other fixed headers
            outputStream.Write("Host: 127.0.0.1\r\n");
            // The line break is added by the next write, which also writes the blank line that
            // ends the headers.
            outputStream.Write("Connection: close");
            outputStream.Write("\r\n\r\n");

            // Write back-end data
            foreach (var line in UserOutput)
            {
                // WriteLine uses the platform newline, which may be "\n" rather than "\r\n".
                outputStream.WriteLine(line);
            }

            // Cleared so the same output is not sent again if WriteResult runs a second time, as
            // the catch block can do.
            UserOutput.Clear();

            outputStream.Flush();
            // Disposing the writer also disposes the socket stream beneath it.
            outputStream.Dispose();
        }

        /// <summary>
        /// This method reads a line from an incoming stream.
        /// It will stop only when:
        /// - A line can be returned from the stream (the "\n" codepoint is met).
        /// - Cancellation is requested.
        /// - The end of the stream is reached (null is returned if nothing was read).
        /// </summary>
        /// <param name="inputStream">The socket's incoming stream.</param>
        /// <param name="token">Cancellation token</param>
        /// <exception cref="System.ArgumentException">The line is too long.</exception>
        /// <returns>A line read from the client.</returns>
        private string StreamReadLine(Stream inputStream, CancellationToken token)
        {
            int next;
            var data = new StringBuilder();
            while (!token.IsCancellationRequested)
            {
                // We read byte by byte data from a stream and check if the codepoints match some of the codepoints veryfing in the switch case.
                next = inputStream.ReadByte();
                switch (next)
                {
                    case '\n':
                        return data.ToString();
                    // A carriage return is dropped wherever it appears, so "\r\n" and a bare "\n"
                    // both end a line.
                    case '\r':
                        break;
                    case -1: // EOF.
                        // A final line with no newline is still returned; null only when nothing
                        // was read at all.
                        return data.Length > 0 ? data.ToString() : null;
                    default:
                        // The limit is in characters, the same 10 MiB value used for PUT bodies.
                        if (data.Length >= MaxPutSize)
                        {
                            throw new System.ArgumentException("Http line too long for this simple server");
                        }
                        // Each byte becomes one char, so multi-byte UTF-8 sequences are not
                        // decoded.
                        data.Append(Convert.ToChar(next));
                        break;
                }
            }

            // Reached only on cancellation; the partial line is returned as if it were complete.
            return data.ToString();
        }
    }
}
