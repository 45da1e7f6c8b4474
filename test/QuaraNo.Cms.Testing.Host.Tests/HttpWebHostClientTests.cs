/*
 * Drives HttpWebHostClient against TestStartup's endpoints and checks what it returns and which
 * cookies it keeps. xUnit builds a new instance for each test, so each test gets its own host and
 * client, and no cookie carries over from one test to the next. Dispose stops the host after each
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Xunit;

namespace QuaraNo.Cms.Testing.Host.Tests
{
    public class HttpWebHostClientTests : IDisposable
    {
        /// <summary>
        /// The host is made in the field initializer so that the constructor can hand it to the
        /// client.
        /// </summary>
        private readonly UnitTestWebHost<TestStartup> host = new UnitTestWebHost<TestStartup>(AppContext.BaseDirectory, "localhost");
        private readonly HttpWebHostClient client;

        public HttpWebHostClientTests()
        {
            client = new HttpWebHostClient(host);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void Get_ReturnsPageAndKeepsSessionCookieUntilEmptied()
        {
            // /page sets the header X-Page and the cookie ws=abc; the client reports the cookie as
            // SessionCookie.
            var page = client.Get("/page");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Equal("page body", page.Data);
            Assert.Equal(new[] { "yes" }, page.Headers["X-Page"]);
            Assert.Equal("abc", page.SessionCookie);

            // /cookie echoes back the Cookie header it received, which shows the client sent the
            // stored ws=abc.
            Assert.Equal("ws=abc", client.Get("/cookie").Data);

            // /logout sets ws to an empty value; the client is expected to drop the session, so
            // /cookie then gets no Cookie header and answers "".
            var logout = client.Get("/logout");
            Assert.Null(logout.SessionCookie);
            Assert.Equal("", client.Get("/cookie").Data);
        }

        [Fact]
        public void Get_TakesRelativeAndAbsolutePaths()
        {
            client.Get("/page");
            // A path without a leading slash and a full URL on the same host should both reach
            // /cookie with the stored cookie.
            Assert.Equal("ws=abc", client.Get("cookie").Data);
            Assert.Equal("ws=abc", client.Get("http://localhost/cookie").Data);
        }

        [Fact]
        public void Get_WithCookiesOff_SendsAndStoresNone()
        {
            // A null Cookies turns cookie handling off, so nothing is sent or stored and the
            // response's Cookies is null.
            client.Cookies = null;
            var page = client.Get<EchoModel>("/json");
            Assert.Null(page.Cookies);
            var response = client.Get("/page");
            Assert.Equal("page body", response.Data);
            Assert.Null(response.Cookies);
            Assert.Null(response.SessionCookie);
        }

        [Fact]
        public void Get_OneCookieNameOnTwoPaths_KeepsTheLongerPath()
        {
            // The first call stores a=root for path / and a=sub for path /dup; the second call
            // sends both, and the client should report the value whose path is longer, "sub", for
            // the plain and the typed Get alike.
            client.Get("/dup");
            Assert.Equal("sub", client.Get("/dup").Cookies["a"]);
            Assert.Equal("sub", client.Get<string>("/dup").Cookies["a"]);
        }

        [Fact]
        public void GetJsonAndPostBody_ReadTheBodyAsModel()
        {
            var json = client.Get<EchoModel>("/json");
            Assert.Equal("/json", json.Data.Path);
            Assert.Equal(new Uri("http://localhost/json"), json.RequestUri);

            var headers = new Dictionary<string, string> { { "X-Custom", "custom" } };
            // The anonymous object is posted as JSON text, and the extra header is sent as it is.
            var posted = client.PostBody<EchoModel>("/echo", new { Name = "model" }, headers);
            Assert.Equal("{\"Name\":\"model\"}", posted.Data.Body);
            Assert.Equal("custom", posted.Data.Header);
        }

        [Fact]
        public void PostAjax_SendsRefererAndRequestedWith()
        {
            var headers = new Dictionary<string, string> { { "X-Custom", "custom" } };
            // The form Uri becomes the Referer, and X-Requested-With is set to the client's
            // XMLHttpRequest constant.
            var response = client.PostAjax("/echo", new Uri("http://localhost/form"), new { Name = "model" }, headers);
            var echo = JsonConvert.DeserializeObject<EchoModel>(response.Data);
            Assert.Equal("http://localhost/form", echo.Referer);
            Assert.Equal(HttpWebHostClient.HttpHeaderXRequestedWithXMLHttpRequest, echo.RequestedWith);
            Assert.Equal("custom", echo.Header);
            Assert.Equal("{\"Name\":\"model\"}", echo.Body);
        }

        [Fact]
        public void FollowRedirects_OffReturnsTheRedirectOnFollowsFourHops()
        {
            // With FollowRedirects off, the first 302 comes back as it is.
            Assert.Equal(HttpStatusCode.Found, client.Get("/hop/1").Status);

            client.FollowRedirects = true;
            // /hop/4 redirects through 3, 2 and 1 to /hop/0; that is four hops, and RequestUri is
            // the last address reached.
            var followed = client.Get<EchoModel>("/hop/4");
            Assert.Equal("landed", followed.Data.Path);
            Assert.Equal(new Uri("http://localhost/hop/0"), followed.RequestUri);
            // /hop/5 needs five hops, one more than the client follows, so the last redirect comes
            // back.
            Assert.Equal(HttpStatusCode.Found, client.Get("/hop/5").Status);
        }

        [Fact]
        public void PostFile_SendsFileUploadFieldWithNameAndBytes()
        {
            // A unique temp file name keeps parallel runs apart; the finally block deletes the
            // file.
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"));
            File.WriteAllText(file.FullName, "uploaded");
            try
            {
                // The server reads the form field "fileUpload" and echoes its file name and its
                // text.
                var response = client.PostFile<EchoModel>("/upload", file);
                Assert.Equal(file.Name, response.Data.Path);
                Assert.Equal("uploaded", response.Data.Body);
            }
            finally
            {
                file.Delete();
            }
        }

        [Fact]
        public void Download_WritesBodyToTempFile()
        {
            // Download returns the path of a temp file holding the body, and the caller must
            // delete it.
            var path = client.Download("/file");
            try
            {
                Assert.Equal("file content", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
