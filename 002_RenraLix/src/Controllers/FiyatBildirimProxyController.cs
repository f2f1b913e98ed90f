/*
 * Forwards webhook and panel requests from this Web API host to a service on localhost port 5001
 * and hands that service's response back as it is. The four actions share one static HttpClient
 * and follow one pattern: build a target request, copy the incoming headers, send it, and return
 * the upstream HttpResponseMessage directly. An exception while building or sending becomes a 502
 * Bad Gateway whose plain UTF-8 text body carries the exception message. Only the POST action
 * forwards a request body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace RenraLix.Controllers
{
   public class FiyatBildirimProxyController : ApiController
    {
        /// <summary>
        /// Base address for the webhook routes, which append the incoming path and query; the two
        /// panel actions repeat this host inside literal URLs, so changing the port means editing
        /// three places.
        /// </summary>
        private const string TargetBaseUrl = "http://localhost:5001";

        // Define a static HttpClient instance once to avoid port exhaustion
        private static readonly HttpClient _httpClient = new HttpClient();

        // Proxy GET requests (like webhook verify)
        [HttpGet]
        [Route("webhook")]
        public async Task<HttpResponseMessage> ProxyWebhookGet()
        {
            try
            {
                string targetUrl = TargetBaseUrl + Request.RequestUri.PathAndQuery;
                var targetRequest = new HttpRequestMessage(HttpMethod.Get, targetUrl);

                foreach (var header in Request.Headers)
                {
                    // TryAddWithoutValidation skips format checks and returns false instead of
                    // throwing, so a header the outgoing message will not accept is dropped
                    // without notice.
                    targetRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                var response = await _httpClient.SendAsync(targetRequest);
                // Upstream status, headers and body reach the caller unchanged, and error statuses
                // also pass through, because SendAsync does not throw on them.
                return response;
            }
            catch (Exception ex)
            {
                // Only failures to reach or read from the upstream service, including timeouts,
                // end up here.
                var errorResponse = new HttpResponseMessage(HttpStatusCode.BadGateway);
                errorResponse.Content = new StringContent("Proxy Error: " + ex.Message, System.Text.Encoding.UTF8, "text/plain");
                return errorResponse;
            }
        }

        // Proxy POST requests (webhooks)
        [HttpPost]
        [Route("webhook")]
        public async Task<HttpResponseMessage> ProxyWebhookPost()
        {
            try
            {
                string targetUrl = TargetBaseUrl + Request.RequestUri.PathAndQuery;
                var targetRequest = new HttpRequestMessage(HttpMethod.Post, targetUrl);

                // Copy body content as byte array
                byte[] contentBytes = await Request.Content.ReadAsByteArrayAsync();
                // The body is buffered fully as bytes, so it is forwarded as received whatever its
                // encoding.
                targetRequest.Content = new ByteArrayContent(contentBytes);
                
                // Copy content type and charset
                if (Request.Content.Headers.ContentType != null)
                {
                    // Content-Type belongs to the content headers, so it has to be set on the new
                    // content; only the media type and charset are copied onto it.
                    targetRequest.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(
                        Request.Content.Headers.ContentType.MediaType)
                    {
                        CharSet = Request.Content.Headers.ContentType.CharSet
                    };
                }

                foreach (var header in Request.Headers)
                {
                    // Both content headers are skipped here: Content-Length follows from the byte
                    // array and Content-Type was set on the content above.
                    if (!header.Key.Equals("Content-Type", System.StringComparison.OrdinalIgnoreCase) &&
                        !header.Key.Equals("Content-Length", System.StringComparison.OrdinalIgnoreCase))
                    {
                        targetRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                var response = await _httpClient.SendAsync(targetRequest);
                return response;
            }
            catch (Exception ex)
            {
                var errorResponse = new HttpResponseMessage(HttpStatusCode.BadGateway);
                errorResponse.Content = new StringContent("Proxy Error: " + ex.Message, System.Text.Encoding.UTF8, "text/plain");
                return errorResponse;
            }
        }

        // Proxy Dashboard HTML Route
        [HttpGet]
        [Route("panel")]
        public async Task<HttpResponseMessage> ProxyPanel()
        {
            try
            {
                // A fixed URL, so any incoming query string is not forwarded, unlike on the
                // webhook routes.
                string targetUrl = "http://localhost:5001/panel";
                var targetRequest = new HttpRequestMessage(HttpMethod.Get, targetUrl);

                foreach (var header in Request.Headers)
                {
                    targetRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                var response = await _httpClient.SendAsync(targetRequest);
                return response;
            }
            catch (Exception ex)
            {
                var errorResponse = new HttpResponseMessage(HttpStatusCode.BadGateway);
                errorResponse.Content = new StringContent("Proxy Error: " + ex.Message, System.Text.Encoding.UTF8, "text/plain");
                return errorResponse;
            }
        }

        // Proxy Dashboard JSON Polling Route
        [HttpGet]
        [Route("panel/json")]
        public async Task<HttpResponseMessage> ProxyPanelJson()
        {
            try
            {
                // Fixed URL as well; the incoming query string is not passed on.
                string targetUrl = "http://localhost:5001/panel/json";
                var targetRequest = new HttpRequestMessage(HttpMethod.Get, targetUrl);

                foreach (var header in Request.Headers)
                {
                    targetRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                var response = await _httpClient.SendAsync(targetRequest);
                return response;
            }
            catch (Exception ex)
            {
                var errorResponse = new HttpResponseMessage(HttpStatusCode.BadGateway);
                errorResponse.Content = new StringContent("Proxy Error: " + ex.Message, System.Text.Encoding.UTF8, "text/plain");
                return errorResponse;
            }
        }
    }
}
