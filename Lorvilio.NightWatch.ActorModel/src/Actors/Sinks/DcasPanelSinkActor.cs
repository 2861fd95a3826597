/*
 * Sends collector readings to a DCAS panel over TCP. For each configured write value, WriteAsync
 * looks for the reading with the matching source UID and index, and SendSocketData opens a new
 * socket for it. The socket carries a pipe-delimited text message through a SocketContainer into
 * the connect callback, which sends it and closes the socket. Delivery is fire-and-forget:
 * WriteAsync returns once the connects have been started, and connection failures surface only as
 * log entries written from the callback.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Opc.Ua;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks
{
    public class DcasPanelSinkActor : ReceiveActor
    {
        private readonly IServiceScope _scope;
        private readonly DcasPanelSinkConfig _config;
        private readonly ActorSystem _system;
        private readonly Guid _tenantId;
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        private bool _isReady;

        public DcasPanelSinkActor(IServiceProvider sp, Guid tenantId,
            DcasPanelSinkConfig config)
        {
            _scope = sp.CreateScope();
            _config = config;
            _system = Context.System;
            _tenantId = tenantId;

            ReceiveAsync<CollectorDataReceivedEvent>(
                HandleDataReceivedFromCollectorEventAsync);
        }

        private async Task HandleDataReceivedFromCollectorEventAsync(CollectorDataReceivedEvent message)
        {
            if (_config.SinkKind != SinkKinds.Integration)
                return;

            if (message?.Payload == null)
            {
                _log.Debug(
                    $"Can not publish readings to DCAS Panel. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                await WriteAsync(message.Payload);
                var result = true;
                if (result != true)
                {
                    _log.Error($"Some readings were not sent to DCAS Panel. TenantId={_tenantId}. {_config}");
                }
            }
            catch (Exception e)
            {
                _log.Error(e, $"Error while sending readings to DCAS Panel. TenantId={_tenantId}. {_config}");
            }
        }

        /// <summary>
        /// Carries the socket and its prebuilt message through BeginConnect's state object, so the
        /// callback knows what to send and what to close.
        /// </summary>
        private class SocketContainer
        {
            public SocketContainer(System.Net.Sockets.Socket Socket, string Message)
            {
                this.Socket = Socket;
                this.Message = Message;
            }

            public Socket Socket { get; set; }

            public string Message { get; set; }
        }

        private void SendSocketData(string tagName, object value)
        {
            var nfi = new NumberFormatInfo()
            {
                NumberDecimalSeparator = "."
            };

            var inputVal = Convert.ToString(value, nfi);

            try
            {
                // A fresh socket is opened for every value, so a payload that matches three
                // targets makes three separate connections.
                var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // IPAddress.Parse throws on a malformed configured address; the catch below logs
                // this with the tag name and nothing is sent.
                var remote = new IPEndPoint(IPAddress.Parse(_config.IpAddress), _config.Port);

                // BeginConnect returns at once and the callback runs later on a thread-pool
                // thread, so the actor's try/catch around WriteAsync never sees errors from the
                // connection.
                s.BeginConnect(remote, SocketConnectCallBack,
                                new SocketContainer(s, FormatSocketMessage(tagName, value)));
            }
            catch (Exception ex)
            {
                _log.Error(ex, "SendSocketData error. Tag=" + tagName);
            }
        }

        private string FormatSocketMessage(string tagName, object value)
        {
            // A fixed '.' decimal separator keeps the output independent of the current culture;
            // 12.5 becomes "12.5" even where the culture uses a comma.
            var nfi = new NumberFormatInfo()
            {
                NumberDecimalSeparator = "."
            };

            var inputVal = Convert.ToString(value, nfi);
            // Tag and value are trimmed, and local-time ticks are appended; for example, tag "
            // Temp1 " with value 12.5 gives "NGTWTCH|Temp1|12.5|" followed by the tick count.
            return $"NGTWTCH|{tagName.Trim()}|{inputVal.Trim()}|{DateTime.Now.Ticks}";
        }

        private void SocketConnectCallBack(IAsyncResult IResult)
        {
            try
            {
                // AsyncState is the SocketContainer passed to BeginConnect.
                var cont = (SocketContainer)IResult.AsyncState!;

                // The using disposes the socket whether or not the connection succeeded, so each
                // connection carries exactly one message.
                using (var s = cont.Socket)
                {
                    var byData = Encoding.UTF8.GetBytes(cont.Message);

                    // Connected is false when the connect attempt failed; in that case the
                    // endpoint and the unsent message are logged instead.
                    if (s.Connected)
                    {
                        s.Send(byData);
                        s.EndConnect(IResult);
                    }
                    else
                    {
                        _log.Error(
                            $"Socket connection couldn't be established. Ip:{_config.IpAddress}:{_config.Port} | Message: {cont.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "SocketConnectCallBack error");
            }
        }

        public async Task WriteAsync(DataReadingResult payload)
        {
            // The payload is flattened into readings, which are then searched once for each
            // configured target.
            var readings = payload.TransformReadingPayload();
            var nodesToWrite = new WriteValueCollection();

            foreach (var targetItem in _config.WriteValues)
            {
                // Only the first reading with the same UID and index is used; later duplicates in
                // the payload are ignored.
                var result = readings.FirstOrDefault(x =>
                {
                    if (x.ReadingDefUid == targetItem.SourceUid && x.Index == targetItem.SourceIndex)
                    {
                        return true;
                    }
                    return false;
                });

                // A target with no matching reading in this payload is skipped without logging.
                if (result != null)
                {
                    SendSocketData(targetItem.TargetTag, result.Value!);
                }
            }
        }

        protected override async void PostStop()
        {
            // Releases the scope created in the constructor when the actor stops.
            _scope?.Dispose();
        }

        public static Props CreateProps(ActorSystem sys, Guid tenantId, DcasPanelSinkConfig config)
        {
            // The dependency resolver supplies the IServiceProvider; tenantId and config fill the
            // remaining constructor parameters.
            return DependencyResolver.For(sys).Props<DcasPanelSinkActor>(tenantId, config);
        }
    }
}
