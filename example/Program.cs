/*
 * Runs the example site in-process with UnitTestWebHost and drives it through HttpWebHostClient,
 * printing status and data for each call. The client keeps the "ws" cookie that /signin sets and
 * sends it on later calls. /me and POST /notes read that cookie, so the calls must run in this
 * order, or both would answer "nobody".
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Builders;
using QuaraNo.Cms.Testing.Host;

namespace QuaraNo.Cms.Testing.Host.Example
{
    /// <summary>
    /// Body and reply model for POST /notes; only Text is taken from the request.
    /// </summary>
    public class Note
    {
        public string Text { get; set; }
        public string Author { get; set; }
    }

    /// <summary>
    /// A small site: /signin sets the session cookie "ws", /me and /notes answer only with it.
    /// </summary>
    public class ExampleStartup : CmsStartupBase
    {
        /// <summary>
        /// AddRouting registers the services that UseRouting and UseEndpoints below rely on.
        /// </summary>
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddRouting();
        }

        public override void Configure(IApplicationBuilder app)
        {
            // UseRouting must come before UseEndpoints, because endpoints are matched there before
            // they run.
            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapGet("/signin", (HttpContext context) =>
                {
                    // The cookie value "ann" is what /me and /notes later report as the name.
                    context.Response.Cookies.Append("ws", "ann");
                    return "signed in";
                });
                // With no "ws" cookie the name is "nobody".
                endpoints.MapGet("/me", (HttpRequest request) =>
                    new Dictionary<string, string> { { "name", request.Cookies["ws"] ?? "nobody" } });
                // The note is bound from the JSON body, but Author is always replaced by the
                // cookie value, so a posted Author is dropped.
                endpoints.MapPost("/notes", (Note note, HttpRequest request) =>
                    new Note { Text = note.Text, Author = request.Cookies["ws"] ?? "nobody" });
            });
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // The content root is the program's folder, whose appsettings.json keeps the log to warnings.
            using (var host = new UnitTestWebHost<ExampleStartup>(AppContext.BaseDirectory, "localhost"))
            {
                var client = new HttpWebHostClient(host);

                var signin = client.Get("/signin");
                Console.WriteLine($"GET /signin: {(int)signin.Status} {signin.Data}, session cookie {signin.SessionCookie}");

                // The reply dictionary is read back as Dictionary<string, string>, so
                // me.Data["name"] is the cookie value sent with the request.
                var me = client.Get<Dictionary<string, string>>("/me");
                Console.WriteLine($"GET /me: {(int)me.Status} name {me.Data["name"]}");

                // Only Text is posted; the reply should show "hello" by "ann", taken from the
                // cookie that /signin stored.
                var note = client.PostBody<Note>("/notes", new Note { Text = "hello" });
                Console.WriteLine($"POST /notes: {(int)note.Status} \"{note.Data.Text}\" by {note.Data.Author}");
            }
        }
    }
}
