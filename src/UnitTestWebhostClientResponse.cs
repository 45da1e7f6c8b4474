/*
 * Carries a response as the test client returns it: status, response headers, cookies by name, the
 * session cookie, the final request URI and the body as text or as T.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace QuaraNo.Cms.Testing.Host
{
    public class UnitTestWebhostClientResponse : UnitTestWebhostClientResponse<string>
    {
    }

    public class UnitTestWebhostClientResponse<T>
    {
        public virtual string SessionCookie { get; set; }
        public virtual IDictionary<string, string> Cookies { get; set; }
        public virtual IDictionary<string, string[]> Headers { get; set; }
        public virtual HttpStatusCode Status { get; set; }
        public virtual T Data { get; set; }
        public virtual Uri RequestUri { get; set; }
    }
}
