using System;
using System.Net;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Net.Http.Headers;

namespace QuaraNo.Cms.Testing.Host
{
    public static class RequestBuilderExtensions
    {
        /// <summary>
        /// Adds one Cookie header with the container's cookies for uri, and none when there are none.
        /// </summary>
        public static RequestBuilder AddCookies(this RequestBuilder request, Uri uri, CookieContainer cookies)
        {
            var cookieHeader = cookies.GetCookieHeader(uri);
            if (!String.IsNullOrEmpty(cookieHeader))
            {
                request.AddHeader(HeaderNames.Cookie, cookieHeader);
            }
            return request;
        }
    }
}
