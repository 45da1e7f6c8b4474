/*
 * Holds a response as a status, content of type T, cookies by name and the raw response headers;
 * the non-generic form fixes T to string. Each constructor fills only the values it is given, so
 * headers or cookies it leaves out stay null.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;

namespace QuaraNo.Cms.Testing.Host
{
    public class ResponseModel : ResponseModel<string>
    {
    }

    public class ResponseModel<T>
    {
        public ResponseModel()
        {

        }

        public ResponseModel(HttpStatusCode status, T content, IDictionary<string, string> cookieCollection)
        {
            this.Status = status;
            this.Content = content;
            this.cookies = cookieCollection;
        }

        public ResponseModel(HttpStatusCode status, T content, HttpResponseHeaders headers)
        {
            this.Status = status;
            this.Content = content;
            this.Headers = headers;
        }

        public ResponseModel(HttpStatusCode status, T content, HttpResponseHeaders headers, Dictionary<string, string> cookieCollection)
        {
            this.Status = status;
            this.Content = content;
            this.Headers = headers;
            this.cookies = cookieCollection;
        }

        public HttpStatusCode Status { get; set; }

        public T Content { get; set; }

        /// <summary>
        /// Filled only by the two- and four-argument constructors.
        /// </summary>
        public IDictionary<string, string> cookies { get; set; }

        public HttpResponseHeaders Headers { get; set; }
    }
}
