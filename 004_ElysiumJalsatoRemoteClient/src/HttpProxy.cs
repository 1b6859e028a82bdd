/*
 * Implements IProvider over HTTP through one HttpClient whose base address is fixed at
 * construction. Each operation either POSTs a JSON body built from a ServerRequest subtype, or
 * sends a GET with URL-encoded query parameters. SendAsync reduces every exchange to an
 * HttpResponse: Result is true only for status 200, and Message holds the body text or, after an
 * exception, the exception message. The public methods then turn that pair into an
 * HttpRequestException, a null, false, -1 or empty result, or a parsed JSON object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Elysium.JalsatoRemote.Client
{
    public class HttpProxy: IProvider
    {
        /// <summary>
        /// Reused for every request; the relative request URIs built below resolve against its
        /// BaseAddress.
        /// </summary>
        private readonly HttpClient _httpClient;

        public HttpProxy(string host, int port, bool useTls = true, bool skipTlsVerification = false)
        {
            var handler = new HttpClientHandler();
            if (skipTlsVerification)
            {
                // The callback returns true for every certificate, so certificate errors no longer
                // fail the TLS handshake.
                handler.ServerCertificateCustomValidationCallback = (_, __, ___, ____) => true;
            }

            // Only scheme, host and port are set, so the base URI has path "/" and command names
            // resolve directly under the root.
            var uriBuilder = new UriBuilder() { Scheme = useTls ? "https" : "http", Host = host, Port = port };
            _httpClient = new HttpClient(handler) { BaseAddress = uriBuilder.Uri };

        }

        #region IProvider impl

        public async Task DeleteComponentAsync(string componentUuid)
        {
            var request = new DeleteComponentRequest(componentUuid);
            var response = await PostAsync("delete_component", request);
            // A non-200 status or a transport failure becomes an HttpRequestException carrying the
            // body text or the exception message.
            if (!response.Result) throw new HttpRequestException(response.Message);
        }
        public async Task<bool> CheckAccessibilityAsync(string filePath)
        {
            var request = new CheckAccessibilityRequest(filePath);
            var response = await PostAsync("check_accessibility", request);
            // The body must be exactly the text true; any other text, even a quoted "true", yields
            // false.
            return response.Result && response.Message == "true";
        }
        public async Task<string> EnqueueAsync(EnqueueInfo enqueueInfo)
        {
            var response = await PostAsync("enqueue", enqueueInfo);
            // The raw body text is the enqueue result; on failure the error message is dropped and
            // null is returned.
            return response.Result ? response.Message : null;
        }
        public async Task TerminateAsync(string[] componentUuids)
        {
            var request = new TerminateRequest(componentUuids);
            var response = await PostAsync("terminate", request);
            if (!response.Result) throw new HttpRequestException(response.Message);
        }
        public async Task<OutputFileResult> OutputFileResultAsync(string componentUuid)
        {
            var queryMap = new Dictionary<string, string>() { { "component_uuid", componentUuid } };
            var response = await GetAsync("output_file_result", queryMap);
            var parser = new OutputFileResultParser();
            // Null on failure. A 200 body that does not deserialize also yields null, because
            // Parser.Parse catches the exception.
            return response.Result ? parser.Parse(response.Message) : null;
        }
        public async Task<bool> PingAsync(bool withClose = false)
        {
            // withClose sends Connection: close on this ping only.
            var response = await GetAsync("ping", null, withClose);
            return response.Result && response.Message == "true";
        }
        public async Task<int> ProtocolVersionAsync()
        {
            var response = await GetAsync("protocol_version");
            // -1 marks failure; a 200 body that is not an integer makes Int32.Parse throw
            // FormatException, which is not caught here.
            return response.Result ? Int32.Parse(response.Message) : -1;
        }
        public async Task<int> QueueSizeAsync()
        {
            var response = await GetAsync("queue_size");
            return response.Result ? Int32.Parse(response.Message) : -1;
        }
        public async Task<StaticInfo[]> StaticInfoAsync()
        {
            var response = await GetAsync("static_info");
            var parser = new StaticInfoParser();
            // Failure gives an empty array. A 200 body that fails to parse still gives null, since
            // Parse returns default(T).
            return response.Result ? parser.Parse(response.Message) : new StaticInfo[] { };
        }
        public async Task FetchWorkAsync(string componentUuid)
        {
            var request = new FetchWorkRequest(componentUuid);
            var response = await PostAsync("fetch_work", request);
            if (!response.Result) throw new HttpRequestException(response.Message);
        }
        public async Task<StatusInfo> StatusAsync(string componentUuid)
        {
            var queryMap = new Dictionary<string, string>() { { "component_uuid", componentUuid } };
            var response = await GetAsync("status", queryMap);
            var parser = new StatusInfoParser();
            return response.Result ? parser.Parse(response.Message) : null;
        }

        #endregion

        /// <summary>
        /// Pairs the success flag with the raw body text; every public method translates this pair.
        /// </summary>
        private class HttpResponse
        {
            public bool Result { get; private set; }
            public string Message { get; private set; }
            public HttpResponse(bool result, string message)
            {
                Result = result;
                Message = message;
            }
        }

        private async Task<HttpResponse> GetAsync(string command, Dictionary<string, string> parameters = null, bool withClose = false)
        {
            var uriBuilder = new UriBuilder() { Path = command };
            if (parameters != null && parameters.Any())
            {
                // FormUrlEncodedContent encodes the map as key=value pairs joined by &; .Result
                // reads that string synchronously.
                var encodedContent = new FormUrlEncodedContent(parameters);
                uriBuilder.Query = encodedContent.ReadAsStringAsync().Result;
            }
            var request = new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri.PathAndQuery);
            return await SendAsync(request, withClose);
        }
        private async Task<HttpResponse> PostAsync<T>(string command, T payload, bool withClose = false) where T : ServerRequest
        {
            // The command is a relative URI, resolved against the client's BaseAddress.
            var request = new HttpRequestMessage(HttpMethod.Post, command);
            var parser = new Parser<T>();
            // JSON keys come from each payload type's JsonProperty attributes.
            var contentStr = parser.Stringify(payload);
            request.Content = new StringContent(contentStr, Encoding.UTF8, "application/json");
            return await SendAsync(request, withClose);
        }
        private async Task<HttpResponse> SendAsync(HttpRequestMessage request, bool withClose)
        {
            try
            {
                // Set on this request's headers only, so other calls keep their pooled
                // connections.
                if (withClose)
                {
                    request.Headers.ConnectionClose = true;
                }

                // A non-success status does not throw here; the body is read for every status, so
                // server error text reaches Message.
                var res = await _httpClient.SendAsync(request);
                var content = await res.Content.ReadAsStringAsync();
                return new HttpResponse(res.StatusCode == HttpStatusCode.OK, content);
            }
            catch (Exception err)
            {
                // Every exception, including DNS, TLS and timeout failures, becomes a failed
                // response with its message, so callers handle it like a non-200 status.
                return new HttpResponse(false, err.Message);
            }
        }

        #region Parser

        /// <summary>
        /// Named subclasses of Parser that deserialize the JSON response bodies.
        /// </summary>
        private class OutputFileResultParser : Parser<OutputFileResult> { }
        private class StaticInfoParser : Parser<StaticInfo[]> { }

        private class StatusInfoParser : Parser<StatusInfo> { }
        #endregion
    }

}
