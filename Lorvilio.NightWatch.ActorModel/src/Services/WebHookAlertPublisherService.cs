/*
 * Posts alert payloads as JSON to web-hook endpoints and reports one result per HTTP request. Each
 * public method fans out over its topics concurrently. Per topic, the alerts become
 * HttpRequestMessages according to the topic's publish type, with the URL built from baseUrl plus
 * the topic path and an optional Basic Authorization header. The messages are then sent in
 * parallel through one shared HttpClient. Results are flattened into one list. Send failures are
 * recorded in the results and not thrown, but preparation failures propagate as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Lorvilio.NightWatch.ActorModel.Support;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.Services
{
    /// <summary>
    /// Outcome of one send: IsSuccess and HttpStatusCode come from the response, and Error holds
    /// the exception message when the send or the status check failed.
    /// </summary>
    public class WebHookPublisherResult
    {
        public bool IsSuccess { get; set; }
        public int HttpStatusCode { get; set; }
        public string Url { get; set; }
        public string Error { get; set; }


        public override string ToString()
        {
            return $"{Url} [Http Status Code: {HttpStatusCode}] {Error}";
        }
    }


    public class WebHookAlertPublisherService
    {
        private readonly ILogger<WebHookAlertPublisherService> _log;
        private readonly HttpClient _httpClient;


        public WebHookAlertPublisherService(HttpClient httpClient, ILogger<WebHookAlertPublisherService> log)
        {
            _httpClient = httpClient;
            _log = log;
        }


        /// <summary>
        /// Topics are processed concurrently. If any topic throws during preparation (no messages,
        /// invalid URL, unsupported publish type), Task.WhenAll rethrows and no result list is
        /// returned. Otherwise the per-topic lists are concatenated in topic order.
        /// </summary>
        public async Task<List<WebHookPublisherResult>> PublishReadingAsync(List<WebHookSinkTopic> topics, List<ReadingAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            var t = topics.Select(r => PublishReadingAlertAsync(r, alerts, baseUrl)).ToArray();

            var result = (await Task.WhenAll(t)).SelectMany(x => x).ToList();

            return result;
        }


        /// <summary>
        /// Device-alert counterpart of PublishReadingAsync with the same fan-out, flattening and
        /// exception behaviour.
        /// </summary>
        public async Task<List<WebHookPublisherResult>> PublishDeviceAsync(List<WebHookSinkTopic> topics, List<DeviceAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            var t = topics.Select(r => PublishDeviceAlertAsync(r, alerts, baseUrl)).ToArray();

            var result = (await Task.WhenAll(t)).SelectMany(x => x).ToList();

            return result;
        }


        private async Task<List<WebHookPublisherResult>> PublishReadingAlertAsync(WebHookSinkTopic topic, List<ReadingAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            var messages = PrepareHttpRequestMessages(topic, alerts, baseUrl);

            // A null or empty alerts list produces no messages, so it ends here with an exception
            // rather than an empty result.
            if (messages == null || messages.Count == 0)
            {
                throw new ApplicationException($"Can not publish messages to web hook endpoint! No messages were created");
            }

            var tasks = messages.Select(SendRequestAsync).ToArray();

            var results = await Task.WhenAll(tasks);

            return results?.ToList();
        }


        private async Task<List<WebHookPublisherResult>> PublishDeviceAlertAsync(WebHookSinkTopic topic, List<DeviceAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            var messages = PrepareHttpRequestMessagesForDeviceAlert(topic, alerts, baseUrl);

            if (messages == null || messages.Count == 0)
            {
                throw new ApplicationException($"Can not publish messages to web hook endpoint! No messages were created");
            }

            var tasks = messages.Select(SendRequestAsync).ToArray();

            var results = await Task.WhenAll(tasks);

            return results?.ToList();
        }


        /// <summary>
        /// Takes requests whose messages are already built. It sets each message's address and
        /// Authorization header from its own topic, then sends all of them. It returns null rather
        /// than an empty list when there is nothing to send.
        /// </summary>
        public async Task<List<WebHookPublisherResult>> PublishAsync(List<WebHookHttpRequest> requests, string baseUrl = null)
        {
            if (requests == null || requests.Count == 0)
            {
                _log.LogDebug($"Can not publish messages to web hook endpoint! No messages were created");
                return null;
            }


            foreach (var httpReq in requests)
            {
                var httpMsg = httpReq.HttpMessage;
                var topic = httpReq.Topic;
                var url = UtilityExtensions.CombineUrlPath(baseUrl, topic.Path);

                // When the combined URL is not absolute, this request's RequestUri and headers are
                // not touched here. The request is still part of the send step below.
                if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    continue;
                }
                httpMsg.RequestUri = new Uri(url);


                var authzHeader = Authenticate(topic);
                if (authzHeader != null)
                {
                    httpMsg.Headers.Authorization = authzHeader;
                }
            }


            var tasks = requests.Select(r => SendRequestAsync(r.HttpMessage)).ToArray();

            var results = await Task.WhenAll(tasks);

            return results.ToList();
        }


        /// <summary>
        /// Never throws for HTTP failures. A null request yields status -1. A transport failure
        /// leaves the status at 0 with IsSuccess false. A non-success response keeps its real
        /// status code, and EnsureSuccessStatusCode then throws, so its message lands in Error.
        /// </summary>
        private async Task<WebHookPublisherResult> SendRequestAsync(HttpRequestMessage request)
        {
            if (request == null)
            {
                return new WebHookPublisherResult()
                {
                    HttpStatusCode = -1,
                    Error = "Request message object is null"
                };
            }

            // The URL is captured before sending, so it is reported even when the send fails.
            var result = new WebHookPublisherResult()
            {
                Url = request.RequestUri?.ToString()
            };

            try
            {
                var response = await _httpClient.SendAsync(request);

                result.HttpStatusCode = (int)response.StatusCode;
                result.IsSuccess = response.IsSuccessStatusCode;

                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                result.Error = ex.Message;
            }

            return result;
        }


        /// <summary>
        /// Selects how the alerts are split into requests. Publish types other than the two handled
        /// here throw InvalidOperationException.
        /// </summary>
        private List<HttpRequestMessage> PrepareHttpRequestMessages(WebHookSinkTopic topic, List<ReadingAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            return topic.AlertPublishType switch
            {
                AlertPublishTypes.PerAlertMessage => CreateHttpRequestForReadingAlert_PerAlertMessage(topic, alerts, baseUrl),
                AlertPublishTypes.GroupedByUnitMessages => CreateHttpRequestForReadingAlert_GroupedByUnit(topic, alerts, baseUrl),
                _ => throw new InvalidOperationException($"{nameof(AlertPublishTypes)} '{topic.AlertPublishType}' not supported")
            };
        }


        private List<HttpRequestMessage> PrepareHttpRequestMessagesForDeviceAlert(WebHookSinkTopic topic, List<DeviceAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            return topic.DeviceAlertPublishType switch
            {
                DeviceAlertPublishTypes.PerAlertMessage => CreateHttpRequestForDeviceAlert_PerAlertMessage(topic, alerts, baseUrl),
                _ => throw new InvalidOperationException($"{nameof(DeviceAlertPublishTypes)} '{topic.DeviceAlertPublishType}' not supported")
            };
        }


        /// <summary>
        /// Builds one POST per alert, each with its own message and header. This is needed because
        /// an HttpRequestMessage can be sent only once. The URL is validated once up front, so a
        /// bad topic path fails before any message exists.
        /// </summary>
        private List<HttpRequestMessage> CreateHttpRequestForReadingAlert_PerAlertMessage(WebHookSinkTopic topic, List<ReadingAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            if (alerts == null)
            {
                return null;
            }

            var ret = new List<HttpRequestMessage>();

            string url = UtilityExtensions.CombineUrlPath(baseUrl, topic.Path);

            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                throw new ApplicationException($"Invalid url '{url}'");
            }


            foreach (var alert in alerts)
            {
                var content = JsonContent.Create(alert);

                var req = new HttpRequestMessage(HttpMethod.Post, url);

                req.Content = content;

                var authzHeader = Authenticate(topic);
                if (authzHeader != null)
                {
                    req.Headers.Authorization = authzHeader;
                }

                ret.Add(req);
            }


            return ret;
        }


        /// <summary>
        /// Builds one POST per distinct UnitUid, whose body is a JSON array of that unit's alerts.
        /// For example, alerts for units A, A and B yield two requests: one carries two alerts and
        /// one carries a single alert. The order of the requests follows the dictionary's
        /// enumeration.
        /// </summary>
        private List<HttpRequestMessage> CreateHttpRequestForReadingAlert_GroupedByUnit(WebHookSinkTopic topic, IReadOnlyCollection<ReadingAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            if (alerts == null)
            {
                return null;
            }

            var ret = new List<HttpRequestMessage>();

            string url = UtilityExtensions.CombineUrlPath(baseUrl, topic.Path);

            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                throw new ApplicationException($"Invalid url '{url}'");
            }


            var alertsGrouped = alerts.GroupBy(x => x.UnitUid).Select(g => new
            {
                UnitUid = g.Key,
                Alerts = g.ToList()
            }).ToDictionary(gd => gd.UnitUid, gd => gd.Alerts);


            foreach (var alert in alertsGrouped.Values)
            {
                var content = JsonContent.Create(alert);

                var req = new HttpRequestMessage(HttpMethod.Post, url);

                req.Content = content;

                var authzHeader = Authenticate(topic);

                // Assigned unconditionally; when the topic has no credentials the header is set to
                // null, which leaves the request without Authorization.
                req.Headers.Authorization = authzHeader;


                ret.Add(req);
            }


            return ret;
        }


        /// <summary>
        /// Same per-alert construction as the reading-alert version, applied to device alerts.
        /// </summary>
        private List<HttpRequestMessage> CreateHttpRequestForDeviceAlert_PerAlertMessage(WebHookSinkTopic topic, List<DeviceAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            if (alerts == null)
            {
                return null;
            }

            var ret = new List<HttpRequestMessage>();

            string url = UtilityExtensions.CombineUrlPath(baseUrl, topic.Path);

            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                throw new ApplicationException($"Invalid url '{url}'");
            }


            foreach (var alert in alerts)
            {
                var content = JsonContent.Create(alert);

                var req = new HttpRequestMessage(HttpMethod.Post, url);

                req.Content = content;

                var authzHeader = Authenticate(topic);
                if (authzHeader != null)
                {
                    req.Headers.Authorization = authzHeader;
                }

                ret.Add(req);
            }


            return ret;
        }


        private List<HttpRequestMessage> CreateHttpRequest_SingleMessage(WebHookSinkTopic topic, List<ReadingAlertStatusResultSurrogate> alerts, string baseUrl = null)
        {
            if (alerts == null)
            {
                return null;
            }

            var ret = new List<HttpRequestMessage>();

            string url = UtilityExtensions.CombineUrlPath(baseUrl, topic.Path);

            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                throw new ApplicationException($"Invalid url '{url}'");
            }


            var content = JsonContent.Create(alerts);

            var req = new HttpRequestMessage(HttpMethod.Post, url);

            req.Content = content;

            var authzHeader = Authenticate(topic);

            req.Headers.Authorization = authzHeader;


            ret.Add(req);

            return ret;
        }


        /// <summary>
        /// Builds HTTP Basic credentials by Base64-encoding "ClientId:ClientSecret" as ASCII. For
        /// ClientId "a" and secret "b", the string "a:b" becomes "YTpi". Non-ASCII characters are
        /// replaced by '?' under ASCII encoding. It returns null when the topic reports no
        /// credentials.
        /// </summary>
        private System.Net.Http.Headers.AuthenticationHeaderValue Authenticate(WebHookSinkTopic topic)
        {
            if (!topic.HasCredentials)
            {
                return null;
            }

            string credentials = $"{topic.ClientId}:{topic.ClientSecret}";
            var encodedCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(credentials));
            var authzHeader = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", encodedCredentials);

            return authzHeader;
        }
    }
}
