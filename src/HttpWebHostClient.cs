/*
 * Sends synchronous requests from tests to the in-memory TestServer of a UnitTestWebHost, carrying
 * cookies between calls and optionally following redirects. Each public method (Get, PostBody,
 * PostAjax, PostFile, Download) calls a protected request method. That method builds a
 * RequestBuilder through CreateRequestClient, blocks on it through AwaitResponse, and passes the
 * response to UpdateCookies before deciding whether to follow a 301 or 302. GetResponseDetails
 * then copies status, response headers, the container's cookies for the final URI and the body (as
 * a string or deserialized with Json.NET) into a UnitTestWebhostClientResponse. The webhost
 * property must be set before any request, because each request resolves the TestServer from it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using QuaraNo.Common.IO;

namespace QuaraNo.Cms.Testing.Host
{
    public class HttpWebHostClient
    {
        /// <summary>
        /// Name of the cookie that GetResponseDetails copies into SessionCookie when the container
        /// holds one for the request URI.
        /// </summary>
        public string SessionCookieKey { get; set; } = "ws";

        /// <summary>
        /// One container shared by every request of this client, so a cookie set by one response is
        /// sent with later requests. Setting it to null turns cookie handling off:
        /// CreateRequestClient and UpdateCookies skip it and GetResponseDetails leaves Cookies
        /// null.
        /// </summary>
        public CookieContainer Cookies { get; set; } = new CookieContainer();

        /// <summary>
        /// Leaves webhost null; it must be assigned before any request method runs.
        /// </summary>
        public HttpWebHostClient()
        {

        }

        public HttpWebHostClient(UnitTestWebHost webhost)
        {
            this.webhost = webhost;
        }

        /// <summary>
        /// When false, the default, each request method sends exactly one request and returns a 301
        /// or 302 response as it is.
        /// </summary>
        public bool FollowRedirects { get; set; }

        public const string HttpHeaderXRequestedWith = "X-Requested-With";

        public const string HttpHeaderXRequestedWithXMLHttpRequest = "XMLHttpRequest";

        public virtual UnitTestWebHost webhost { get; set; }

        /// <summary>
        /// Used by UpdateCookies only when a response carries no request message, so cookies are
        /// then stored for the server address.
        /// </summary>
        protected virtual Uri GetBaseAddress()
        {
            var testServer = webhost.Host.GetTestServer();
            return GetBaseAddress(testServer);
        }

        protected virtual Uri GetBaseAddress(TestServer testServer)
        {
            var baseAddress = testServer.BaseAddress;
            return baseAddress;
        }

        public virtual RequestBuilder CreateRequestClient(string path)
        {
            return CreateRequestClient(path, null);
        }

        public virtual RequestBuilder CreateRequestClient(string path, Dictionary<string, string> headers)
        {
            var testServer = webhost.Host.GetTestServer();
            var request = testServer.CreateRequest(path);
            var baseAddress = testServer.BaseAddress;

            // The runtime type's full name, so a subclass sends its own name as User-Agent.
            request.AddHeader("User-Agent", GetType().FullName);

            if (!headers.IsEmpty())
            {
                foreach (var kvp in headers)
                {
                    request.AddHeader(kvp.Key, kvp.Value);
                }
            }

            // For a rooted path the server address is taken; for an absolute URL that URL. Either
            // way only the host is kept, so cookies are matched by host under http. For a relative
            // path without a leading slash the server address is used unchanged.
            Uri absoluteUri = null;
            if (path.StartsWith("/") || Uri.TryCreate(path, UriKind.Absolute, out absoluteUri))
            {
                baseAddress = new Uri("http://" + (absoluteUri ?? baseAddress).Host);
            }

            if (Cookies != null)
            {
                // Passes the shared container and the address chosen above to AddCookies.
                request.AddCookies(baseAddress, Cookies);
            }

            return request;
        }

        /// <summary>
        /// Stores each Set-Cookie header for the root of the URI the request went to, so a cookie
        /// without a Path attribute gets path / and goes with every later request to that host.
        /// Only the part before the first semicolon is inspected to decide what to store.
        /// </summary>
        protected virtual void UpdateCookies(string url, HttpResponseMessage response)
        {
            if (Cookies != null && response.Headers.Contains(HeaderNames.SetCookie))
            {
                var requestUri = response.RequestMessage?.RequestUri ?? GetBaseAddress();
                // Path "/" against the request URI keeps only scheme, host and port.
                Uri rootUri = new Uri(requestUri, "/");
                var setCookieHeaderValues = response.Headers.GetValues(HeaderNames.SetCookie);
                foreach (var current in setCookieHeaderValues)
                {
                    string value = current.Split(';')[0];
                    if (value != null && value.Length > 0 && value.Contains("="))
                    {
                        var kvs = value.Split('=');
                        // Example: "ws=abc; path=/" gives value "ws=abc" and kvs ["ws", "abc"], so
                        // the whole header is stored unchanged; "ws=; path=/" gives kvs ["ws", ""]
                        // and takes the else branch. A first part with no "=" is ignored.
                        if (kvs.Length > 1 && !String.IsNullOrEmpty(kvs[1]))
                        {
                            Cookies.SetCookies(rootUri, current);
                        }
                        else
                        {
                            // Instead of storing an empty value, writes an already expired cookie
                            // of the same name for the root URI; the header's other attributes,
                            // such as Path, are not kept.
                            var key = kvs[0];
                            if (key != null && key.Length > 0)
                            {
                                Cookies.SetCookies(rootUri, key + "=; expires=Thu, 01 Jan 1970 00:00:00 GMT");
                            }
                        }        
                    }
                }
            }
        }

        /// <summary>
        /// Every request method waits through here, blocking the calling thread on the task, so an
        /// overriding class can change how responses are awaited.
        /// </summary>
        protected virtual HttpResponseMessage AwaitResponse(Task<HttpResponseMessage> requestTask)
        {
            HttpResponseMessage response = requestTask.GetAwaiter().GetResult();
            return response;
        }

        protected virtual HttpResponseMessage GetRequest(string path)
        {
            HttpResponseMessage response = null;
            // Example: with FollowRedirects true, maxLoops starts at 5 and is tested before the
            // decrement, allowing five requests; if the fifth still answers 301 or 302, that
            // redirect response is returned. Other status codes, 303 and 307 included, end the
            // loop.
            int maxLoops = FollowRedirects ? 5 : 1;
            while (maxLoops-- > 0)
            {
                var request = CreateRequestClient(path);
                var requestTask = request.GetAsync();
                response = AwaitResponse(requestTask);
                // Cookies from each response, redirects included, are stored before the next
                // request so that it sends them.
                UpdateCookies(path, response);
                if (response.StatusCode == HttpStatusCode.Moved || response.StatusCode == HttpStatusCode.Found)
                {
                    // Location may be relative or absolute; CreateRequestClient handles both and
                    // picks the cookie host from an absolute URL.
                    path = response.Headers.Location.ToString();
                    continue;
                }
                break;
            }
            return response;
        }

        /// <summary>
        /// Same loop as GetRequest with a bodiless POST; a redirect is followed with another POST
        /// to the Location, not a GET.
        /// </summary>
        protected virtual HttpResponseMessage PostRequest(string path)
        {
            HttpResponseMessage response = null;
            int maxLoops = FollowRedirects ? 5 : 1;
            while (maxLoops-- > 0)
            {
                var request = CreateRequestClient(path);
                var requestTask = request.PostAsync();
                response = AwaitResponse(requestTask);
                UpdateCookies(path, response);
                if (response.StatusCode == HttpStatusCode.Moved || response.StatusCode == HttpStatusCode.Found)
                {
                    path = response.Headers.Location.ToString();
                    continue;
                }
                break;
            }
            return response;
        }

        protected virtual HttpResponseMessage PostJsonRequest(string path, object model)
        {
            return PostJsonRequest(path, model, null);
        }

        protected virtual HttpResponseMessage PostJsonRequest(string path, object model, Dictionary<string, string> headers)
        {
            // The model is serialized once, and the same StringContent is attached to every
            // request of the loop.
            string jsonBody = JsonConvert.SerializeObject(model);
            HttpContent payload = new StringContent(jsonBody, Encoding.UTF8, "application/json");
            HttpResponseMessage response = null;
            int maxLoops = FollowRedirects ? 5 : 1;
            while (maxLoops-- > 0)
            {
                var request = CreateRequestClient(path, headers);
                request.And((request) =>
                {
                    request.Content = payload;
                });
                var requestTask = request.PostAsync();
                response = AwaitResponse(requestTask);
                UpdateCookies(path, response);
                if (response.StatusCode == HttpStatusCode.Moved || response.StatusCode == HttpStatusCode.Found)
                {
                    path = response.Headers.Location.ToString();
                    continue;
                }
                break;
            }
            return response;
        }

        protected virtual HttpResponseMessage PostAjaxRequest(string path, Uri referer, object model)
        {
            return PostAjaxRequest(path, referer, model, null);
        }

        /// <summary>
        /// Unlike PostJsonRequest, the extra headers are not passed to CreateRequestClient but
        /// added in the And callback together with Referer and X-Requested-With, so they go onto
        /// the HttpRequestMessage headers.
        /// </summary>
        protected virtual HttpResponseMessage PostAjaxRequest(string path, Uri referer, object model, Dictionary<string, string> headers)
        {
            string jsonBody = JsonConvert.SerializeObject(model);
            HttpContent payload = new StringContent(jsonBody, Encoding.UTF8, "application/json");
            HttpResponseMessage response = null;
            int maxLoops = FollowRedirects ? 5 : 1;
            while (maxLoops-- > 0)
            {
                var request = CreateRequestClient(path);
                request.And((request) =>
                {
                    request.Headers.Referrer = referer;
                    // Marks the request the way browser XMLHttpRequest calls are marked.
                    request.Headers.Add(HttpHeaderXRequestedWith, HttpHeaderXRequestedWithXMLHttpRequest);
                    if (!headers.IsEmpty())
                    {
                        foreach (var kvp in headers)
                        {
                            request.Headers.Add(kvp.Key, kvp.Value);
                        }
                    }
                });
                request.And((request) =>
                {
                    request.Content = payload;
                });
                var requestTask = request.PostAsync();
                response = AwaitResponse(requestTask);
                UpdateCookies(path, response);
                if (response.StatusCode == HttpStatusCode.Moved || response.StatusCode == HttpStatusCode.Found)
                {
                    path = response.Headers.Location.ToString();
                    continue;
                }
                break;
            }
            return response;
        }

        /// <summary>
        /// The StreamContent takes the opened file stream and disposes it when it is itself
        /// disposed.
        /// </summary>
        protected virtual StreamContent CreateStreamContent(FileInfo file)
        {
            var fileStream = File.OpenRead(file.FullName);
            var streamContent = new StreamContent(fileStream);
            return streamContent;
        }

        protected virtual HttpResponseMessage PostFileRequest(string path, FileInfo file)
        {
            return PostFileRequest(path, file, file.Name);
        }

        /// <summary>
        /// Posts the file as multipart form data under the field name "fileUpload". The same form
        /// is attached on each redirect, and the using block disposes the content, and with it the
        /// file stream, as the response is returned.
        /// </summary>
        protected virtual HttpResponseMessage PostFileRequest(string path, FileInfo file, string filename)
        {
            using (var streamContent = CreateStreamContent(file))
            {
                var form = new MultipartFormDataContent();
                form.Add(streamContent, "fileUpload", filename);

                HttpResponseMessage response = null;
                int maxLoops = FollowRedirects ? 5 : 1;
                while (maxLoops-- > 0)
                {
                    var request = CreateRequestClient(path)
                        .And((request) =>
                        {
                            request.Content = form;
                        });

                    var requestTask = request.PostAsync();
                    response = AwaitResponse(requestTask);
                    UpdateCookies(path, response);
                    if (response.StatusCode == HttpStatusCode.Moved || response.StatusCode == HttpStatusCode.Found)
                    {
                        path = response.Headers.Location.ToString();
                        continue;
                    }
                    break;
                }
                return response;
            }
        }

        /// <summary>
        /// Sends a GET and copies the body into a new temporary file whose path is returned; the
        /// file is not deleted here.
        /// </summary>
        public virtual string Download(string path)
        {
            var response = GetRequest(path);
            var tempFile = PathHelpers.GetTempFileName();
            using (var responseStream = response.Content.ReadAsStreamAsync().Result)
            {
                using (var fileStream = File.OpenWrite(tempFile))
                {
                    fileStream.WriteStream(responseStream);
                }
            }
            return tempFile;
        }

        public virtual UnitTestWebhostClientResponse Get(string path)
        {
            var response = GetRequest(path);
            var webResponse = GetResponseDetails(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse<T> Get<T>(string path)
        {
            var response = GetRequest(path);
            var webResponse = this.GetResponseDetails<T>(response);
            return webResponse;
        }

        /// <summary>
        /// Posts model as JSON and returns the body as a string; the generic overloads deserialize
        /// it into T instead.
        /// </summary>
        public virtual UnitTestWebhostClientResponse PostBody(string path, object model)
        {
            var response = PostJsonRequest(path, model);
            var webResponse = GetResponseDetails(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse PostBody(string path, object model, Dictionary<string, string> headers)
        {
            var response = PostJsonRequest(path, model, headers);
            var webResponse = GetResponseDetails(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse<T> PostBody<T>(string path, object model)
        {
            var response = PostJsonRequest(path, model);
            var webResponse = this.GetResponseDetails<T>(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse<T> PostBody<T>(string path, object model, Dictionary<string, string> headers)
        {
            var response = PostJsonRequest(path, model, headers);
            var webResponse = this.GetResponseDetails<T>(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse PostAjax(string path, Uri referer, object model)
        {
            var response = PostAjaxRequest(path, referer, model);
            var webResponse = GetResponseDetails(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse PostAjax(string path, Uri referer, object model, Dictionary<string, string> headers)
        {
            var response = PostAjaxRequest(path, referer, model, headers);
            var webResponse = GetResponseDetails(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse<T> PostAjax<T>(string path, Uri referer, object model)
        {
            var response = PostAjaxRequest(path, referer, model);
            var webResponse = this.GetResponseDetails<T>(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse<T> PostFile<T>(string url, FileInfo inputFile)
        {
            var response = PostFileRequest(url, inputFile);
            var webResponse = this.GetResponseDetails<T>(response);
            return webResponse;
        }

        public virtual UnitTestWebhostClientResponse GetResponseDetails(HttpResponseMessage responseMessage)
        {
            // Unlike the generic overload, RequestUri is not set here.
            var response = new UnitTestWebhostClientResponse();
            response.Status = responseMessage.StatusCode;

            // Returns the cookies valid for the final request URI after redirects, not just those
            // set by this response. Where two cookies with the same name match this URI, for
            // example from different paths, the first listed, of the longer path, is kept.
            var cookies = Cookies?.GetCookies(responseMessage.RequestMessage.RequestUri);
            response.Cookies = cookies?.GroupBy(c => c.Name).ToDictionary(g => g.Key, g => g.First().Value);
            if (response.Cookies?.ContainsKey(SessionCookieKey) == true)
                response.SessionCookie = response.Cookies[SessionCookieKey];

            // Only response headers are copied; content headers such as Content-Type belong to
            // responseMessage.Content and are left out.
            response.Headers = responseMessage.Headers.ToDictionary(h => h.Key, h => h.Value?.ToArray());

            // Reads the body as text by blocking on the task.
            response.Data = responseMessage.Content.ReadAsStringAsync().Result;

            return response;
        }

        public virtual UnitTestWebhostClientResponse<T> GetResponseDetails<T>(HttpResponseMessage responseMessage)
        {
            var response = new UnitTestWebhostClientResponse<T>();
            response.RequestUri = responseMessage.RequestMessage.RequestUri;
            response.Status = responseMessage.StatusCode;

            var cookies = Cookies?.GetCookies(responseMessage.RequestMessage.RequestUri);
            response.Cookies = cookies?.GroupBy(c => c.Name).ToDictionary(g => g.Key, g => g.First().Value);
            if (response.Cookies?.ContainsKey(SessionCookieKey) == true)
                response.SessionCookie = response.Cookies[SessionCookieKey];

            response.Headers = responseMessage.Headers.ToDictionary(h => h.Key, h => h.Value?.ToArray());

            // Parses the body with Json.NET into T; a body that is not valid JSON for T throws
            // here.
            response.Data = JsonConvert.DeserializeObject<T>(responseMessage.Content.ReadAsStringAsync().Result);
            return response;
        }
    }
}
