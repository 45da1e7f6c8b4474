/*
 * Declares the endpoints that HttpWebHostClientTests and UnitTestWebHostTests drive, and
 * EchoModel, the JSON shape most of them answer with. The cookie endpoints write Set-Cookie by
 * hand so the tests control path and value exactly. The echo endpoints send back what the request
 * carried, such as body, headers and uploaded file, so the tests can check what the client sent.
 */
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Builders;

namespace QuaraNo.Cms.Testing.Host.Tests
{
    /// <summary>
    /// Each endpoint fills only the fields it reports, and the rest stay null.
    /// </summary>
    public class EchoModel
    {
        public string Path { get; set; }
        public string Body { get; set; }
        public string Header { get; set; }
        public string Referer { get; set; }
        public string RequestedWith { get; set; }
    }

    /// <summary>
    /// The endpoints that the tests drive.
    /// </summary>
    public class TestStartup : CmsStartupBase
    {
        /// <summary>
        /// AddRouting supplies the services that UseRouting and UseEndpoints need.
        /// </summary>
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddRouting();
        }

        public override void Configure(IApplicationBuilder app)
        {
            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapGet("/page", (HttpContext context) =>
                {
                    context.Response.Headers["X-Page"] = "yes";
                    // Path / makes the cookie apply to every address on the host.
                    context.Response.Headers.SetCookie = "ws=abc; path=/";
                    return "page body";
                });
                endpoints.MapGet("/logout", (HttpContext context) =>
                {
                    // An empty value with the same name and path is the test's sign-out.
                    context.Response.Headers.SetCookie = "ws=; path=/";
                    return "";
                });
                endpoints.MapGet("/dup", (HttpContext context) =>
                {
                    // Two cookies with the same name on different paths; a request to /dup matches
                    // both.
                    context.Response.Headers.SetCookie = new[] { "a=root; path=/", "a=sub; path=/dup" };
                    return "";
                });
                // The raw Cookie header comes back as it is, and it is an empty string when none
                // was sent.
                endpoints.MapGet("/cookie", (HttpRequest request) => request.Headers.Cookie.ToString());
                endpoints.MapGet("/json", (HttpRequest request) => new EchoModel { Path = request.Path });
                // The int route constraint binds count; a positive count redirects (302) to count
                // - 1, and zero answers JSON with Path "landed".
                endpoints.MapGet("/hop/{count:int}", (int count) =>
                    count > 0 ? Results.Redirect("/hop/" + (count - 1)) : Results.Json(new EchoModel { Path = "landed" }));
                endpoints.MapGet("/file", () => "file content");
                // The body is read as raw text, so the tests can compare the exact JSON the client
                // wrote.
                endpoints.MapPost("/echo", async (HttpRequest request) => new EchoModel
                {
                    Body = await new StreamReader(request.Body).ReadToEndAsync(),
                    Header = request.Headers["X-Custom"],
                    Referer = request.Headers.Referer,
                    RequestedWith = request.Headers.XRequestedWith,
                });
                endpoints.MapPost("/upload", async (HttpRequest request) =>
                {
                    // The file is read from the multipart form field named "fileUpload".
                    var file = (await request.ReadFormAsync()).Files["fileUpload"];
                    return new EchoModel { Path = file.FileName, Body = await new StreamReader(file.OpenReadStream()).ReadToEndAsync() };
                });
            });
        }
    }
}
